/*
 * Holds per-cell density and deflection in single precision for a voxel grid, with the same flow
 * as the double version plus a push of densities to the GPU buffers. DistributeDensities builds
 * Density from the boundary meshes, mirrors it into PhysicalDensity and then calls
 * CopyDensityToGpu, so host and device start from the same values. ComputeElementDeflection and
 * the corner queries read node deflections through the NodesGPU linked by SetNodes. The box
 * builders read either density array and emit Rhino meshes for cells at or above a threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using tOposCore.Model.VoxelGrid;
using tOposCore.Model.Parameters;
using System.Threading.Tasks;
using tOposCore.Utilities;
using System.Drawing;

namespace tOposCore.Model.Data
{
    public class ElementsGPU : ElementsDataGPU<float>
    {
        #region Properties
        /// <summary>
        /// Typed reference to the linked node data; it is null until SetNodes is assigned.
        /// </summary>
        NodesGPU nodes;
        /// <summary>
        /// Stores one object into the base class's nodeData and into the typed field together.
        /// </summary>
        public NodesGPU SetNodes { set { nodeData = nodes = value; } }
        #endregion

        #region Constructors
        public ElementsGPU(ModelGrid baseGrid, BoundaryProperties<float> properties)
            : base(baseGrid, properties)
        {}
        #endregion

        #region Method
        /// <summary>
        /// Starts every cell at -1 and applies the boundary meshes one at a time. A plain run lets
        /// a later mesh overwrite an earlier one. A gradient run averages each new value with the
        /// current one, so with 0.8 then 0.4 a cell ends at 0.6, and a third value of 0.2 brings it
        /// to 0.4.
        /// </summary>
        public void DistributeDensities(bool byGradient, BoundaryDomain BoundDomain)
        {
            // -1 is the "not yet set" mark; a cell reached by no mesh keeps it, and it is copied
            // on into PhysicalDensity and the GPU.
            Parallel.For(0, Density.Length, i =>
            {
                Density[i] = -1;
            });

            for (int i = 0; i < BoundDomain.BoundaryMesh.Count; i++)
            {
                // The mesh density is narrowed to float once per mesh, before the parallel loop
                // uses it.
                var ElementDensity = (float)BoundDomain.BoundaryDensity[i];

                if (byGradient)
                {
                    Parallel.For(0, BoundDomain.GetNodeIdForMesh(i).Count, j =>
                    {
                        var currentId = BoundDomain.GetNodeIdForMesh(i)[j];

                        // Only active global ids map to a local slot; any other id is skipped.
                        if (Geometry.IsActive(currentId))
                        {
                            var localId = Geometry.GetLocalId(currentId);

                            // The -1 check keeps the mark out of the mean; the first mesh to reach
                            // a cell sets it directly.
                            if (Density[localId] != -1)
                            {
                                Density[localId] += ElementDensity;
                                Density[localId] /= 2.0f;
                            }
                            else
                                Density[localId] = ElementDensity;
                        }
                    });
                }
                else
                {
                    Parallel.For(0, BoundDomain.GetNodeIdForMesh(i).Count, j =>
                    {
                        var currentId = BoundDomain.GetNodeIdForMesh(i)[j];

                        if (Geometry.IsActive(currentId))
                        {
                            var localId = Geometry.GetLocalId(currentId);

                            Density[localId] = ElementDensity;
                        }
                    });
                }
            }

            // PhysicalDensity needs at least Density's length; both hold the final host values
            // before the upload below.
            Density.CopyTo(PhysicalDensity, 0);

            // The upload comes last, after both host arrays are final, so the device receives the
            // finished densities.
            CopyDensityToGpu(true);
        }

        /// <summary>
        /// Sets each cell's float deflection to the eight-corner mean, so a repeated call gives the same.
        /// </summary>
        public void ComputeElementDeflection()
        {
            // Each cell writes only its own three entries, so the parallel loop writes no shared
            // slots; nodes must be linked before this runs.
            Parallel.For(0, Count, i =>
            {
                Vector3d sum = new Vector3d();
                for (int j = 0; j < 8; j++)
                {
                    sum += nodes.GetDeflection(Geometry.GetNodeIdPerElement(i, j));
                }
                // The mean is taken in double and narrowed to float inside SetDeflection.
                sum /= 8.0;

                this.SetDeflection(sum, i);
            });
        }

        /// <summary>
        /// Builds one mesh of the visible skin. Each cell at or above threshold keeps only the
        /// faces that border an inactive cell or one below threshold, so faces between two shown
        /// cells are left out. An empty mesh comes back if nothing passes.
        /// </summary>
        public Mesh GetElementsAsBox(double threshold, bool isPhysical)
        {
            var finalMesh = new Mesh();
            var tempMesh = new Mesh[Count];
            // The chosen array feeds both the threshold test and the grey shade.
            var currentDensity = isPhysical ? PhysicalDensity : Density;

            Parallel.For(0, Count, i =>
            {
                if (currentDensity[i] >= threshold)
                {
                    // Each box is centred on the cell location with edge length 2 × HalfSize and
                    // aligned with world Z.
                    var elInterval = new Interval(-Geometry.HalfSize, Geometry.HalfSize);
                    var bx = new Box(new Plane(Geometry.GetLocation(i, VoxelId.Local), Vector3d.ZAxis),
                        elInterval, elInterval, elInterval);
                    var colorShade = Utility.DoubleToColor(currentDensity[i]);
                    var tempBox = Mesh.CreateFromBox(bx, 1, 1, 1);
                    var boxMeshes = tempBox.ExplodeAtUnweldedEdges();
                    var globalId = Geometry.GetGlobalId(i);
                    var currentMesh = new Mesh();
                    // Face j of the exploded box must match Utility.boxPattern[j].
                    for (int j = 0; j < 6; j++)
                    {
                        var neighbourId = Geometry.GetNeighbourId(globalId, Utility.boxPattern[j]);

                        // A neighbour that is not active is treated as empty, so the face toward
                        // it stays.
                        if (Geometry.IsActive(neighbourId))
                        {
                            if (currentDensity[Geometry.GetLocalId(neighbourId)] < threshold)
                                currentMesh.Append(boxMeshes[j]);
                        }
                        else
                            currentMesh.Append(boxMeshes[j]);
                    }

                    // A cell with no exposed face leaves a null slot, which the join loop below
                    // skips.
                    if (currentMesh.Faces.Count > 0)
                    {
                        // Welding happens after the face pieces are merged, so colour and normals
                        // are set on the joined mesh.
                        currentMesh.Vertices.CombineIdentical(true, true);
                        currentMesh.Weld(0.001);
                        currentMesh.VertexColors.CreateMonotoneMesh(Color.FromArgb(255 - colorShade, 255 - colorShade, 255 - colorShade));
                        currentMesh.FaceNormals.ComputeFaceNormals();
                        tempMesh[i] = currentMesh;
                    }
                }
            });

            // Appending by index after the parallel loop keeps the output in cell index order
            // regardless of scheduling.
            for (int i = 0; i < Count; i++)
            {
                if (tempMesh[i] != null)
                    finalMesh.Append(tempMesh[i]);
            }

            return finalMesh;
        }

        /// <summary>
        /// Returns one full box per passing cell, with no face culling, in cell index order; a cell
        /// exactly at threshold is included.
        /// </summary>
        public List<Mesh> GetListOfElementsAsBox(double threshold, bool isPhysical)
        {
            List<Mesh> finalMesh = new List<Mesh>(Count);
            var currentDensity = isPhysical ? PhysicalDensity : Density;

            for (int i = 0; i < Count; i++)
            {
                if (currentDensity[i] >= threshold)
                {
                    var elInterval = new Interval(-Geometry.HalfSize, Geometry.HalfSize);
                    var bx = new Box(new Plane(Geometry.GetLocation(i, VoxelId.Local), Vector3d.ZAxis),
                        elInterval, elInterval, elInterval);
                    var colorShade = Utility.DoubleToColor(currentDensity[i]);
                    var tempMesh = Mesh.CreateFromBox(bx, 1, 1, 1);
                    tempMesh.Vertices.CombineIdentical(true, true);
                    tempMesh.FaceNormals.ComputeFaceNormals();
                    tempMesh.VertexColors.CreateMonotoneMesh(Color.FromArgb(255 - colorShade, 255 - colorShade, 255 - colorShade));
                    finalMesh.Add(tempMesh);
                }
            }

            return finalMesh;
        }

        /// <summary>
        /// Returns the eight corner positions displaced by node deflection times vectorMutlipler;
        /// for example, a multiplier of 10 shows the deflection ten times larger.
        /// </summary>
        public Point3d[] GetDefelectedNodes(int localId, double vectorMutlipler)
        {
            Point3d[] points = new Point3d[8];

            for (int i = 0; i < 8; i++)
            {
                var currentLocalId = Geometry.GetNodeIdPerElement(localId, i);

                points[i] = nodes.Geometry.GetLocation(currentLocalId, VoxelId.Local) +
                    Vector3d.Multiply(vectorMutlipler, nodes.GetDeflection(currentLocalId));
            }

            return points;
        }

        /// <summary>
        /// Corner ids below ActiveCount read regular node deflection, and the rest read the
        /// boundary array at id minus ActiveCount: with ActiveCount 50, id 52 reads boundary entry
        /// 2.
        /// </summary>
        public Point3d[] GetDefelectedBoundaryNodes(int localId, double vectorMutlipler)
        {
            var points = new Point3d[8];

            for (int i = 0; i < 8; i++)
            {
                var currentLocalId = Geometry.GetNodeIdPerBoundaryElement(localId, i);

                if (currentLocalId < nodes.Geometry.ActiveCount)
                    points[i] = nodes.Geometry.GetLocation(currentLocalId, VoxelId.Local) +
                        Vector3d.Multiply(vectorMutlipler, nodes.GetDeflection(currentLocalId));
                else
                    points[i] = nodes.Geometry.GetLocation(currentLocalId, VoxelId.Local) +
                       Vector3d.Multiply(vectorMutlipler, nodes.GetBoundaryDeflection(currentLocalId - nodes.Geometry.ActiveCount));

            }

            return points;
        }

        /// <summary>
        /// Returns the unscaled deflection of each of the eight corners, in corner order.
        /// </summary>
        public Vector3d[] GetDeflectionPerNode(int localId)
        {
            Vector3d[] deflections = new Vector3d[8];

            for (int i = 0; i < 8; i++)
            {
                var currentLocalId = Geometry.GetNodeIdPerElement(localId, i);

                deflections[i] = nodes.GetDeflection(currentLocalId);
            }

            return deflections;
        }
#endregion

        #region Get and Set

        /// <summary>
        /// Three floats per cell in x, y, z order; cell 2 reads indices 6, 7 and 8.
        /// </summary>
        public Vector3d GetDeflection(int localId)
        {
            return new Vector3d(Deflection[3 * localId], Deflection[3 * localId + 1], Deflection[3 * localId + 2]);
        }

        public Vector3d[] GetDeflection()
        {
            Vector3d[] output = new Vector3d[Count];

            Parallel.For(0, Count, i =>
            {
                output[i] = new Vector3d(Deflection[3 * i], Deflection[3 * i + 1], Deflection[3 * i + 2]);
            });

            return output;
        }

        /// <summary>
        /// Double components are cast to float on write.
        /// </summary>
        private void SetDeflection(Vector3d vector, int localId)
        {
            Deflection[3 * localId] = (float)vector.X;
            Deflection[3 * localId + 1] = (float)vector.Y;
            Deflection[3 * localId + 2] = (float)vector.Z;
        }
        /// <summary>
        /// Float overload: stores the components without conversion.
        /// </summary>
        private void SetDeflection(Vector3f vector, int localId)
        {
            Deflection[3 * localId] = vector.X;
            Deflection[3 * localId + 1] = vector.Y;
            Deflection[3 * localId + 2] = vector.Z;
        }

        /// <summary>
        /// Accumulates onto the stored values, casting each double to float first.
        /// </summary>
        private void AddDeflection(Vector3d vector, int localId)
        {
            Deflection[3 * localId] += (float)vector.X;
            Deflection[3 * localId + 1] += (float)vector.Y;
            Deflection[3 * localId + 2] += (float)vector.Z;
        }

        /// <summary>
        /// Float overload of the accumulate; it adds without conversion.
        /// </summary>
        private void AddDeflection(Vector3f vector, int localId)
        {
            Deflection[3 * localId] += vector.X;
            Deflection[3 * localId + 1] += vector.Y;
            Deflection[3 * localId + 2] += vector.Z;
        }
        #endregion
    }
}
