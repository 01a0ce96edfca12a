/*
 * Extends the element host arrays with device buffers for density, physical density, compliance
 * and sensitivity, each allocated at Count entries in the constructor. The constructor also
 * assigns the geometry's node-per-element table to its device counterpart, and Dispose releases
 * that table along with the four buffers. Every new-density call updates the host arrays first and
 * then pushes them to the device. The device physical density is filled from the device density,
 * not from the host.
 */
using tOposCore.Model.Parameters;
using tOposCore.Model.VoxelGrid;
using ManagedCuda;


namespace tOposCore.Model.Data
{
    public class ElementsDataGPU<T> : ElementsData<T> where T : struct
    {
        public CudaDeviceVariable<T> d_Density { get; set; }
        public CudaDeviceVariable<T> d_PhysicalDensity { get; set; }
        public CudaDeviceVariable<T> d_Compliance { get; set; }
        public CudaDeviceVariable<T> d_Sensitivity { get; set; }

        public ElementsDataGPU(ModelGrid baseGrid, BoundaryProperties<T> properties) : base(baseGrid, properties)
        {
            d_Density = new CudaDeviceVariable<T>(Count);
            d_PhysicalDensity = new CudaDeviceVariable<T>(Count);
            d_Compliance = new CudaDeviceVariable<T>(Count);
            d_Sensitivity = new CudaDeviceVariable<T>(Count);
            Geometry.d_NodeIdPerElement = Geometry.NodeIdPerElement;
        }
        public void Dispose()
        {
            if (Geometry.d_NodeIdPerElement != null)
            {
                Geometry.d_NodeIdPerElement.Dispose();
            }
            if (d_Density != null)
            {
                d_Density.Dispose();
            }
            if (d_PhysicalDensity != null)
            {
                d_PhysicalDensity.Dispose();
            }
            if (d_Sensitivity != null)
            {
                d_Sensitivity.Dispose();
            }
            if (d_Compliance != null)
            {
                d_Compliance.Dispose();
            }
        }
        public override void ApplyNewDensities(T[] newDensities)
        {
            base.ApplyNewDensities(newDensities);
            // Passing true keeps the device physical density equal to the density just written.
            CopyDensityToGpu(true);
        }
        public override void ApplyNewDensities(T newDensities)
        {
            base.ApplyNewDensities(newDensities);
            CopyDensityToGpu(true);
        }
        public void CopyDensityToGpu(bool copyPhysical)
        {
            // A null buffer is allocated again at Count entries before the copy.
            if (d_Density == null)
            {
                d_Density = new CudaDeviceVariable<T>(Count);
            }
            d_Density.CopyToDevice(Density);
            if (copyPhysical)
            {
                if (d_PhysicalDensity == null)
                {
                    d_PhysicalDensity = new CudaDeviceVariable<T>(Count);
                }
                // This is a device-to-device copy from d_Density, so d_PhysicalDensity ends up
                // matching the host Density array, not the host PhysicalDensity array.
                d_PhysicalDensity.CopyToDevice(d_Density);
            }
        }
    }
}
