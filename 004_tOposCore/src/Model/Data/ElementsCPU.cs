/*
 * Holds per-cell density and deflection in double precision for a voxel grid and turns them into
 * display geometry. DistributeDensities fills Density from the boundary domain's meshes and copies
 * it into PhysicalDensity, which the linked node data later reads. ComputeElementDeflection reads
 * node deflections back through that same link. The link is made by assigning SetNodes, which
 * NodesCPU's constructor does, so every method that touches nodes needs that object built first.
 * The mesh builders read either Density or PhysicalDensity and emit boxes for cells that pass a
 * threshold.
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
    public class ElementsCPU : ElementsData<double>
    {
        #region Properties

        /// <summary>
        /// Typed reference to the linked node data; it is set only through SetNodes and stays null
        /// until then.
        /// </summary>
        NodesCPU nodes;
        /// <summary>
        /// Writes one object into both the base class's nodeData and the typed field, so both views
        /// refer to the same node set.
        /// </summary>
        public NodesCPU SetNodes { set { nodeData = nodes = value; } }

        #endregion

        #region Constructors
        public ElementsCPU(ModelGrid baseGrid, BoundaryProperties<double> properties)
            : base(baseGrid, properties)
        { }
        #endregion

        #region Method
        /// <summary>
        /// Resets every density to -1, then walks the boundary meshes in order, giving each active
        /// cell of a mesh that mesh's density. With byGradient false, a later mesh overwrites an
        /// earlier one. With it true, a cell already set takes the mean of its current value and
        /// the new one, so later meshes weigh more: 0.6, then 0.2 gives 0.4, then 1.0 gives 0.7.
        /// </summary>
        public void DistributeDensities(bool byGradient, BoundaryDomain BoundDomain)
        {
            // -1 marks a cell that no mesh has reached yet; a cell outside every mesh keeps -1,
            // and that value is copied into PhysicalDensity as well.
            Parallel.For(0, Density.Length, i =>
            {
                Density[i] = -1;
            });

            // Meshes run one after another, so the overwrite and averaging order follows the mesh
            // index.
            for (int i = 0; i < BoundDomain.BoundaryMesh.Count; i++)
            {
                var ElementDensity = BoundDomain.BoundaryDensity[i];

                if (byGradient)
                {
                    Parallel.For(0, BoundDomain.GetNodeIdForMesh(i).Count, j =>
                    {
                        var currentId = BoundDomain.GetNodeIdForMesh(i)[j];

                        // Ids from the boundary domain are global grid ids; only active ones have
                        // a slot in the local Density array, and the rest are skipped.
                        if (Geometry.IsActive(currentId))
                        {
                            var localId = Geometry.GetLocalId(currentId);

                            // A cell still at -1 takes the mesh value unchanged, so the -1 never
                            // enters the mean.
                            if (Density[localId] != -1)
                            {
                                Density[localId] += ElementDensity;
                                Density[localId] /= 2.0;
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

            // PhysicalDensity must be at least as long as Density; node densities are later built
            // from this copy.
            Density.CopyTo(PhysicalDensity, 0);
        }

        /// <summary>
        /// Sets each cell's deflection to the mean of its eight corner node deflections, so a
        /// repeated call gives the same.
        /// </summary>
        public void ComputeElementDeflection()
        {
            // Each iteration writes only its own three Deflection entries, so the cells can be
            // filled in parallel; nodes must already be linked.
            Parallel.For(0, Count, i =>
            {
                Vector3d sum = new Vector3d();
                for (int j = 0; j < 8; j++)
                {
                    sum += nodes.GetDeflection(Geometry.GetNodeIdPerElement(i, j));
                }
                sum /= 8.0;

                this.SetDeflection(sum, i);
            });
        }

        /// <summary>
        /// Builds one mesh of the outer skin of the shown cells. A cell at or above threshold
        /// contributes only the box faces whose neighbour is inactive or below threshold, so a face
        /// shared by two shown cells is dropped. Returns an empty mesh when no cell qualifies.
        /// </summary>
        public Mesh GetElementsAsBox(double threshold, bool isPhysical)
        {
            var finalMesh = new Mesh();
            var tempMesh = new Mesh[Count];
            // isPhysical picks the array that drives both the threshold test and the shading.
            var currentDensity = isPhysical ? PhysicalDensity : Density;

            Parallel.For(0, Count, i =>
            {
                if (currentDensity[i] >= threshold)
                {
                    // The box has edge length 2 × HalfSize, is centred on the cell's location and
                    // is aligned with world Z.
                    var elInterval = new Interval(-Geometry.HalfSize, Geometry.HalfSize);
                    var bx = new Box(new Plane(Geometry.GetLocation(i, VoxelId.Local), Vector3d.ZAxis),
                        elInterval, elInterval, elInterval);
                    var colorShade = Utility.DoubleToColor(currentDensity[i]);
                    var tempBox = Mesh.CreateFromBox(bx, 1, 1, 1);
                    var boxMeshes = tempBox.ExplodeAtUnweldedEdges();
                    var globalId = Geometry.GetGlobalId(i);
                    var currentMesh = new Mesh();
                    // The face order from ExplodeAtUnweldedEdges is assumed to match
                    // Utility.boxPattern entry by entry.
                    for (int j = 0; j < 6; j++)
                    {
                        var neighbourId = Geometry.GetNeighbourId(globalId, Utility.boxPattern[j]);

                        // A neighbour outside the active set counts as empty, so the face toward
                        // it is kept.
                        if (Geometry.IsActive(neighbourId))
                        {
                            if (currentDensity[Geometry.GetLocalId(neighbourId)] < threshold)
                                currentMesh.Append(boxMeshes[j]);
                        }
                        else
                            currentMesh.Append(boxMeshes[j]);
                    }

                    // A cell fully surrounded by shown neighbours yields no faces and leaves its
                    // slot null.
                    if (currentMesh.Faces.Count > 0)
                    {
                        // Merges the vertices of the separate face pieces and welds them before
                        // colouring, so colour and normals apply to the joined mesh.
                        currentMesh.Vertices.CombineIdentical(true, true);
                        currentMesh.Weld(0.001);
                        // The grey level is 255 minus the shade from Utility.DoubleToColor,
                        // applied to all three channels.
                        currentMesh.VertexColors.CreateMonotoneMesh(Color.FromArgb(255 - colorShade, 255 - colorShade, 255 - colorShade));
                        currentMesh.FaceNormals.ComputeFaceNormals();
                        tempMesh[i] = currentMesh;
                    }
                }
            });

            // Results are stored by cell index inside the parallel loop and appended here one by
            // one, so the output follows cell index whatever the thread scheduling.
            for (int i = 0; i < Count; i++)
            {
                if (tempMesh[i] != null)
                    finalMesh.Append(tempMesh[i]);
            }         

            return finalMesh;
        }

        /// <summary>
        /// Returns one closed, shaded box per cell, with no face culling, in cell index order. The
        /// test is strict: a cell exactly at threshold is left out here, although GetElementsAsBox
        /// keeps it.
        /// </summary>
        public List<Mesh> GetListOfElementsAsBox(double threshold, bool isPhysical)
        {
            List<Mesh> finalMesh = new List<Mesh>(Count);
            var currentDensity = isPhysical ? PhysicalDensity : Density;

            for (int i = 0; i < Count; i++)
            {
                if (currentDensity[i] > threshold)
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
        /// Returns the eight corner positions of a cell, each moved by its node deflection scaled
        /// by vectorMutlipler; a multiplier of 0 gives the undeformed corners.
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
        /// Works like GetDefelectedNodes but uses the boundary-aware corner ids. Ids below
        /// ActiveCount read the regular node deflection, and higher ids read the boundary array
        /// shifted by ActiveCount: with ActiveCount 100, id 103 reads boundary entry 3.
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
        /// Returns the raw corner deflections of a cell in corner order 0 to 7, unscaled.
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
        /// Deflection is flat, with three entries per cell in x, y, z order; cell 4 reads indices
        /// 12, 13 and 14.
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
        /// Components are narrowed to float on write, so a value read back can differ from the one
        /// passed in.
        /// </summary>
        private void SetDeflection(Vector3d vector, int localId)
        {
            Deflection[3 * localId] = (float)vector.X;
            Deflection[3 * localId + 1] = (float)vector.Y;
            Deflection[3 * localId + 2] = (float)vector.Z;
        }
        /// <summary>
        /// Adds onto the stored components rather than replacing them.
        /// </summary>
        private void AddDeflection(Vector3d vector, int localId)
        {
            Deflection[3 * localId] += (float)vector.X;
            Deflection[3 * localId + 1] += (float)vector.Y;
            Deflection[3 * localId + 2] += (float)vector.Z;
        }

        #endregion
    }
}
