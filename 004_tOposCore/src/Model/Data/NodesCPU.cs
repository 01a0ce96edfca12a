/*
 * Holds per-node values in double precision (density, load, deflection and deflection for nodes
 * past the active range) and is linked both ways with an ElementsCPU. Node densities come from the
 * elements' PhysicalDensity, so the element densities must be distributed before they are
 * computed. Boundary nodes, whose ids start at ActiveCount, get a deflection averaged from active
 * nodes around them, for use by the element corner queries. Load and deflection are flat arrays
 * with three entries per node in x, y, z order.
 */
using Rhino.Geometry;
using tOposCore.Model.VoxelGrid;
using tOposCore.Model.Parameters;
using System.Threading.Tasks;
using Rhino;

namespace tOposCore.Model.Data
{
    public class NodesCPU : NodesData<double>
    {
        #region Constructors

        /// <summary>
        /// Linked element data; the constructor sets it and registers this object back through
        /// SetNodes.
        /// </summary>
        ElementsCPU elements;
        public NodesCPU(ModelGrid baseGrid, ElementsCPU baseElements)
            : base(baseGrid)
        {
            this.elements = baseElements;
            // Gives the elements their node link; without it the element methods that read nodes
            // have no node data.
            elements.SetNodes = this;
        }

        #endregion
        #region Methods
        public void RelationsToNodesWithSupport()
        {
            // Passes the stored IsSupported flags on to the grid.
            Geometry.RelationsToNodes(IsSupported);
        }
        /// <summary>
        /// Overload that takes the support flags from the caller instead of the stored ones.
        /// </summary>
        public void RelationsToNodesWithSupport(bool[] isSupported)
        {
            Geometry.RelationsToNodes(isSupported);
        }

        public void ComputeNodeDensities(bool avarage)
        {
            computeNodeDensities(avarage);
        }

        /// <summary>
        /// Loaded nodes are forced to density 1 after the computed values. The order matters:
        /// computeNodeDensities allocates a fresh array, so the 1s would be lost if it ran
        /// afterwards.
        /// </summary>
        public void ComputeNodeDensities(BoundaryConditions bc, bool avarage)
        {
            computeNodeDensities(avarage);

            Parallel.For(0, bc.LoadedNodeId.Length, i =>
            {
                Density[bc.LoadedNodeId[i]] = 1;
            });
        }

        /// <summary>
        /// Each node sums PhysicalDensity over its up to eight adjacent cells, where -1 means no
        /// cell. With avarage on, the sum is divided by the number found: densities 1, 0.5 and 0
        /// give 0.5. With avarage off, it is divided by 8: the same cells give 0.1875. A node with
        /// no adjacent cell gets 0.
        /// </summary>
        private void computeNodeDensities(bool avarage)
        {
            // A new array each call, so every sum starts from zero.
            Density = new double[Count];

            Parallel.For(0, Count, i =>
            {
                int temp = 0;
                for (int j = 0; j < 8; j++)
                {
                    var partId = Geometry.GetAdjacentElementId(i, j);

                    if (partId != -1)
                    {
                        Density[i] += elements.PhysicalDensity[partId];
                        temp++;
                    }
                }
                if (avarage)
                {
                    // Guards the divide when a node has no adjacent cell.
                    if (temp == 0)
                    {
                        Density[i] = 0.0;
                        return;
                    }
                    else
                    {
                        Density[i] /= temp;
                        return;
                    }
                }
                Density[i] /= 8.0;
            }
            );
        }

        public void ComputeBoundaryNodeDeflection()
        {
            // For each boundary node, averages the deflection of the active nodes in the 3×3×3
            // block around its coordinate, including itself if it is active. Entries at
            // ActiveCount and above are boundary nodes, stored at index id minus ActiveCount.
            Parallel.For(0, Geometry.BoundaryCount, i =>
            {
                var bigId = i + Geometry.ActiveCount;
                var coord = Geometry.GetCoordinates(bigId, VoxelId.Local);
                int count = 0;
                BoundaryDeflection[3 * i] = BoundaryDeflection[3 * i + 1] = BoundaryDeflection[3 * i + 2] = 0;

                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        for (int z = -1; z <= 1; z++)
                        {
                            // The offset order only changes the visiting order; all 27 positions
                            // are tested either way.
                            var currentCoord = new Vector3i(z, y, x) + coord;

                            // Positions outside the extended grid are skipped before a global id
                            // is formed.
                            if (Geometry.IsInsideExtendedGrid(currentCoord))
                            {
                                int globalId = Geometry.GetGlobalId(currentCoord);
                                if (Geometry.IsActive(globalId))
                                {
                                    int localId = Geometry.GetLocalId(globalId);

                                    // Sums from the zero set above, for the mean.
                                    BoundaryDeflection[3 * i] += Deflection[3 * localId];
                                    BoundaryDeflection[3 * i + 1] += Deflection[3 * localId + 1];
                                    BoundaryDeflection[3 * i + 2] += Deflection[3 * localId + 2];
                                    count++;
                                }
                            }
                        }
                    }
                }
                // With no active neighbour the entry stays zero.
                if (count != 0)
                {
                    BoundaryDeflection[3 * i] /= count;
                    BoundaryDeflection[3 * i + 1] /= count;
                    BoundaryDeflection[3 * i + 2] /= count;
                }
            });
        }

        #endregion

        #region Get and Set
        /// <summary>
        /// Adds to the stored load, so repeated calls on one node sum their vectors.
        /// </summary>
        public void AddLoad(Vector3d loadVector, int localNodeId)
        {
            this.Load[3 * localNodeId + 0] += loadVector.X;
            this.Load[3 * localNodeId + 1] += loadVector.Y;
            this.Load[3 * localNodeId + 2] += loadVector.Z;
        }

        /// <summary>
        /// Replaces the node's load with the given vector.
        /// </summary>
        public void SetLoad(Vector3d loadVector, int localNodeId)
        {
            this.Load[3 * localNodeId + 0] = loadVector.X;
            this.Load[3 * localNodeId + 1] = loadVector.Y;
            this.Load[3 * localNodeId + 2] = loadVector.Z;
        }

        /// <summary>
        /// Writes pairs in parallel. loadVector and localNodeId are read at the same index, so
        /// localNodeId needs at least as many entries. With a repeated id, which vector ends up
        /// stored is not fixed.
        /// </summary>
        public void SetLoad(Vector3d[] loadVector, int[] localNodeId)
        {
            Parallel.For(0, loadVector.Length, i =>
            {
                this.Load[3 * localNodeId[i] + 0] = loadVector[i].X;
                this.Load[3 * localNodeId[i] + 1] = loadVector[i].Y;
                this.Load[3 * localNodeId[i] + 2] = loadVector[i].Z;
            });
        }

        /// <summary>
        /// Iterates over Count, not the array length, so loadVector must hold at least Count
        /// vectors.
        /// </summary>
        public void SetLoad(Vector3d[] loadVector)
        {
            Parallel.For(0, Count, i =>
            {
                this.Load[3 * i + 0] = loadVector[i].X;
                this.Load[3 * i + 1] = loadVector[i].Y;
                this.Load[3 * i + 2] = loadVector[i].Z;
            });
        }

        public Vector3d GetLoad(int localId)
        {
            return new Vector3d(Load[3 * localId], Load[3 * localId + 1], Load[3 * localId + 2]);
        }

        public Vector3d[] GetLoad()
        {
            Vector3d[] output = new Vector3d[Count];

            Parallel.For(0, Count, i =>
            {
                output[i] = new Vector3d(Load[3 * i], Load[3 * i + 1], Load[3 * i + 2]);
            });

            return output;
        }

        public Vector3d GetDeflection(int localId)
        {
            return new Vector3d(this.Deflection[3 * localId + 0], this.Deflection[3 * localId + 1], this.Deflection[3 * localId + 2]);
        }

        /// <summary>
        /// Index is counted from the first boundary node, not from the full node id.
        /// </summary>
        public Vector3d GetBoundaryDeflection(int locaId)
        {
            return new Vector3d(this.BoundaryDeflection[3 * locaId + 0], this.BoundaryDeflection[3 * locaId + 1], this.BoundaryDeflection[3 * locaId + 2]);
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

        #endregion
    }
}
