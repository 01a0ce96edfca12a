using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using tOposCore.Model;
using tOposCore.Model.VoxelGrid;

namespace tOposCore.Utilities
{
    /// <summary>
    /// Iso-surface of the node densities. Every active and boundary element is split into six
    /// tetrahedra along its 0-7 diagonal, the same way in every cube, and each tetrahedron gives
    /// the triangles that separate its nodes at or above the iso value from those below. The
    /// nodes outside the model count as density 0, so the surface closes around the material.
    /// </summary>
    public static class MarchingCubes
    {
        // Corner places (x + 2y + 4z) of the six tetrahedra of a cube.
        static readonly int[][] tetrahedra =
        {
            new[] { 0, 1, 3, 7 }, new[] { 0, 1, 5, 7 }, new[] { 0, 2, 3, 7 },
            new[] { 0, 2, 6, 7 }, new[] { 0, 4, 5, 7 }, new[] { 0, 4, 6, 7 }
        };

        /// <summary>
        /// Node densities and boundary deflections are computed from the current element state
        /// first. Corners move by their node deflection times deflectionFactor.
        /// </summary>
        public static Mesh IsoMesh(ModelBase model, double iso, double deflectionFactor)
        {
            model.ComputeNodeDensitiesWithBC(true);
            model.CopyDataToHost(true, true, false);

            ElementsGrid grid = model.Grid.ElementGrid;
            Func<int, double[]> density, boundaryDensity;
            Func<int, Point3d[]> corners, boundaryCorners;
            switch (model)
            {
                case ModelCPU cpu:
                    density = i => cpu.Elements.GetNodesDenisty(i);
                    boundaryDensity = i => cpu.Elements.GetBoundaryNodesDenisty(i, 0);
                    corners = i => cpu.Elements.GetDefelectedNodes(i, deflectionFactor);
                    boundaryCorners = i => cpu.Elements.GetDefelectedBoundaryNodes(i, deflectionFactor);
                    break;
                case ModelGPU gpu:
                    density = i => Array.ConvertAll(gpu.Elements.GetNodesDenisty(i), d => (double)d);
                    boundaryDensity = i => Array.ConvertAll(gpu.Elements.GetBoundaryNodesDenisty(i, 0), d => (double)d);
                    corners = i => gpu.Elements.GetDefelectedNodes(i, deflectionFactor);
                    boundaryCorners = i => gpu.Elements.GetDefelectedBoundaryNodes(i, deflectionFactor);
                    break;
                default:
                    throw new NotImplementedException();
            }

            Mesh mesh = new Mesh();
            Dictionary<long, int> vertexOnEdge = new Dictionary<long, int>();
            long nodeCount = model.Grid.NodeGrid.ActiveCount + model.Grid.NodeGrid.BoundaryCount;

            for (int i = 0; i < grid.ActiveCount; i++)
                polygonise(mesh, vertexOnEdge, nodeCount, iso, grid.GetNodesIdPerElement(i), density(i), corners(i));
            for (int i = 0; i < grid.BoundaryCount; i++)
            {
                int[] nodeId = Enumerable.Range(0, 8).Select(n => grid.GetNodeIdPerBoundaryElement(i, n)).ToArray();
                polygonise(mesh, vertexOnEdge, nodeCount, iso, nodeId, boundaryDensity(i), boundaryCorners(i));
            }

            mesh.FaceNormals.ComputeFaceNormals();
            return mesh;
        }

        private static void polygonise(Mesh mesh, Dictionary<long, int> vertexOnEdge, long nodeCount, double iso, int[] nodeId, double[] value, Point3d[] point)
        {
            foreach (int[] tet in tetrahedra)
            {
                int[] inside = tet.Where(c => value[c] >= iso).ToArray();
                int[] outside = tet.Where(c => value[c] < iso).ToArray();
                if (inside.Length == 0 || outside.Length == 0) continue;

                // Normals point from the material outwards.
                Vector3d outwards = outside.Aggregate(Point3d.Origin, (s, c) => s + point[c]) / outside.Length -
                                    inside.Aggregate(Point3d.Origin, (s, c) => s + point[c]) / inside.Length;
                Func<int, int, int> v = (a, b) => vertex(mesh, vertexOnEdge, nodeCount, iso, nodeId, value, point, a, b);

                if (inside.Length == 1)
                    triangle(mesh, outwards, v(inside[0], outside[0]), v(inside[0], outside[1]), v(inside[0], outside[2]));
                else if (inside.Length == 3)
                    triangle(mesh, outwards, v(inside[0], outside[0]), v(inside[1], outside[0]), v(inside[2], outside[0]));
                else
                {
                    int a = v(inside[0], outside[0]), b = v(inside[0], outside[1]), c = v(inside[1], outside[1]), d = v(inside[1], outside[0]);
                    triangle(mesh, outwards, a, b, c);
                    triangle(mesh, outwards, a, c, d);
                }
            }
        }

        /// <summary>
        /// One vertex per grid edge, shared by every tetrahedron on that edge. It is kept a hair
        /// off the nodes, so a node exactly at the iso value gives no folded triangles.
        /// </summary>
        private static int vertex(Mesh mesh, Dictionary<long, int> vertexOnEdge, long nodeCount, double iso, int[] nodeId, double[] value, Point3d[] point, int inside, int outside)
        {
            long key = Math.Min(nodeId[inside], nodeId[outside]) * nodeCount + Math.Max(nodeId[inside], nodeId[outside]);
            int index;
            if (!vertexOnEdge.TryGetValue(key, out index))
            {
                double t = Math.Min(Math.Max((value[inside] - iso) / (value[inside] - value[outside]), 1E-3), 1 - 1E-3);
                index = vertexOnEdge[key] = mesh.Vertices.Add(point[inside] + (point[outside] - point[inside]) * t);
            }
            return index;
        }

        private static void triangle(Mesh mesh, Vector3d outwards, int a, int b, int c)
        {
            Point3d pa = mesh.Vertices[a], pb = mesh.Vertices[b], pc = mesh.Vertices[c];
            if (Vector3d.CrossProduct(pb - pa, pc - pa) * outwards >= 0)
                mesh.Faces.AddFace(a, b, c);
            else
                mesh.Faces.AddFace(a, c, b);
        }
    }
}
