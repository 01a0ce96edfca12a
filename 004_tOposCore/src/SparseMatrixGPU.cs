using ManagedCuda.CudaBlas;
using ManagedCuda.CudaSparse;
using ManagedCuda.BasicTypes;
using ManagedCuda;
using System.Management;
using System.Linq;

namespace tOposCore
{
    /// <summary>
    /// Device-side CSR matrix with the same layout as SparseMatrix. The CudaDeviceVariable fields
    /// own device memory, which is released only through Dispose.
    /// </summary>
    public class SparseMatrixGPU<T> where T : struct
    {
        /// <summary>
        /// Values of nonzero elements.
        /// </summary>
        public CudaDeviceVariable<T> Val;
        /// <summary>
        /// Coloumn indexes of corresponding Val array.
        /// </summary>
        public CudaDeviceVariable<int> ColInd;
        /// <summary>
        /// Start of every row in ValArray
        /// </summary>
        public CudaDeviceVariable<int> RowPtr;
        /// <summary>
        /// Number of nonzero values
        /// </summary>
        public int NNZ;

        bool disposed = false;
        public bool IsDisposed { get { return disposed; } }

        /// <summary>
        /// Create SparseMatrixGPU from existing CudaDeviceVariable representation in CSR format.
        /// </summary>
        public SparseMatrixGPU(CudaDeviceVariable<T> val, CudaDeviceVariable<int> col, CudaDeviceVariable<int> row)
        {
            this.Val = val;
            this.ColInd = col;
            this.RowPtr = row;
            this.NNZ = (int)val.Size;
            disposed = false;
        }

        /// <summary>
        /// Create SparseMatrixGPU from existing Ref representation in CSR format.
        /// </summary>
        public SparseMatrixGPU(T[] val, int[] col, int[] row)
        {
            // Host arrays are assigned to device fields, so each assignment goes through a
            // conversion to CudaDeviceVariable.
            this.Val = val;
            this.ColInd = col;
            this.RowPtr = row;
            this.NNZ = val.Length;
            disposed = false;
        }

        /// <summary>
        /// Create empty SparseMatrixGPU with space for fill.
        /// </summary>
        /// <param name="nnz">Number of Non zero elements</param>
        /// <param name="size">Square matrix size</param>
        public SparseMatrixGPU(int nnz, int size)
        {
            this.NNZ = nnz;
            this.Val = new CudaDeviceVariable<T>(new SizeT(NNZ));
            this.ColInd = new CudaDeviceVariable<int>(new SizeT(NNZ));
            this.RowPtr = new CudaDeviceVariable<int>(new SizeT(size + 1));
            disposed = false;
        }

        /// <summary>
        /// Create empty SparseMatrixGPU with space for fill.
        /// </summary>
        /// <param name="rowPtr">Known RowPtr e.g. from FEM Model</param>
        public SparseMatrixGPU(int[] rowPtr)
        {
            this.RowPtr = rowPtr;
            // The nonzero count is read from the host row pointer before it is copied, so the
            // device arrays can be sized without a read back from the device.
            this.NNZ = rowPtr[rowPtr.Length - 1];
            this.Val = new CudaDeviceVariable<T>(new SizeT(NNZ));
            this.ColInd = new CudaDeviceVariable<int>(new SizeT(NNZ));
            disposed = false;
        }

        /// <summary>
        /// Create SparseMatrixGPU from existing HostPointer representation in CSR format.
        /// </summary>
        public SparseMatrixGPU(SparseMatrix<T> A)
        {
            this.RowPtr = A.RowPtr;
            this.NNZ = A.NNZ;
            this.Val = A.Val;
            this.ColInd = A.ColInd;
            disposed = false;
        }


        /// <summary>
        /// Replaces all three device arrays from the host matrix. The previous device buffers are
        /// disposed first.
        /// </summary>
        public void UpdateData(SparseMatrix<T> A)
        {
            this.Dispose();
            this.RowPtr = A.RowPtr;
            this.NNZ = A.NNZ;
            this.Val = A.Val;
            this.ColInd = A.ColInd;
            disposed = false;
        }

        public uint GetDeviceMemory()
        {
            if (Val != null)
            {
                // Only Val is checked for null, so ColInd and RowPtr are taken to be allocated
                // whenever Val is.
                return (uint)(Val.SizeInBytes + ColInd.SizeInBytes + RowPtr.SizeInBytes);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Frees all three buffers without checking disposed, so a second call disposes them again.
        /// </summary>
        public void Dispose()
        {
            Val.Dispose();
            ColInd.Dispose();
            RowPtr.Dispose();
            disposed = true;
        }
    }
}
