/*
 * Collects fixed and void boundary meshes, with one density for each fixed mesh, and maps the
 * fixed meshes onto an element grid. ComputeFixedId scans each fixed mesh's grid box and keeps the
 * active voxels whose location lies inside that mesh. The local ids of these voxels go into
 * FixedId, grouped by mesh, and FixedIdPtr gives the start and end offset of each mesh's group.
 * The generic BoundaryProperties subclass reads these arrays to build fixed densities and their
 * GPU copies.
 */
using ManagedCuda;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using tOposCore.Model.VoxelGrid;

namespace tOposCore.Model.Parameters
{
    public class BoundaryPropertiesBase
    {
        public int[] FixedId { get; set; }
        public int[] FixedIdPtr { get; set; }
        /// <summary>
        /// Device copy of FixedId; the subclass allocates and frees it.
        /// </summary>
        public CudaDeviceVariable<int> d_FixedId { get; set; }
        private List<Mesh> voidMesh;
        private List<Mesh> fixedMesh;
        /// <summary>
        /// Parallel to fixedMesh, so entry i is the density for fixed mesh i.
        /// </summary>
        private List<double> densityPattern;
        public int FixedMeshCount => fixedMesh.Count;
        public int VoidMeshCount => voidMesh.Count;
        public bool IsFixed
        {
            get
            {
                if (FixedMeshCount > 0)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// True only when FixedId holds at least one voxel; a computed but empty result counts as
        /// not ready.
        /// </summary>
        public bool IsFixedReady
        {
            get
            {
                if (FixedId != null)
                {
                    if (FixedId.Length != 0)
                    {
                        return true;
                    }

                    return false;
                }

                return false;
            }
        }
        public bool IsVoid
        {
            get
            {
                if (VoidMeshCount > 0)
                {
                    return true;
                }

                return false;
            }
        }
        public List<Mesh> VoidMesh => voidMesh;
        public List<Mesh> FixedMesh => fixedMesh;
        public List<double> Densities => densityPattern;
        /// <summary>
        /// Builds a new list on every access, so changes to it do not reach densityPattern.
        /// </summary>
        public List<float> DensitiesAsFloat => densityPattern.Select(x => (float)x).ToList();

        public BoundaryPropertiesBase()
        {
            voidMesh = new List<Mesh>();
            fixedMesh = new List<Mesh>();
            densityPattern = new List<double>();
        }

        public BoundaryPropertiesBase(List<double> densPattern, List<Mesh> fixMeshes, List<Mesh> voidMeshes)
        {
            voidMesh = voidMeshes;
            fixedMesh = fixMeshes;
            densityPattern = densPattern;
        }

        /// <summary>
        /// Shares the three lists instead of copying them, so meshes added through either object
        /// show up in both.
        /// </summary>
        protected BoundaryPropertiesBase(BoundaryPropertiesBase basicData)
        {
            voidMesh = basicData.voidMesh;
            fixedMesh = basicData.fixedMesh;
            densityPattern = basicData.densityPattern;
        }

        /// <summary>
        /// Does nothing when there are no fixed meshes, which leaves FixedId and FixedIdPtr as they
        /// were.
        /// </summary>
        public void ComputeFixedId(ElementsGrid eleGrid)
        {
            if (IsFixed)
            {
                computeFixedId(eleGrid);
            }
        }

        private void computeFixedId(ElementsGrid eleGrid)
        {
            List<int[]> fixedIds = new List<int[]>(FixedMesh.Count);
            // Has one more entry than there are meshes, so mesh m owns FixedId[FixedIdPtr[m]] up
            // to, but not including, FixedIdPtr[m+1].
            FixedIdPtr = new int[FixedMesh.Count + 1];
            FixedIdPtr[0] = 0;
            for (int meshCount = 0; meshCount < FixedMesh.Count; meshCount++)
            {
                var gBox = eleGrid.GetNewBoundary(FixedMesh[meshCount]);

                // A null box adds nothing to fixedIds but still writes a pointer, so the later
                // pointers stay indexed by mesh number.
                if (gBox != null)
                {
                    // Holds one list per Z layer, indexed from zero by subtracting Min.Z, so each
                    // parallel iteration writes only its own slot and needs no locking.
                    List<int>[] fixedVoxelId = new List<int>[gBox.Resolution.Z];
                    Parallel.For(gBox.Min.Z, gBox.Max.Z + 1, i =>
                    {
                        int temp_id = i - gBox.Min.Z;
                        fixedVoxelId[temp_id] = new List<int>(gBox.LayerSize);
                        for (int j = gBox.Min.Y; j <= gBox.Max.Y; j++)
                        {
                            for (int k = gBox.Min.X; k <= gBox.Max.X; k++)
                            {
                                int id = eleGrid.GetGlobalId(k, j, i);

                                if (eleGrid.IsActive(id))
                                {
                                    // Tests the voxel's global location with zero tolerance and
                                    // non-strict; a voxel inside two fixed meshes is listed in
                                    // both ranges.
                                    if (FixedMesh[meshCount].IsPointInside(eleGrid.GetLocation(id, VoxelId.Global), 0, false))
                                    {
                                        fixedVoxelId[temp_id].Add(eleGrid.GetLocalId(id));
                                    }
                                }
                            }
                        }
                    });

                    // Flattening in layer order keeps this mesh's ids grouped by ascending Z
                    // layer.
                    fixedIds.Add(fixedVoxelId.AsParallel().AsOrdered().SelectMany(x => x).ToArray());

                    // For example, if mesh 0 yields 3 ids and mesh 1 yields 4, the pointers become
                    // 0, 3, 7.
                    FixedIdPtr[(meshCount + 1)] = FixedIdPtr[(meshCount)] + fixedIds[fixedIds.Count - 1].Length;
                }
                else
                {
                    FixedIdPtr[(meshCount + 1)] = FixedIdPtr[(meshCount)];
                }
            }

            // AsOrdered keeps the source order, so the per-mesh ranges stay in pointer order.
            FixedId = fixedIds.AsParallel().AsOrdered().SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Adding the mesh and its density together keeps the two lists paired by index.
        /// </summary>
        public void AddFixedBoundary(Mesh mesh, double density)
        {
            fixedMesh.Add(mesh);
            densityPattern.Add(density);
        }

        /// <summary>
        /// The lists stay paired by index only when both arguments have the same length.
        /// </summary>
        public void AddFixedBoundary(List<Mesh> mesh, List<double> density)
        {
            fixedMesh.AddRange(mesh);
            densityPattern.AddRange(density);
        }

        public void AddVoidBoundary(Mesh mesh)
        {
            voidMesh.Add(mesh);
        }

        public void AddVoidBoundary(List<Mesh> mesh)
        {
            voidMesh.AddRange(mesh);
        }

        public override string ToString()
        {
            return "tOpos Fixed/Void Boundary";
        }
    }
}
