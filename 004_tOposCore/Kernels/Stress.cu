// Stress post-processing (CoreGPU.VectorsAtAllElementCenter, PrincipalStress, AvarageVectorsAtNodes).
// Strain from the deflections and the derivatives of the element shape functions in the element's local
// (-1, 1) coordinates, as Hex.DerivedShapeFunction gives them; stress = D strain. Six components per element
// or node, in the order xx, yy, zz, xy, yz, zx (shear strains as engineering strains).
// nodeIdPerElem holds the 8 corner nodes slot-major (slot s of element e at s * E + e); deflection 3 per node.

// Material.ConstitutiveMatrixElementsSingle: c00, c01, c33 of the isotropic 6x6 matrix.
__constant__ float constitutivMatrix[3];
// Hex.DerivedShapeFunction.Local(false): derivative along axis a of shape function i at corner j at 24 j + 3 i + a.
__constant__ float perNodedSf[192];

// stress[0..5] of an element from its corner deflections u (3 per corner) and the derivatives dN (3 per corner).
__device__ void stressOf(const float* dN, const float* u, float* stress)
{
    float e[6] = { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f };
    for (int i = 0; i < 8; i++)
    {
        float dx = dN[3 * i], dy = dN[3 * i + 1], dz = dN[3 * i + 2];
        float ux = u[3 * i], uy = u[3 * i + 1], uz = u[3 * i + 2];
        e[0] += dx * ux;
        e[1] += dy * uy;
        e[2] += dz * uz;
        e[3] += dy * ux + dx * uy;
        e[4] += dz * uy + dy * uz;
        e[5] += dx * uz + dz * ux;
    }
    float c00 = constitutivMatrix[0], c01 = constitutivMatrix[1], c33 = constitutivMatrix[2];
    stress[0] = c00 * e[0] + c01 * (e[1] + e[2]);
    stress[1] = c00 * e[1] + c01 * (e[0] + e[2]);
    stress[2] = c00 * e[2] + c01 * (e[0] + e[1]);
    stress[3] = c33 * e[3];
    stress[4] = c33 * e[4];
    stress[5] = c33 * e[5];
}

__device__ void elementDeflection(const float* deflection, const int* nodeIdPerElem, int ele, int E, float* u)
{
    for (int node = 0; node < 8; node++)
    {
        int nodeId = nodeIdPerElem[node * E + ele];
        for (int d = 0; d < 3; d++) u[3 * node + d] = deflection[3 * nodeId + d];
    }
}

// Stress at the element centres, where each derivative is 0.125 times the corner's sign on that axis, scaled by
// the element's density (the share of material that carries it).
extern "C" __global__ void StressAtElementCenters(float* stress, const float* deflection, const int* nodeIdPerElem, const float* density, int E)
{
    int ele = blockIdx.x * blockDim.x + threadIdx.x;
    if (ele >= E) return;

    float u[24], dN[24];
    elementDeflection(deflection, nodeIdPerElem, ele, E, u);
    for (int i = 0; i < 8; i++)
    {
        dN[3 * i] = (i & 1) ? 0.125f : -0.125f;
        dN[3 * i + 1] = (i & 2) ? 0.125f : -0.125f;
        dN[3 * i + 2] = (i & 4) ? 0.125f : -0.125f;
    }
    stressOf(dN, u, stress + 6 * ele);
    for (int k = 0; k < 6; k++) stress[6 * ele + k] *= density[ele];
}

// Stress at the nodes: the mean over the node's adjacent elements of each element's stress at that corner.
// adjElem holds 8 slots per node, slot-major; the element in slot s has the node as its corner 7 - s.
extern "C" __global__ void StressAtNodes(float* stress, const float* deflection, const int* nodeIdPerElem, const int* adjElem, int N, int E)
{
    int node = blockIdx.x * blockDim.x + threadIdx.x;
    if (node >= N) return;

    float sum[6] = { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f }, u[24], s[6];
    int count = 0;
    for (int slot = 0; slot < 8; slot++)
    {
        int ele = adjElem[slot * N + node];
        if (ele == -1) continue;
        elementDeflection(deflection, nodeIdPerElem, ele, E, u);
        stressOf(perNodedSf + 24 * (7 - slot), u, s);
        for (int k = 0; k < 6; k++) sum[k] += s[k];
        count++;
    }
    for (int k = 0; k < 6; k++) stress[6 * node + k] = count > 0 ? sum[k] / count : 0.0f;
}

// Principal stresses: eigenvalues (3 per element, largest first) and eigenvectors (9 per element, vector k
// at 9 e + k, 9 e + 3 + k, 9 e + 6 + k) of each element's stress tensor, by Jacobi rotations.
extern "C" __global__ void eigenVectorEngine(const float* stress, float* eigVec, float* eigVal, int E)
{
    int ele = blockIdx.x * blockDim.x + threadIdx.x;
    if (ele >= E) return;

    const float* s = stress + 6 * ele;
    float a[3][3] = { { s[0], s[3], s[5] }, { s[3], s[1], s[4] }, { s[5], s[4], s[2] } };
    float v[3][3] = { { 1.0f, 0.0f, 0.0f }, { 0.0f, 1.0f, 0.0f }, { 0.0f, 0.0f, 1.0f } };

    for (int sweep = 0; sweep < 50; sweep++)
    {
        float off = a[0][1] * a[0][1] + a[0][2] * a[0][2] + a[1][2] * a[1][2];
        float diag = a[0][0] * a[0][0] + a[1][1] * a[1][1] + a[2][2] * a[2][2];
        if (off <= 1e-14f * diag || off == 0.0f) break;
        for (int p = 0; p < 2; p++)
            for (int q = p + 1; q < 3; q++)
            {
                if (a[p][q] == 0.0f) continue;
                // Rotation in the plane (p, q) that zeroes a[p][q].
                float theta = (a[q][q] - a[p][p]) / (2.0f * a[p][q]);
                float t = (theta >= 0.0f ? 1.0f : -1.0f) / (fabsf(theta) + sqrtf(theta * theta + 1.0f));
                float c = 1.0f / sqrtf(t * t + 1.0f), sn = t * c;
                for (int k = 0; k < 3; k++)
                {
                    float akp = a[k][p], akq = a[k][q];
                    a[k][p] = c * akp - sn * akq; a[k][q] = sn * akp + c * akq;
                }
                for (int k = 0; k < 3; k++)
                {
                    float apk = a[p][k], aqk = a[q][k];
                    a[p][k] = c * apk - sn * aqk; a[q][k] = sn * apk + c * aqk;
                }
                for (int k = 0; k < 3; k++)
                {
                    float vkp = v[k][p], vkq = v[k][q];
                    v[k][p] = c * vkp - sn * vkq; v[k][q] = sn * vkp + c * vkq;
                }
            }
    }

    int order[3] = { 0, 1, 2 };
    for (int i = 0; i < 2; i++)
        for (int j = i + 1; j < 3; j++)
            if (a[order[j]][order[j]] > a[order[i]][order[i]]) { int o = order[i]; order[i] = order[j]; order[j] = o; }

    for (int k = 0; k < 3; k++)
    {
        eigVal[3 * ele + k] = a[order[k]][order[k]];
        for (int comp = 0; comp < 3; comp++) eigVec[9 * ele + 3 * comp + k] = v[comp][order[k]];
    }
}
