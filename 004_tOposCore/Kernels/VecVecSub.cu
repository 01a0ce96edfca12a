// Element-wise vector operations (CoreGPU.Axsy, Axmy): one thread per entry; n is CUDA's size_t (SizeT).

// y = alpha * x - y
extern "C" __global__ void VecVecSub(float alpha, const float* x, float* y, size_t n)
{
    size_t i = (size_t)blockIdx.x * blockDim.x + threadIdx.x;
    if (i >= n) return;
    y[i] = alpha * x[i] - y[i];
}

// y = alpha * x * y, as CoreCPU.Blas.Sxmy.
extern "C" __global__ void VecVecMult(float alpha, const float* x, float* y, size_t n)
{
    size_t i = (size_t)blockIdx.x * blockDim.x + threadIdx.x;
    if (i >= n) return;
    y[i] = alpha * x[i] * y[i];
}
