using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rhino.Geometry;
using tOposCore.Model.Data;
using tOposCore.Model.Parameters;

namespace tOposCore.Model.VoxelGrid
{
    /// <summary>
    /// Base of the element and node grids. It marks which cells of the extended grid are active
    /// and which form the boundary layer around them (inactive cells touching an active one), and
    /// maps global ids (zero-based over the extended grid, x fastest, then y, then z) to local ids
    /// (0..ActiveCount-1 for active cells, then the boundary cells, both in global order).
    /// </summary>
    public class Grid : GridBoundingBox
    {
        #region atributos
        protected BitArray isActive;
        protected BitArray isBoundary;
        protected int activeCount;
        protected int boundaryCount;
        /// <summary>
        /// Local boundary index of the first boundary cell of each z layer of the extended grid.
        /// </summary>
        protected int[] boundaryPerLayer;

        private int[] localToGlobal;
        private int[] globalToLocal;
        // Element centres sit half a cell from the box minimum, nodes on it.
        private double offset;
        // A subdivided grid keeps the grid it was made from, and every grid the domain its
        // per-mesh element ids belong to.
        private Grid parent;
        private BoundaryDomain domain;
        #endregion

        #region propiedades
        public int ActiveCount
        {
            get { return activeCount; }
        }
        public int BoundaryCount
        {
            get { return boundaryCount; }
        }
        #endregion

        #region constructores
        /// <summary>
        /// Voxelises the domain: a cell is active when its centre is inside one of the domain
        /// meshes and inside none of the void meshes. The cells inside each domain mesh are handed
        /// to the domain, which distributes the densities by them.
        /// </summary>
        public Grid(BoundaryDomain domain, BoundaryPropertiesBase voids, Resolution resolution)
            : base(domain, resolution)
        {
            this.domain = domain;
            offset = HalfSize;
            int meshCount = domain.BoundaryMesh.Count;
            BoundingBox[] domainBox = domain.BoundaryMesh.Select(m => m.GetBoundingBox(false)).ToArray();
            List<Mesh> voidMesh = voids != null ? voids.VoidMesh : new List<Mesh>();
            BoundingBox[] voidBox = voidMesh.Select(m => m.GetBoundingBox(false)).ToArray();

            bool[] active = new bool[TotalCount];
            bool[][] inMesh = new bool[meshCount][];
            for (int m = 0; m < meshCount; m++) inMesh[m] = new bool[TotalCount];

            Parallel.For(Min.Z, Max.Z + 1, z =>
            {
                for (int y = Min.Y; y <= Max.Y; y++)
                {
                    for (int x = Min.X; x <= Max.X; x++)
                    {
                        int id = GetGlobalId(x, y, z);
                        Point3d centre = GetLocation(id, VoxelId.Global);
                        for (int m = 0; m < meshCount; m++)
                        {
                            if (domainBox[m].Contains(centre) && domain.BoundaryMesh[m].IsPointInside(centre, 0, false))
                            {
                                inMesh[m][id] = true;
                                active[id] = true;
                            }
                        }
                        for (int v = 0; v < voidMesh.Count && active[id]; v++)
                        {
                            if (voidBox[v].Contains(centre) && voidMesh[v].IsPointInside(centre, 0, false))
                                active[id] = false;
                        }
                    }
                }
            });

            for (int m = 0; m < meshCount; m++)
            {
                bool[] inside = inMesh[m];
                domain.SetNodeIdForMesh(Enumerable.Range(0, TotalCount).Where(id => inside[id]).ToArray(), m);
            }
            buildIds(active);
        }

        /// <summary>
        /// Subdivision copy: half the cell size, twice the resolution. Which cells are active is
        /// decided by Subdivid, from the densities of the source grid's elements.
        /// </summary>
        public Grid(Grid source)
            : base(source, 2)
        {
            parent = source;
            domain = source.domain;
            offset = HalfSize;
        }

        /// <summary>
        /// Node grid of an element grid: one more node per axis, and a node is active when any of
        /// the eight elements around it is.
        /// </summary>
        public Grid(ElementsGrid elements)
            : base(elements)
        {
            offset = 0;
            bool[] active = new bool[TotalCount];
            Parallel.For(Min.Z, Max.Z + 1, z =>
            {
                for (int y = Min.Y; y <= Max.Y; y++)
                    for (int x = Min.X; x <= Max.X; x++)
                        for (int i = 0; i < 8; i++)
                        {
                            if (elements.IsActive(elements.GetGlobalId(x - (i & 1), y - ((i >> 1) & 1), z - (i >> 2))))
                            {
                                active[GetGlobalId(x, y, z)] = true;
                                break;
                            }
                        }
            });
            buildIds(active);
        }
        #endregion

        #region metodos
        public static int GetElementPlace(int x, int y, int z)
        {
            return x + 2 * y + 4 * z;
        }

        /// <summary>
        /// Place of the element at node - (k, j, i) among the eight elements around the node.
        /// </summary>
        public static int GetElementNegativePlace(int k, int j, int i)
        {
            return (1 - k) + 2 * (1 - j) + 4 * (1 - i);
        }

        public int GetGlobalZeroId(int x, int y, int z)
        {
            return x + y * ExtendedResolution.X + z * LayerSize;
        }

        /// <summary>
        /// Coordinates count from the box minimum, so the padding layer sits at -1 and Max + 1.
        /// </summary>
        public int GetGlobalId(int x, int y, int z)
        {
            return GetGlobalZeroId(x - Min.X + 1, y - Min.Y + 1, z - Min.Z + 1);
        }

        public int GetGlobalId(Vector3i coordinates)
        {
            return GetGlobalId(coordinates.X, coordinates.Y, coordinates.Z);
        }

        public int GetGlobalId(int localId)
        {
            return localToGlobal[localId];
        }

        /// <summary>
        /// Returns -1 for cells that are neither active nor on the boundary.
        /// </summary>
        public int GetLocalId(int globalId)
        {
            return (globalId >= 0 && globalId < TotalCount) ? globalToLocal[globalId] : -1;
        }

        public int GetNeighbourId(int globalId, Vector3i offset)
        {
            return globalId + GetGlobalZeroId(offset.X, offset.Y, offset.Z);
        }

        public bool IsActive(int globalId)
        {
            return globalId >= 0 && globalId < TotalCount && isActive.Get(globalId);
        }

        public bool IsBoundary(int globalId)
        {
            return globalId >= 0 && globalId < TotalCount && isBoundary.Get(globalId);
        }

        public bool IsInsideExtendedGrid(Vector3i coordinates)
        {
            return coordinates.X >= MinExtended.X && coordinates.Y >= MinExtended.Y && coordinates.Z >= MinExtended.Z &&
                   coordinates.X <= MaxExtended.X && coordinates.Y <= MaxExtended.Y && coordinates.Z <= MaxExtended.Z;
        }

        public Vector3i GetCoordinates(int id, VoxelId idType)
        {
            int global = idType == VoxelId.Local ? localToGlobal[id] : id;
            return new Vector3i(global % ExtendedResolution.X + Min.X - 1,
                                (global / ExtendedResolution.X) % ExtendedResolution.Y + Min.Y - 1,
                                global / LayerSize + Min.Z - 1);
        }

        public Point3d GetLocation(int id, VoxelId idType)
        {
            Vector3i c = GetCoordinates(id, idType);
            return new Point3d(Box.Min.X + offset + c.X * SizeDouble,
                               Box.Min.Y + offset + c.Y * SizeDouble,
                               Box.Min.Z + offset + c.Z * SizeDouble);
        }

        public Point3d GetLocation(int localId)
        {
            return GetLocation(localId, VoxelId.Local);
        }

        public IEnumerable<Point3d> GetLocation(VoxelSubType subType)
        {
            int first = subType == VoxelSubType.Boundary ? activeCount : 0;
            int last = subType == VoxelSubType.Active ? activeCount : activeCount + boundaryCount;
            for (int i = first; i < last; i++)
                yield return GetLocation(i, VoxelId.Local);
        }

        /// <summary>
        /// Local id of the active grid point closest to the point, or -1 when that grid point is
        /// not active.
        /// </summary>
        public int GetClosestLocalId(Point3d point)
        {
            Vector3i c = new Vector3i((int)Math.Round((point.X - Box.Min.X - offset) / SizeDouble),
                                      (int)Math.Round((point.Y - Box.Min.Y - offset) / SizeDouble),
                                      (int)Math.Round((point.Z - Box.Min.Z - offset) / SizeDouble));
            if (!IsInsideExtendedGrid(c) || !IsActive(GetGlobalId(c))) return -1;
            return GetLocalId(GetGlobalId(c));
        }

        /// <summary>
        /// Local ids of the active grid points inside the closed mesh (points on it count), or null
        /// when the mesh misses the grid.
        /// </summary>
        public int[] GetLocalIdWithinMesh(Mesh mesh)
        {
            return within(GetNewBoundary(mesh), p => mesh.IsPointInside(p, 0, false));
        }

        public int[] GetLocalIdWithinBBox(BoundingBox box)
        {
            return within(GetNewBoundary(new OcT2.BBox(box)), box.Contains);
        }

        /// <summary>
        /// Neighbourhood of every active element in CSR form: row i holds the active elements whose
        /// centres lie closer than radius element sizes to element i, itself included, and Val the
        /// distance between the centres in model units.
        /// </summary>
        public SparseMatrix<double> RelationMatrix(double radius)
        {
            int[] rowPtr; int[] colInd; double[] distance;
            relations(radius, out rowPtr, out colInd, out distance);
            return new SparseMatrix<double>(distance, colInd, rowPtr);
        }

        public SparseMatrix<float> RelationMatrix(float radius)
        {
            int[] rowPtr; int[] colInd; double[] distance;
            relations(radius, out rowPtr, out colInd, out distance);
            return new SparseMatrix<float>(distance.Select(d => (float)d).ToArray(), colInd, rowPtr);
        }

        /// <summary>
        /// Subdivides every active element of the source grid whose density reaches the threshold
        /// into its eight children; the others are dropped. Returns the children's densities,
        /// taken from their parents.
        /// </summary>
        protected double[] Subdivid(ElementsCPU elements, double threshold)
        {
            int[] parentId = subdivide(i => elements.Density[i] >= threshold);
            return parentId.Select(i => elements.Density[i]).ToArray();
        }

        protected float[] Subdivid(ElementsGPU elements, double threshold)
        {
            int[] parentId = subdivide(i => elements.Density[i] >= threshold);
            return parentId.Select(i => elements.Density[i]).ToArray();
        }

        protected void SubdividWoDens(ElementsCPU elements, double threshold)
        {
            subdivide(i => elements.Density[i] >= threshold);
        }

        protected void SubdividWoDens(ElementsGPU elements, double threshold)
        {
            subdivide(i => elements.Density[i] >= threshold);
        }
        #endregion

        #region private Methods
        /// <summary>
        /// The boundary layer is made of the inactive cells with an active cell among their 26
        /// neighbours; local ids follow the global order, active cells first.
        /// </summary>
        private void buildIds(bool[] active)
        {
            Vector3i ext = ExtendedResolution;
            bool[] boundary = new bool[TotalCount];
            Parallel.For(0, ext.Z, z =>
            {
                for (int y = 0; y < ext.Y; y++)
                    for (int x = 0; x < ext.X; x++)
                    {
                        if (active[GetGlobalZeroId(x, y, z)]) continue;
                        for (int n = 0; n < 27 && !boundary[GetGlobalZeroId(x, y, z)]; n++)
                        {
                            int nx = x + n % 3 - 1, ny = y + (n / 3) % 3 - 1, nz = z + n / 9 - 1;
                            if (nx >= 0 && ny >= 0 && nz >= 0 && nx < ext.X && ny < ext.Y && nz < ext.Z && active[GetGlobalZeroId(nx, ny, nz)])
                                boundary[GetGlobalZeroId(x, y, z)] = true;
                        }
                    }
            });

            globalToLocal = new int[TotalCount];
            activeCount = 0;
            for (int id = 0; id < TotalCount; id++)
                globalToLocal[id] = active[id] ? activeCount++ : -1;

            boundaryPerLayer = new int[ext.Z];
            boundaryCount = 0;
            for (int id = 0; id < TotalCount; id++)
            {
                if (id % LayerSize == 0) boundaryPerLayer[id / LayerSize] = boundaryCount;
                if (boundary[id]) globalToLocal[id] = activeCount + boundaryCount++;
            }

            localToGlobal = new int[activeCount + boundaryCount];
            for (int id = 0; id < TotalCount; id++)
                if (globalToLocal[id] >= 0) localToGlobal[globalToLocal[id]] = id;

            isActive = new BitArray(active);
            isBoundary = new BitArray(boundary);
        }

        /// <summary>
        /// Marks the children of the kept parents active and returns, per new local id, the local
        /// id of the parent. The domain's per-mesh element ids move to the children as well.
        /// </summary>
        private int[] subdivide(Func<int, bool> keep)
        {
            bool[] active = new bool[TotalCount];
            Parallel.For(0, parent.ActiveCount, i =>
            {
                if (!keep(i)) return;
                foreach (int child in children(parent.GetGlobalId(i)))
                    active[child] = true;
            });
            buildIds(active);

            if (domain != null)
            {
                for (int m = 0; m < domain.BoundaryMesh.Count; m++)
                {
                    if (domain.GetNodeIdForMesh(m) != null)
                        domain.SetNodeIdForMesh(domain.GetNodeIdForMesh(m).SelectMany(children).ToArray(), m);
                }
            }

            int[] parentId = new int[activeCount];
            Parallel.For(0, activeCount, i =>
            {
                Vector3i c = GetCoordinates(i, VoxelId.Local) - Min;
                parentId[i] = parent.GetLocalId(parent.GetGlobalId(c.X / 2 + parent.Min.X, c.Y / 2 + parent.Min.Y, c.Z / 2 + parent.Min.Z));
            });
            return parentId;
        }

        private IEnumerable<int> children(int parentGlobalId)
        {
            Vector3i c = (parent.GetCoordinates(parentGlobalId, VoxelId.Global) - parent.Min) * 2 + Min;
            for (int i = 0; i < 8; i++)
                yield return GetGlobalId(c.X + (i & 1), c.Y + ((i >> 1) & 1), c.Z + (i >> 2));
        }

        private int[] within(GridBoundingBox gBox, Func<Point3d, bool> isInside)
        {
            if (gBox == null) return null;
            List<int> ids = new List<int>();
            // One cell of margin covers points that the truncation in GetNewBoundary moves a cell
            // down.
            for (int z = gBox.Min.Z - 1; z <= gBox.Max.Z + 1; z++)
                for (int y = gBox.Min.Y - 1; y <= gBox.Max.Y + 1; y++)
                    for (int x = gBox.Min.X - 1; x <= gBox.Max.X + 1; x++)
                    {
                        Vector3i c = new Vector3i(x, y, z);
                        if (!IsInsideExtendedGrid(c)) continue;
                        int id = GetGlobalId(c);
                        if (IsActive(id) && isInside(GetLocation(id, VoxelId.Global)))
                            ids.Add(GetLocalId(id));
                    }
            return ids.ToArray();
        }

        private void relations(double radius, out int[] rowPtr, out int[] colInd, out double[] distance)
        {
            int reach = (int)Math.Ceiling(radius);
            List<Vector3i> offsets = new List<Vector3i>();
            List<double> offsetDistance = new List<double>();
            for (int z = -reach; z <= reach; z++)
                for (int y = -reach; y <= reach; y++)
                    for (int x = -reach; x <= reach; x++)
                    {
                        double d = Math.Sqrt(x * x + y * y + z * z);
                        if (d < radius)
                        {
                            offsets.Add(new Vector3i(x, y, z));
                            offsetDistance.Add(d * SizeDouble);
                        }
                    }

            List<int>[] columns = new List<int>[activeCount];
            List<double>[] values = new List<double>[activeCount];
            Parallel.For(0, activeCount, i =>
            {
                Vector3i c = GetCoordinates(i, VoxelId.Local);
                columns[i] = new List<int>(offsets.Count);
                values[i] = new List<double>(offsets.Count);
                for (int o = 0; o < offsets.Count; o++)
                {
                    Vector3i n = c + offsets[o];
                    if (IsInsideExtendedGrid(n) && IsActive(GetGlobalId(n)))
                    {
                        columns[i].Add(GetLocalId(GetGlobalId(n)));
                        values[i].Add(offsetDistance[o]);
                    }
                }
            });

            rowPtr = new int[activeCount + 1];
            for (int i = 0; i < activeCount; i++) rowPtr[i + 1] = rowPtr[i] + columns[i].Count;
            colInd = columns.SelectMany(x => x).ToArray();
            distance = values.SelectMany(x => x).ToArray();
        }
        #endregion
    }
}
