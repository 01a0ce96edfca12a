/*
 * Float node data on the GPU path, tied to one ElementsGPU instance, which gets this object
 * through SetNodes. Support flags are turned into node and element adjacency tables, which are
 * then copied into the geometry's device properties. Node densities come from the physical
 * densities of the up to eight elements around each node. Boundary-node deflections are means of
 * the surrounding active node deflections. Loads and deflections are stored as flat float triples,
 * so node n uses entries 3n to 3n+2, and they are read and written through Rhino vectors.
 */
using Rhino.Geometry;
using tOposCore.Model.VoxelGrid;
using System.Threading.Tasks;
using tOposCore.Model.Parameters;

namespace tOposCore.Model.Data
{
    public class NodesGPU : NodesDataGPU<float>
    {
        /// <summary>
        /// Its PhysicalDensity array is the input for the node density computation.
        /// </summary>
        private ElementsGPU elements;
        public NodesGPU(ModelGrid baseGrid, ElementsGPU baseElements) : base(baseGrid)
        {
            elements = baseElements;
            elements.SetNodes = this;
        }
        public void RelationsToNodesWithSupport()
        {
            // The device tables are assigned only here, after the host tables are rebuilt, so they
            // follow the support flags of the latest call.
            Geometry.RelationsToNodes(IsSupported);
            Geometry.d_AdjacentNodeId = Geometry.AdjacentNodeId;
            Geometry.d_AdjacentElementId = Geometry.AdjacentElementId;
        }
        /// <summary>
        /// Works the same way, but uses caller-supplied flags instead of IsSupported.
        /// </summary>
        public void RelationsToNodesWithSupport(bool[] isSupported)
        {
            Geometry.RelationsToNodes(isSupported);
            Geometry.d_AdjacentNodeId = Geometry.AdjacentNodeId;
            Geometry.d_AdjacentElementId = Geometry.AdjacentElementId;
        }
        public void ComputeNodeDensities(bool avarage)
        {
            computeNodeDensities(avarage);
        }

        public void ComputeNodeDensities(BoundaryConditions bc, bool avarage)
        {
            computeNodeDensities(avarage);
            // Loaded nodes are set to density 1 after the averaging, overriding the value their
            // elements gave.
            Parallel.For(0, bc.LoadedNodeId.Length, i => { Density[bc.LoadedNodeId[i]] = 1; });
        }

        private void computeNodeDensities(bool avarage)
        {
            // A new array is allocated on every call, so the sums start at zero, and any reference
            // to the previous Density array keeps the old values.
            Density = new float[Count];
            Parallel.For(0, Count, i =>
            {
                int c = 0;
                for (int j = 0; j < 8; j++)//loop over all 8 adjacent elements
                {
                    // A value of -1 marks an adjacent slot that has no element.
                    int el = Geometry.GetAdjacentElementId(i, j);
                    if (el != -1)
                    {
                        Density[i] += elements.PhysicalDensity[el];
                        c++;
                    }

                }
                // For three adjacent elements with densities 0.2, 0.4 and 0.6, averaging gives
                // 0.4; a node with no adjacent elements gets 0 rather than dividing by zero.
                if (avarage)
                {
                    if (c == 0)
                    {
                        Density[i] = 0;
                    }
                    else
                    {
                        Density[i] = Density[i] / c;
                    }
                }
                else
                {
                    // Missing elements count as zero here, so the same three elements give 1.2 / 8
                    // = 0.15.
                    Density[i] = Density[i] / 8;//avarage densities of all neightbourd elements
                }
            });
        }
        /// <summary>
        /// Each boundary node gets the mean deflection of the active nodes in its 3x3x3
        /// neighbourhood, itself included; with none active it gets zero.
        /// </summary>
        public void ComputeBoundaryNodeDeflection()
        {
            Parallel.For(0, Geometry.BoundaryCount, b =>
            {
                // Boundary nodes come after the active ones in local numbering, while
                // BoundaryDeflection is indexed from zero by b.
                int id = b + Geometry.ActiveCount;
                Vector3i coordinates = Geometry.GetCoordinates(id,VoxelId.Local);
                int counter = 0;
                // The running sums start from zero on every call.
                BoundaryDeflection[3 * b] = BoundaryDeflection[3 * b + 1] = BoundaryDeflection[3 * b + 2] = 0;
                for (int k = -1; k <= 1; k++)
                {
                    for (int j = -1; j <= 1; j++)
                    {
                        for (int i = -1; i <= 1; i++)
                        {
                            Vector3i c = new Vector3i(i, j, k) + coordinates;
                            // Positions outside the extended grid and inactive nodes are skipped,
                            // and the sums read the host Deflection array, not d_Deflection.
                            if (Geometry.IsInsideExtendedGrid(c))
                            {
                                int glob = Geometry.GetGlobalId(c);
                                if (Geometry.IsActive(glob))
                                {
                                    int lId = Geometry.GetLocalId(glob);
                                    BoundaryDeflection[3 * b + 0] += Deflection[3 * lId + 0];
                                    BoundaryDeflection[3 * b + 1] += Deflection[3 * lId + 1];
                                    BoundaryDeflection[3 * b + 2] += Deflection[3 * lId + 2];
                                    counter++;
                                }
                            }
                        }
                    }
                }
                if (counter != 0)
                {
                    BoundaryDeflection[3 * b + 0] /= counter;
                    BoundaryDeflection[3 * b + 1] /= counter;
                    BoundaryDeflection[3 * b + 2] /= counter;
                }
            });
        }

        /// <summary>
        /// AddLoad adds to any load already at the node, while SetLoad replaces it; double
        /// components are narrowed to float.
        /// </summary>
        public void AddLoad(Vector3d loadVector, int localNodeId)
        {
            Load[3 * localNodeId + 0] += (float)loadVector.X;
            Load[3 * localNodeId + 1] += (float)loadVector.Y;
            Load[3 * localNodeId + 2] += (float)loadVector.Z;
        }
        public void AddLoad(Vector3f loadVector, int localNodeId)
        {
            Load[3 * localNodeId + 0] += loadVector.X;
            Load[3 * localNodeId + 1] += loadVector.Y;
            Load[3 * localNodeId + 2] += loadVector.Z;
        }
        public void SetLoad(Vector3d loadVector, int localNodeId)
        {
            Load[3 * localNodeId + 0] = (float)loadVector.X;
            Load[3 * localNodeId + 1] = (float)loadVector.Y;
            Load[3 * localNodeId + 2] = (float)loadVector.Z;
        }
        public void SetLoad(Vector3f loadVector, int localNodeId)
        {
            Load[3 * localNodeId + 0] = loadVector.X;
            Load[3 * localNodeId + 1] = loadVector.Y;
            Load[3 * localNodeId + 2] = loadVector.Z;
        }
        /// <summary>
        /// loadVector[i] goes to node localNodeId[i]; the loop runs over loadVector's length, so
        /// localNodeId must be at least that long.
        /// </summary>
        public void SetLoad(Vector3d[] loadVector, int[] localNodeId)
        {
            Parallel.For(0, loadVector.Length, i =>
            {
                Load[3 * localNodeId[i] + 0] = (float)loadVector[i].X;
                Load[3 * localNodeId[i] + 1] = (float)loadVector[i].Y;
                Load[3 * localNodeId[i] + 2] = (float)loadVector[i].Z;
            });
        }
        /// <summary>
        /// Expects one vector per active node in local order, so loadVector must hold at least
        /// Count entries.
        /// </summary>
        public void SetLoad(Vector3d[] loadVector)
        {
            Parallel.For(0, Count, i =>
            {
                Load[3 * i + 0] = (float)loadVector[i].X;
                Load[3 * i + 1] = (float)loadVector[i].Y;
                Load[3 * i + 2] = (float)loadVector[i].Z;
            });
        }
        /// <summary>
        /// Load is stored as float, so the returned doubles carry only float precision.
        /// </summary>
        public Vector3d GetLoad(int localId)
        {
            return new Vector3d { X = Load[3 * localId + 0], Y = Load[3 * localId + 1], Z = Load[3 * localId + 2] };
        }
        public Vector3d[] GetLoad()
        {
            Vector3d[] output = new Vector3d[Count];
            Parallel.For(0, Count, i =>
            {
                output[i] = new Vector3d { X = Load[3 * i + 0], Y = Load[3 * i + 1], Z = Load[3 * i + 2] };
            });
            return output;
        }
        public Vector3d GetDeflection(int localId)
        {
            return new Vector3d { X = Deflection[3 * localId + 0], Y = Deflection[3 * localId + 1], Z = Deflection[3 * localId + 2] };
        }
        /// <summary>
        /// Here localId is the boundary index b that ComputeBoundaryNodeDeflection fills, not a
        /// node's local id.
        /// </summary>
        public Vector3d GetBoundaryDeflection(int localId)
        {
            return new Vector3d { X = BoundaryDeflection[3 * localId + 0], Y = BoundaryDeflection[3 * localId + 1], Z = BoundaryDeflection[3 * localId + 2] };
        }
        public Vector3d[] GetDeflection()
        {
            Vector3d[] output = new Vector3d[Count];
            Parallel.For(0, Count, i =>
            {
                output[i] = new Vector3d { X = Deflection[3 * i + 0], Y = Deflection[3 * i + 1], Z = Deflection[3 * i + 2] };
            });
            return output;
        }
    }
}
