using System.Linq;
using System.Runtime.InteropServices;
using ManagedCuda;

namespace tOposCore
{
    /// <summary>
    /// Matrix in compressed sparse row form: row i occupies Val and ColInd from RowPtr[i] up to
    /// RowPtr[i+1], so RowPtr holds one more entry than there are rows.
    /// </summary>
    public class SparseMatrix<T> where T : struct
    {
        /// <summary>
        /// Values of nonzero elements.
        /// </summary>
        public T[] Val;
        /// <summary>
        /// Coloumn indexes of corresponding Val array.
        /// </summary>
        public int[] ColInd;
        /// <summary>
        /// Start of every row in Val array.
        /// </summary>
        public int[] RowPtr;
        /// <summary>
        /// Number of nonzero values.
        /// </summary>
        public int NNZ;

        /// <summary>
        /// Create SparseMatrix from existing representation in CSR format.
        /// </summary>
        public SparseMatrix(T[] val, int[] colInd, int[] rowPtr)
        {
            this.Val = val;
            this.ColInd = colInd;
            this.RowPtr = rowPtr;
            this.NNZ = val.Length;
        }

        /// <summary>
        /// Create empty SparseMatrix with desired space for fill.
        /// </summary>
        public SparseMatrix(int nnz, int size)
        {
            this.NNZ = nnz;
            this.Val = new T[NNZ];
            this.ColInd = new int[NNZ];
            this.RowPtr = new int[size+1];
        }

        /// <summary>
        /// Create empty SparseMatrix with desired space for fill.
        /// </summary>
        /// <param name="rowPtr">Known RowPtr e.g. from FEM Model</param>
        public SparseMatrix(int[] rowPtr)
        {
            this.RowPtr = rowPtr;
            // The last entry of a CSR row pointer equals the nonzero count, so Val and ColInd are
            // sized from it.
            this.NNZ = RowPtr[RowPtr.Length - 1];
            this.Val = new T[NNZ];
            this.ColInd = new int[NNZ];
        }

        /// <summary>
        /// Returns required memory in bytes.
        /// </summary>
        public uint GetMemory()
        {
            // Every array is counted at the size of T, so with T = double the int arrays ColInd
            // and RowPtr are counted at 8 bytes each instead of 4. The product is computed in int
            // and can overflow before the cast to uint.
            return (uint)(Marshal.SizeOf(typeof(T)) * (Val.Length + ColInd.Length + RowPtr.Length));
        }
    }
}
