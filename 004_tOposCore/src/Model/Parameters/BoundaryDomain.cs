/*
 * Holds the material constants and the design-domain meshes with their densities, plus an optional
 * list of node ids for each mesh. Mesh, density and node-id entries stay index-aligned: AddDomain
 * appends to the first two and grows the third. GetDomainBoundingBox merges every mesh's box into
 * one OcT2.BBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using tOposCore.Utilities;
using OcT2;

namespace tOposCore.Model.Parameters
{
    /// <summary>
    /// Esta clase define las propiedades mecánicas del material que se
    /// utilizará para simular los esfuerzos del objeto tridimensional dado.
    /// </summary>
    public class BoundaryDomain
    {
        /// <summary>
        /// boundaryMesh[i] pairs with boundaryDensity[i] and nodeIdPerMesh[i].
        /// </summary>
        List<Mesh> boundaryMesh;
        List<double> boundaryDensity;
        double young;
        double poisson;
        /// <summary>
        /// Null after the Young and Poisson constructor; SetNodeIdForMesh creates it, and
        /// Array.Resize in AddDomain also allocates it from null.
        /// </summary>
        List<int>[] nodeIdPerMesh;

        public double Young
        {
            get { return young; }
        }

        public double Poisson
        {
            get { return poisson; }
        }

        public List<Mesh> BoundaryMesh
        {
            get { return boundaryMesh; }
        }

        public List<double> BoundaryDensity
        {
            get { return boundaryDensity; }
        }

        #region constructores
        public BoundaryDomain(double youngModul, double poissonFactor)
        {
            boundaryMesh = new List<Mesh>();
            boundaryDensity = new List<double>();
            this.young = youngModul;
            this.poisson = poissonFactor;
        }

        public BoundaryDomain(List<Mesh> mesh, List<double> density)
        {
            boundaryMesh = mesh;
            boundaryDensity = density;
            // With this constructor both material constants default to 1.0.
            this.young = 1.0;
            this.poisson = 1.0;

            // One node-id list per mesh, sized when the object is built; AddDomain grows it.
            nodeIdPerMesh = new List<int>[boundaryMesh.Count];
        }

        public BoundaryDomain(List<Mesh> mesh, List<double> density, double y, double p)
        {
            boundaryMesh = mesh;
            boundaryDensity = density;
            this.young = y;
            this.poisson = p;

            nodeIdPerMesh = new List<int>[boundaryMesh.Count];
        }
        #endregion
        #region métodos
        public void AddDomain(Mesh mesh, double density)
        {
            boundaryMesh.Add(mesh);
            boundaryDensity.Add(density);
            // Array.Resize keeps the existing entries, and the new slot stays null until
            // SetNodeIdForMesh fills it.
            Array.Resize(ref nodeIdPerMesh, boundaryMesh.Count);
        }

        /// <summary>
        /// meshId must be below the mesh count.
        /// </summary>
        public void SetNodeIdForMesh(int[] nodeIds, int meshId)
        {
            if (nodeIdPerMesh == null) nodeIdPerMesh = new List<int>[boundaryMesh.Count];

            // Copies the ids into a new list, replacing any earlier list for that mesh.
            nodeIdPerMesh[meshId] = new List<int>(nodeIds);
        }

        public List<int> GetNodeIdForMesh(int meshId)
        {
            // Returns null for a mesh whose ids were never set.
            return nodeIdPerMesh[meshId];
        }

        public BBox GetDomainBoundingBox()
        {
            // Needs at least one mesh, since index 0 is read before any check.
            BBox domainBbox = new BBox(boundaryMesh[0].GetBoundingBox(false));
            if (boundaryMesh.Count > 1)
            {
                for (int i = 1; i < boundaryMesh.Count; i++)
                {
                    BoundingBox meshBbox = boundaryMesh[i].GetBoundingBox(false);
                    // The box grows by taking the componentwise min and max. Example: boxes
                    // (0,0,0)-(1,1,1) and (2,-1,0)-(3,0,4) merge into (0,-1,0)-(3,1,4).
                    Point3d bMin = new Point3d(Math.Min(meshBbox.Min.X, domainBbox.Min.X), Math.Min(meshBbox.Min.Y, domainBbox.Min.Y), Math.Min(meshBbox.Min.Z, domainBbox.Min.Z));
                    Point3d bMax = new Point3d(Math.Max(meshBbox.Max.X, domainBbox.Max.X), Math.Max(meshBbox.Max.Y, domainBbox.Max.Y), Math.Max(meshBbox.Max.Z, domainBbox.Max.Z));
                    domainBbox.Min = bMin;
                    domainBbox.Max = bMax;
                }
            }
            return domainBbox;
        }
        #endregion

        public override string ToString()
        {
            return "tOpos BoundaryDomain";
        }
    }
}
