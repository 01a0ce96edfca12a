using Rhino;
using Rhino.Geometry;

namespace Topos5
{
    /// <summary>
    /// Bundle the settings of the discretisation and relaxation of a Design space
    /// </summary>
    public struct topos_settings
    {
        /// <summary>
        /// Fields are public and stored unchecked, so the code that reads them must handle zero or
        /// negative steps and radii.
        /// </summary>
        public double v;
        public double w;
        public double r;
        public double p;

        /// <summary>
        /// Define The general settings of the topos mesh
        /// </summary>
        /// <param name="v">Steps of relaxation</param>
        /// <param name="v2">Convergence Attempts</param>
        /// <param name="p">Radius of Attraction</param>
        /// <param name="r">Radius of Deletion</param>
        public topos_settings(double v, double v2, double p, double r)
        {
            // The parameter v2 goes to field w, p to p and r to r, so the field names differ from
            // the parameter names.
            this.v = v;
            this.w = v2;
            this.p = p;
            this.r = r;
        }
    }
}
