/*
 * Stores a fixed density of type T for each fixed-boundary voxel that the base class found. The
 * values come either from a density pattern with one value per mesh or from a current density
 * array. They can also be copied to the GPU together with the voxel ids. FixedDensitySetup needs
 * FixedId and FixedIdPtr to be computed first, and FixedDensityUpdate then writes the stored
 * values back over a density array.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using ManagedCuda;

namespace tOposCore.Model.Parameters
{
    public class BoundaryProperties<T> : BoundaryPropertiesBase where T : struct
    {
        private List<T> densityPattern;
        public CudaDeviceVariable<T> d_FixedDensities { get; set; }
        public T[] FixedDensities;

        /// <summary>
        /// With an empty pattern, FixedDensitySetup takes its values from the density array it is
        /// given instead.
        /// </summary>
        public BoundaryProperties(BoundaryPropertiesBase baseData) : base(baseData)
        {
            densityPattern = new List<T>();
        }

        public BoundaryProperties(List<T> densPattern, BoundaryPropertiesBase baseData) : base(baseData)
        {
            densityPattern = densPattern;
        }

        /// <summary>
        /// Overwrites each fixed voxel's entry in place and returns the same array; before setup,
        /// FixedDensities is null and the array comes back unchanged.
        /// </summary>
        public T[] FixedDensityUpdate(T[] denstity)
        {
            if (FixedDensities != null)
            {
                Parallel.For(0, FixedId.Length, i =>
                {
                    denstity[FixedId[i]] = FixedDensities[i];
                });
            }

            return denstity;
        }

        public void FixedDensitySetup(T[] denstity, bool copyToGPU)
        {
            FixedDensities = new T[FixedId.Length];

            if (densityPattern.Count > 0)
            {
                for (int meshId = 0; meshId < densityPattern.Count; meshId++)
                {
                    // Mesh meshId fills slots FixedIdPtr[meshId] up to FixedIdPtr[meshId+1]. For
                    // example, pointers 0,3,3,7 give slots 0–2 the value pattern[0], give mesh 1
                    // no slots, and give slots 3–6 the value pattern[2].
                    Parallel.For(FixedIdPtr[meshId], FixedIdPtr[meshId + 1], voxelId =>
                    {
                        FixedDensities[voxelId] = densityPattern[meshId];
                    });
                }
            }
            else
            {
                for (int i = 0; i < FixedId.Length; i++)
                {
                    FixedDensities[i] = denstity[FixedId[i]];
                }
            }

            if (copyToGPU)
            {
                // Frees the earlier device buffers before new ones are allocated, so repeating the
                // setup does not keep two copies.
                if (d_FixedDensities != null && d_FixedId != null)
                {
                    Dispose();
                }

                d_FixedDensities = new CudaDeviceVariable<T>(FixedDensities.Length);
                d_FixedDensities.CopyToDevice(FixedDensities);

                d_FixedId = new CudaDeviceVariable<int>(FixedId.Length);
                d_FixedId.CopyToDevice(FixedId);
            }
        }

        public void Dispose()
        {
            if (d_FixedDensities != null)
            {
                d_FixedDensities.Dispose();
            }
            if (d_FixedId != null)
            {
                d_FixedId.Dispose();
            }
        }
    }
}
