/*
 * Adds a device deflection buffer, sized to Dofs and zeroed at construction, to the node host
 * arrays. Dispose releases that buffer together with the geometry's device node and element
 * adjacency tables, skipping any of them that are null.
 */
using tOposCore.Model.VoxelGrid;
using ManagedCuda;

namespace tOposCore.Model.Data
{
    public class NodesDataGPU<T> : NodesData<T> where T : struct
    {
        public CudaDeviceVariable<T> d_Deflection { get; set; }

        public NodesDataGPU(ModelGrid baseGrid) : base(baseGrid)
        {
            d_Deflection = new CudaDeviceVariable<T>(Dofs);
            d_Deflection.Memset(0);
        }
        public void Dispose()
        {
            if (Geometry.d_AdjacentElementId != null)
            {
                Geometry.d_AdjacentElementId.Dispose();
            }
            if (Geometry.d_AdjacentNodeId != null)
            {
                Geometry.d_AdjacentNodeId.Dispose();
            }
            if (d_Deflection != null)
            {
                d_Deflection.Dispose();
            }
        }
    }
}
