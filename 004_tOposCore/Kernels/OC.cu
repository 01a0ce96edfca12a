// Optimality criteria update (CoreGPU.OptimalityCriteriaUpdate, FixedDensityUpdate): one thread per element.
// Computes the candidate densities of OptimusCPU.OC.Update for one bisection value lmid:
// density * (sqrt(-sensitivity / elemVolume / lmid))^q, clamped to density +- move, at most 1, at least minDens.

__device__ float ocDensity(float sensitivity, float density, float minDens, float move, float lmid, float elemVolume, float q)
{
    float deltaSens = fmaxf(-1.0f * sensitivity, 0.0f);
    return fmaxf(minDens, fmaxf(density - move, fminf(1.0f, fminf(density + move, density * powf(sqrtf(deltaSens / elemVolume / lmid), q)))));
}

// The plain update, with q = 1.
extern "C" __global__ void OC(const float* sensitivity, const float* density, float* newDens, float minDens, float move, float lmid, float elemVolume, int E)
{
    int ele = blockIdx.x * blockDim.x + threadIdx.x;
    if (ele >= E) return;
    newDens[ele] = ocDensity(sensitivity[ele], density[ele], minDens, move, lmid, elemVolume, 1.0f);
}

// The update with the gray-scale exponent q.
extern "C" __global__ void OCwithGrayScaleFitler(const float* sensitivity, const float* density, float* newDens, float minDens, float move, float lmid, float elemVolume, float q, int E)
{
    int ele = blockIdx.x * blockDim.x + threadIdx.x;
    if (ele >= E) return;
    newDens[ele] = ocDensity(sensitivity[ele], density[ele], minDens, move, lmid, elemVolume, q);
}

// Writes the fixed densities back at their element ids (BoundaryProperties.FixedDensityUpdate).
extern "C" __global__ void FixedDensities(float* density, const float* fixedDens, const int* fixedId, int count)
{
    int i = blockIdx.x * blockDim.x + threadIdx.x;
    if (i >= count) return;
    density[fixedId[i]] = fixedDens[i];
}
