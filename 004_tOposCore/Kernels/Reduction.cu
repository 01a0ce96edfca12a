// Sum reduction (CoreGPU.ReductionGPU), after the CUDA SDK reduction: each thread first adds two entries
// per grid stride, then each block adds its threads' sums in dynamic shared memory (one float per thread)
// and writes one partial sum per block. The host adds the partial sums, as CoreCPU.Reduction adds all.
extern "C" __global__ void Reduce(const float* in, float* partialSums, unsigned int n)
{
    extern __shared__ float sdata[];

    unsigned int tid = threadIdx.x;
    unsigned int i = blockIdx.x * blockDim.x * 2 + tid;
    unsigned int gridSize = blockDim.x * 2 * gridDim.x;

    float sum = 0.0f;
    while (i < n)
    {
        sum += in[i];
        if (i + blockDim.x < n) sum += in[i + blockDim.x];
        i += gridSize;
    }
    sdata[tid] = sum;
    __syncthreads();

    // Halving with the odd entry kept, so any block size works.
    for (unsigned int s = blockDim.x; s > 1; )
    {
        unsigned int half = (s + 1) / 2;
        if (tid < s - half) sdata[tid] += sdata[tid + half];
        __syncthreads();
        s = half;
    }
    if (tid == 0) partialSums[blockIdx.x] = sdata[0];
}
