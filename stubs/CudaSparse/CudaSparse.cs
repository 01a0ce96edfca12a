// Stand-in for ManagedCuda's CUSPARSE wrapper: the context, the matrix descriptor and the single-precision CSR
// matrix-vector product that the plug-ins call, each a thin call into the CUDA 8 cusparse library.
using System;
using System.Runtime.InteropServices;
using ManagedCuda.BasicTypes;

namespace ManagedCuda.CudaSparse
{
    public enum cusparseOperation
    {
        NonTranspose = 0,
        Transpose = 1,
        ConjugateTranspose = 2
    }

    public enum cusparseStatus
    {
        Success = 0,
        NotInitialized = 1,
        AllocFailed = 2,
        InvalidValue = 3,
        ArchMismatch = 4,
        MappingError = 5,
        ExecutionFailed = 6,
        InternalError = 7,
        MatrixTypeNotSupported = 8,
        ZeroPivot = 9
    }

    public class CudaSparseException : Exception
    {
        public CudaSparseException(cusparseStatus status) : base("CUSPARSE error: " + status) { Error = status; }
        public cusparseStatus Error { get; }
    }

    static class CudaSparseNativeMethods
    {
        internal const string CUSPARSE_API_DLL_NAME = "cusparse64_80";

        [DllImport(CUSPARSE_API_DLL_NAME)]
        internal static extern cusparseStatus cusparseCreate(ref IntPtr handle);
        [DllImport(CUSPARSE_API_DLL_NAME)]
        internal static extern cusparseStatus cusparseDestroy(IntPtr handle);
        [DllImport(CUSPARSE_API_DLL_NAME)]
        internal static extern cusparseStatus cusparseCreateMatDescr(ref IntPtr descrA);
        [DllImport(CUSPARSE_API_DLL_NAME)]
        internal static extern cusparseStatus cusparseDestroyMatDescr(IntPtr descrA);
        [DllImport(CUSPARSE_API_DLL_NAME)]
        internal static extern cusparseStatus cusparseScsrmv(IntPtr handle, cusparseOperation transA, int m, int n, int nnz, ref float alpha, IntPtr descrA,
            CUdeviceptr csrValA, CUdeviceptr csrRowPtrA, CUdeviceptr csrColIndA, CUdeviceptr x, ref float beta, CUdeviceptr y);

        internal static void Check(cusparseStatus status)
        {
            if (status != cusparseStatus.Success) throw new CudaSparseException(status);
        }
    }

    /// <summary>A general matrix description (the library's defaults: general, zero-based indices).</summary>
    public class CudaSparseMatrixDescriptor : IDisposable
    {
        internal IntPtr Descriptor;

        public CudaSparseMatrixDescriptor()
        {
            CudaSparseNativeMethods.Check(CudaSparseNativeMethods.cusparseCreateMatDescr(ref Descriptor));
        }

        ~CudaSparseMatrixDescriptor() { Dispose(); }

        public void Dispose()
        {
            if (Descriptor == IntPtr.Zero) return;
            CudaSparseNativeMethods.cusparseDestroyMatDescr(Descriptor);
            Descriptor = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>A CUSPARSE library handle on the current CUDA context.</summary>
    public class CudaSparseContext : IDisposable
    {
        IntPtr handle;

        public CudaSparseContext()
        {
            CudaSparseNativeMethods.Check(CudaSparseNativeMethods.cusparseCreate(ref handle));
        }

        ~CudaSparseContext() { Dispose(); }

        public void Dispose()
        {
            if (handle == IntPtr.Zero) return;
            CudaSparseNativeMethods.cusparseDestroy(handle);
            handle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        /// <summary>y = alpha * op(A) * x + beta * y, with the m by n matrix A in CSR form; its nonzero count is the length of csrValA.</summary>
        public void Csrmv(cusparseOperation transA, int m, int n, float alpha, CudaSparseMatrixDescriptor descrA, CudaDeviceVariable<float> csrValA,
            CudaDeviceVariable<int> csrRowPtrA, CudaDeviceVariable<int> csrColIndA, CudaDeviceVariable<float> x, float beta, CudaDeviceVariable<float> y)
        {
            CudaSparseNativeMethods.Check(CudaSparseNativeMethods.cusparseScsrmv(handle, transA, m, n, (int)csrValA.Size, ref alpha, descrA.Descriptor,
                csrValA.DevicePointer, csrRowPtrA.DevicePointer, csrColIndA.DevicePointer, x.DevicePointer, ref beta, y.DevicePointer));
        }
    }
}
