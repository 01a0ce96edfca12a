/*
 * Stores surface loads as parallel lists of meshes and scalar values, where index i pairs a mesh
 * with its value. AddLoad and Append add to both lists together.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace tOposCore.Model.Parameters
{
    public class SurfaceLoad
    {
        private List<Mesh> loadData;
        private List<double> loadValue;
        public List<Mesh> LoadData => loadData;
        public List<double> LoadValue => loadValue;
        public SurfaceLoad()
        {
            loadData = new List<Mesh>();
            loadValue = new List<double>();
        }

        public void AddLoad(Mesh surface, double value)
        {
            loadData.Add(surface);
            loadValue.Add(value);
        }

        /// <summary>
        /// Appends the other load's meshes and values after the existing ones and leaves the other
        /// load unchanged.
        /// </summary>
        public void Append(SurfaceLoad srfLoad)
        {
            loadData.AddRange(srfLoad.loadData);
            loadValue.AddRange(srfLoad.loadValue);
        }

        /// <summary>
        /// Counts through the mesh list, which matches the value list while entries are added only
        /// through AddLoad and Append.
        /// </summary>
        public int Count => loadData.Count;

        public override string ToString()
        {
            return "tOpos SurfaceLoad";
        }
    }
}
