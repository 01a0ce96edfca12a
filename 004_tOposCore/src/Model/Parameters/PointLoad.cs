/*
 * Stores point loads as two parallel lists, where the point at index i carries the force vector at
 * index i. AddLoad and Append add to both lists together, so Count, taken from the points, matches
 * the vectors.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace tOposCore.Model.Parameters
{
    public class PointLoad
    {
        private List<Point3d> loadData;
        private List<Vector3d> loadValues;
        public List<Point3d> LoadData => loadData;
        public List<Vector3d> LoadValue => loadValues;

        public PointLoad()
        {
            loadData = new List<Point3d>();
            loadValues = new List<Vector3d>();
        }

        public void AddLoad(Point3d point, Vector3d vector)
        {
            loadData.Add(point);
            loadValues.Add(vector);
        }

        /// <summary>
        /// Appends the other load's points and vectors after the existing ones, so earlier indices
        /// keep their meaning.
        /// </summary>
        public void Append(PointLoad ptLoad)
        {
            loadData.AddRange(ptLoad.loadData);
            loadValues.AddRange(ptLoad.loadValues);
        }
        public int Count => loadData.Count;

        public override string ToString()
        {
            return "tOpos PointLoad";
        }
    }
}
