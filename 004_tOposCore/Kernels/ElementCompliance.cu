// Element compliance and sensitivity (CoreGPU.Compliance): one thread per element.
// Computes what CoreCPU.Compliance(ModelGPU) computes. Emin is given in double, as Material.Emin is,
// and the SIMP modulus and its derivative are formed in double as on the CPU.

// Unit element stiffness, 24x24 row-major (Hex.KeSingle), set by CoreGPU.InitalizeSolverKernels.
__constant__ float Ke[576];

// nodeIdPerElem holds the 8 corner nodes slot-major (slot s of element e at s * E + e); deflection 3 per node.
extern "C" __global__ void ElementCompliance(float* compliance, float* sensitivity, const float* deflection, const float* physDens, const int* nodeIdPerElem, int E, float p, double Emin, float Young)
{
    int ele = blockIdx.x * blockDim.x + threadIdx.x;
    if (ele >= E) return;

    float u[24];
    for (int node = 0; node < 8; node++)
    {
        int nodeId = nodeIdPerElem[node * E + ele];
        for (int d = 0; d < 3; d++) u[3 * node + d] = deflection[3 * nodeId + d];
    }

    // u^T Ke u
    float c = 0.0f;
    for (int i = 0; i < 24; i++)
    {
        float k = 0.0f;
        for (int j = 0; j < 24; j++) k += Ke[24 * i + j] * u[j];
        c += u[i] * k;
    }

    double density = physDens[ele];
    float kee = (float)(Emin + pow(density, (double)p) * (Young - Emin));
    // First order derivative of kee with respect to the density.
    float dKee = (float)(p * pow(density, (double)p - 1) * (Young - Emin));

    compliance[ele] = kee * c;
    sensitivity[ele] = -1.0f * dKee * c;
}
