// Density and sensitivity filters (CoreGPU.Filter): one thread per element, over the CSR neighbourhood
// H (Grid.RelationMatrix: Val holds the centre distances). They compute what CoreCPU.Filter's linear,
// gaussian, weightedLinear and weightedGaussian compute; rmin is the radius, or the variance for Gaussian.

__device__ float linearWeight(float distance, float rmin) { return rmin - fabsf(distance); }

__device__ float gaussianWeight(float distance, float variance)
{
    float r = fabsf(distance) / variance;
    return expf(-0.5f * r * r);
}

// target_i = sum w_ij base_j / sum w_ij; with additional, base_j is weighted by additional_j and the
// result divided by max(0.001, additional_i).
__device__ void filterRow(float* target, const float* base, const float* additional, float rmin, const float* val, const int* colInd, const int* rowPtr, int i, bool gaussian)
{
    float valSum = 0.0f, radSum = 0.0f;
    for (int p = rowPtr[i]; p < rowPtr[i + 1]; p++)
    {
        float w = gaussian ? gaussianWeight(val[p], rmin) : linearWeight(val[p], rmin);
        int j = colInd[p];
        valSum += additional != 0 ? w * base[j] * additional[j] : w * base[j];
        radSum += w;
    }
    target[i] = additional != 0 ? valSum / (fmaxf(0.001f, additional[i]) * radSum) : valSum / radSum;
}

extern "C" __global__ void LinearFilter(float* target, const float* base, float rmin, const float* val, const int* colInd, const int* rowPtr, int E)
{
    int i = blockIdx.x * blockDim.x + threadIdx.x;
    if (i < E) filterRow(target, base, 0, rmin, val, colInd, rowPtr, i, false);
}

extern "C" __global__ void GaussianFilter(float* target, const float* base, float variance, const float* val, const int* colInd, const int* rowPtr, int E)
{
    int i = blockIdx.x * blockDim.x + threadIdx.x;
    if (i < E) filterRow(target, base, 0, variance, val, colInd, rowPtr, i, true);
}

extern "C" __global__ void WeightedLinearFilter(float* target, const float* base, const float* additional, float rmin, const float* val, const int* colInd, const int* rowPtr, int E)
{
    int i = blockIdx.x * blockDim.x + threadIdx.x;
    if (i < E) filterRow(target, base, additional, rmin, val, colInd, rowPtr, i, false);
}

extern "C" __global__ void WeightedGaussianFilter(float* target, const float* base, const float* additional, float variance, const float* val, const int* colInd, const int* rowPtr, int E)
{
    int i = blockIdx.x * blockDim.x + threadIdx.x;
    if (i < E) filterRow(target, base, additional, variance, val, colInd, rowPtr, i, true);
}

// Heaviside projection with sharpness beta: Up pushes densities towards 1, Down towards 0.
// The Up step may run in place (physDens and density the same buffer).
extern "C" __global__ void HeavisideUpStep(float* physDens, const float* density, float beta, int E)
{
    int i = blockIdx.x * blockDim.x + threadIdx.x;
    if (i >= E) return;
    float rho = density[i];
    physDens[i] = 1.0f - expf(-beta * rho) + rho * expf(-beta);
}

extern "C" __global__ void HeavisideDownStep(float* physDens, const float* density, float beta, int E)
{
    int i = blockIdx.x * blockDim.x + threadIdx.x;
    if (i >= E) return;
    float rho = density[i];
    physDens[i] = expf(-beta * (1.0f - rho)) - (1.0f - rho) * expf(-beta);
}
