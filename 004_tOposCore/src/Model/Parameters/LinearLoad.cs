/*
 * Stores curve loads as two parallel lists, where the curve at index i carries the force vector at
 * index i. AddLoad and Append always add to both lists together to keep that pairing.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace tOposCore.Model.Parameters
{
    public class LinearLoad
    {
        private List<Curve> loadData;
        private List<Vector3d> loadValue;
        public List<Curve> LoadData => loadData;
        public List<Vector3d> LoadValue => loadValue;
        public LinearLoad()
        {
            loadData = new List<Curve>();
            loadValue = new List<Vector3d>();
        }
        public void AddLoad(Curve line, Vector3d vector)
        {
            loadData.Add(line);
            loadValue.Add(vector);
        }
        /// <summary>
        /// Appends the other load's curves and vectors after the existing ones and leaves the other
        /// load unchanged.
        /// </summary>
        public void Append(LinearLoad lnLoad)
        {
            loadData.AddRange(lnLoad.loadData);
            loadValue.AddRange(lnLoad.loadValue);
        }
        public int Count => loadData.Count;

        public override string ToString()
        {
            return "tOpos LinearLoad";
        }
    }
}
