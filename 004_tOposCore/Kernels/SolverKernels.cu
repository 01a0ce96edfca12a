// Solver kernels of CoreGPU (SmvMatrixFreev2, CsrAssemblerV2, CsrUpdaterV2): one thread per node.
// They compute what CoreCPU.Sparse.DmvMatrixFree, DcsrAssembler and DcsrUpdater compute, in single precision.
// adjNode holds 27 slots per node and adjElem 8, both slot-major (slot s of node i at s * N + i); -1 means none.
// A node whose own slot 13 is -1 is supported and gets an identity row.

// 64 blocks of 3x3 of the unit element stiffness (Hex.KeReSingle), set by CoreGPU.InitalizeSolverKernels.
__constant__ float Ke[576];
// Constants.Ind: the Ke blocks of neighbour slot n are Ind[n] .. Ind[n + 1] - 1.
__constant__ int Ind[28] = { 0, 1, 3, 4, 6, 10, 12, 13, 15, 16, 18, 22, 24, 28, 36, 40, 42, 46, 48, 49, 51, 52, 54, 58, 60, 61, 63, 64 };
// Constants.EleNodePtr: the adjacent element slot that contributes Ke block p.
__constant__ int EleNodePtr[64] = { 0, 0,1,1, 0,2,0,1, 2,3,1,3, 2,2,3,3, 0,4,0,1, 4,5,1,5, 0,2,4,6, 0,1,2,3, 4,5,6,7, 1,3,5,7, 2,6,2,3, 6,7,3,7, 4,4,5,5, 4,6,4,5, 6,7,5,7, 6,6,7,7 };

// SIMP modulus: Emin + rho^p * (E0 - Emin).
__device__ float simp(float density, float p, float E0, float Emin)
{
    return Emin + powf(density, p) * (E0 - Emin);
}

// The SIMP modulus of each of the node's 8 adjacent elements, -1 where there is none.
__device__ void adjacentModuli(const int* adjElem, const float* physDens, int node, int N, float p, float E0, float Emin, float* moduli)
{
    for (int e = 0; e < 8; e++)
    {
        int ele = adjElem[e * N + node];
        moduli[e] = ele != -1 ? simp(physDens[ele], p, E0, Emin) : -1.0f;
    }
}

// The 3x3 block of row node coupling it to neighbour slot n.
__device__ void block(int n, const float* moduli, float* k)
{
    for (int d = 0; d < 9; d++) k[d] = 0.0f;
    for (int ptr = Ind[n]; ptr < Ind[n + 1]; ptr++)
    {
        float m = moduli[EleNodePtr[ptr]];
        if (m != -1.0f)
            for (int d = 0; d < 9; d++) k[d] += Ke[ptr * 9 + d] * m;
    }
}

// Matrix-free product y = K(physDens) x.
extern "C" __global__ void MVPv2(const int* adjNode, const int* adjElem, const float* physDens, float* y, const float* x, int N, float p, float E0, float Emin)
{
    int node = blockIdx.x * blockDim.x + threadIdx.x;
    if (node >= N) return;
    int pos = 3 * node;

    if (adjNode[13 * N + node] == -1)
    {
        for (int i = 0; i < 3; i++) y[pos + i] = x[pos + i];
        return;
    }

    float moduli[8], k[9], sum[3] = { 0.0f, 0.0f, 0.0f };
    adjacentModuli(adjElem, physDens, node, N, p, E0, Emin, moduli);
    for (int n = 0; n < 27; n++)
    {
        int inner = adjNode[n * N + node];
        if (inner == -1) continue;
        block(n, moduli, k);
        for (int d1 = 0; d1 < 3; d1++)
            for (int d2 = 0; d2 < 3; d2++)
                sum[d1] += k[3 * d1 + d2] * x[3 * inner + d2];
    }
    for (int i = 0; i < 3; i++) y[pos + i] = sum[i];
}

// Writes the node's three CSR rows; col may be null when only the values are refreshed.
__device__ void fillRows(float* val, const int* rowPtr, int* col, const int* adjNode, const int* adjElem, const float* physDens, int node, int N, float p, float E0, float Emin)
{
    int acc[3];
    for (int i = 0; i < 3; i++) acc[i] = rowPtr[3 * node + i];

    if (adjNode[13 * N + node] == -1)
    {
        // Reaction of a supported node: the values stay as assembled when only refreshing.
        if (col != 0)
            for (int i = 0; i < 3; i++) { val[acc[i]] = 1.0f; col[acc[i]] = 3 * node + i; }
        return;
    }

    float moduli[8], k[9];
    adjacentModuli(adjElem, physDens, node, N, p, E0, Emin, moduli);
    for (int n = 0; n < 27; n++)
    {
        int inner = adjNode[n * N + node];
        if (inner == -1) continue;
        block(n, moduli, k);
        for (int d1 = 0; d1 < 3; d1++)
            for (int d2 = 0; d2 < 3; d2++)
            {
                val[acc[d1]] = k[3 * d1 + d2];
                if (col != 0) col[acc[d1]] = 3 * inner + d2;
                acc[d1]++;
            }
    }
}

// CSR assembly of the global stiffness matrix into the pattern of NodesData.SparsePattern.
extern "C" __global__ void AssemblerV2(float* val, const int* rowPtr, int* colInd, const int* adjNode, const int* adjElem, const float* physDens, int N, float p, float E0, float Emin)
{
    int node = blockIdx.x * blockDim.x + threadIdx.x;
    if (node >= N) return;
    fillRows(val, rowPtr, colInd, adjNode, adjElem, physDens, node, N, p, E0, Emin);
}

// Refreshes the values of an assembled matrix for new densities, keeping its pattern.
extern "C" __global__ void UpdaterV2(float* val, const int* rowPtr, const int* adjNode, const int* adjElem, const float* physDens, int N, float p, float E0, float Emin)
{
    int node = blockIdx.x * blockDim.x + threadIdx.x;
    if (node >= N) return;
    fillRows(val, rowPtr, 0, adjNode, adjElem, physDens, node, N, p, E0, Emin);
}
