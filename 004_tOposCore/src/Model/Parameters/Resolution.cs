/*
 * Records the model resolution as either an element size or an element count, and IsSize tells
 * which constructor set it.
 */
namespace tOposCore.Model.Parameters
{
    public class Resolution
    {
        private double size;
        private bool isSize;
        public double Size => size;
        /// <summary>
        /// Truncates toward zero, so a size of 2.7 gives 2.
        /// </summary>
        public int ResX => (int)size;
        public bool IsSize => isSize;
        public Resolution(double S)
        {
            size = S;
            isSize = true;
        }
        public Resolution(int Res)
        {
            size = Res;
            isSize = false;
        }

        public override string ToString()
        {
            return "tOpos ModelResolution";
        }
    }
}
