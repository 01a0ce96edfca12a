/*
 * Holds the per-node host arrays for the grid's active nodes, with three degrees of freedom per
 * node. It also builds the row offsets of a sparse matrix over those degrees of freedom.
 * ComputeSparsePattern reads the grid's AdjacentNodeId table, so that table must be filled first.
 * The method stores the offsets and takes the non-zero count from their final entry.
 */
using tOposCore.Model.VoxelGrid;
using tOposCore.Model.Parameters;
using System.Threading.Tasks;

namespace tOposCore.Model.Data
{
    public class NodesData<T> where T : struct
    {
        protected ModelGrid grid;
        private int count;
        private int dofs;
        private int nnz;
        private int[] sparsePattern;

        public int Count
        {
            get { return count; }
        }
        public int Dofs
        {
            get { return dofs; }
        }
        public int Nnz
        {
            get { return nnz; }
        }
        public int[] SparsePattern
        {
            get { return sparsePattern; }
        }
        public bool[] IsSupported { get; set; }
        public NodesGrid Geometry
        {
            get { return grid.NodeGrid; }
        }
        public T[] Load { get; set; }
        public T[] Deflection { get; set; }
        public T[] Density { get; set; }
        protected T[] BoundaryDeflection { get; set; }

        public NodesData(ModelGrid baseGrid)
        {
            grid = baseGrid;
            count = Geometry.ActiveCount;
            dofs = count * 3;
            IsSupported = new bool[count];
            Load = new T[dofs];
            Deflection = new T[dofs];
            BoundaryDeflection = new T[3 * Geometry.BoundaryCount];
            Density = new T[count];
        }
        public void ComputeSparsePattern()
        {
            sparsePattern = ComputeSpPattern();
            // The last row offset is the total count of non-zero entries.
            nnz = SparsePattern[sparsePattern.Length - 1];
        }
        private int[] ComputeSpPattern()
        {
            // AdjacentNodeId holds 27 slots per node, stored slot by slot, so slot n of node i
            // sits at NodeC * n + i; slot 13 is the one checked for support.
            int NodeC = Geometry.AdjacentNodeId.Length/27;
            int[] spVoxelLength = new int[NodeC];
            int[] spRowLength = new int[3*NodeC + 1];
            spRowLength[0] = 0;
            Parallel.For(0, NodeC, i =>
            {
                if (Geometry.AdjacentNodeId[NodeC * 13 + i] == -1)//if node is supported
                {
                    // A supported node gets a single entry in each of its rows.
                    spVoxelLength[i] = 1;
                }
                else
                {
                    // Otherwise the count is the number of slots holding an id rather than -1, so
                    // it reaches 27 only when all 27 slots are filled.
                    for (int n = 0; n < 27; n++)//loop over all 26 + self neighbours
                    {
                        int col = NodeC * n + i;
                        if (Geometry.AdjacentNodeId[col] != -1)//if node is not supported
                        {
                            spVoxelLength[i]++;
                        }
                    }
                }
            });
            // This is a sequential prefix sum: each node contributes three consecutive rows, one
            // per degree of freedom.
            for (int i = 0; i < spVoxelLength.Length; i++)
            {
                for (int j = 1; j < 4; j++)
                {
                    int index = 3 * i + j;
                    if (spVoxelLength[i] == 1)//if node is supported
                    {
                        spRowLength[index] = spRowLength[index - 1] + spVoxelLength[i];
                    }
                    else
                    {
                        // Each row of an unsupported node spans three degrees of freedom per
                        // counted neighbour. With 8 counted slots, each of its 3 rows adds 24, so
                        // the node adds 72 entries, while a supported node adds only 3.
                        spRowLength[index] = spRowLength[index - 1] + 3 * spVoxelLength[i];//number of nonzero values for previous row
                    }
                }
            }
            return spRowLength;
        }
    }
}
