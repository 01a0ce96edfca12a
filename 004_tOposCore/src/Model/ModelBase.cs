/*
 * Defines the shared core of a voxel-based finite-element model. The static factory chooses the
 * CPU or GPU subclass. The base constructor splits the boundary domain into a ModelGrid and then
 * builds the material and element stiffness matrix sized from that grid. Subclasses own the
 * element and node data and implement the abstract steps: boundary conditions, density
 * distribution, filtering, subdivision and result queries. The base keeps the grid, material,
 * boundary settings and level counter that those steps read. Every subdivision must rebuild the
 * material after the grid changes, because the stiffness matrix depends on element size. Constants
 * holds fixed index tables for the 3-by-3-by-3 voxel neighbourhood.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Rhino.Geometry;
using tOposCore.Model.VoxelGrid;
using tOposCore.Model.Parameters;
using tOposCore.Model.Data;
using tOposCore.Utilities;

namespace tOposCore.Model
{
    /// <summary>
    /// The base constructor writes the grid, material, domain, resolution and boundary properties
    /// before any subclass code runs. Subclasses then set platform and status and replace
    /// boundaryProp with their typed version. So a subclass constructor can rely on grid and hex
    /// already existing.
    /// </summary>
    public abstract class ModelBase
    {
        /// <summary>
        /// Subdivision count. It is set to 0 by the base constructor and incremented by each
        /// subclass Subdivide only after the refined data and boundary conditions are rebuilt.
        /// </summary>
        protected int modelLevel;
        protected ModelPlatform platform;
        protected ModelStatus status;
        protected BoundaryDomain boundDomain;
        protected Resolution modelResolution;
        protected BoundaryPropertiesBase boundaryProp;
        /// <summary>
        /// Null until a subclass ApplyBoundaryConditions stores it. Subdivide reapplies this stored
        /// instance on the refined grid, so it must be set before any subdivision.
        /// </summary>
        protected BoundaryConditions bc;
        protected Parameters.Hex hex;
        protected Parameters.Material mat;
        protected ModelGrid grid;

        public Performance Perf { get; set; }
        public bool IsReadyForOptimisation = true;
        public Material Mat { get { return mat; } }
        public Hex ElementStiffnessMatrix { get { return hex; } }
        public ModelGrid Grid { get { return grid; } }
        public ModelPlatform Platform { get { return platform; } }
        public ModelStatus Status { get { return status; } set { status = value; } }
        public int ModelLevel { get { return modelLevel; } }
        public BoundaryPropertiesBase BoundaryProp { get { return boundaryProp; } }
        public BoundaryConditions BoundaryConditions { get { return bc; } }
#region Public Methods

        /// <summary>
        /// Factory: the concrete model is chosen by platform. Any ModelPlatform value other than
        /// CPU or GPU falls out of the switch and throws NotImplementedException. Each subclass
        /// constructor runs this base constructor first.
        /// </summary>
        public static ModelBase Create(ModelPlatform type, BoundaryDomain domain, BoundaryPropertiesBase properties, Resolution resolution)
        {
            switch (type)
            {
                case ModelPlatform.CPU: return new ModelCPU(domain, properties, resolution);
                case ModelPlatform.GPU: return new ModelGPU(domain, properties, resolution);
            }
            throw new NotImplementedException();
        }
        /// <summary>
        /// Order matters: the grid must exist before CreateMaterial, because the element stiffness
        /// matrix is sized from grid.ElementGrid.HalfSize (Hex is for a cube of edge 2). Level
        /// starts at 0 and subclasses raise it on each subdivision.
        /// </summary>
        public ModelBase(BoundaryDomain domain, BoundaryPropertiesBase properties, Resolution resolution)
        {
            // Timing starts here and keeps running through the subclass constructor, which adds
            // its own creation events and then pauses it.
            Perf = new Performance("Model Creation Detail");
            modelLevel = 0; boundDomain = domain; modelResolution = resolution; boundaryProp = properties;
            //--- MODEL Discretisation into VOXEL grid (evaluate physical, diplay iso-threshold based model) + Setup ---//
            Perf.StartMeasuring();
            grid = new ModelGrid(domain, boundaryProp, resolution); Perf.AddEvent("Creating Base Grid - Discretisation");
            CreateMaterial(domain.Poisson, domain.Young);
        }
        public void CreateMaterial(double P, double Y)
        {
            // Only the Poisson ratio and the element half size reach Hex; Young's modulus is kept
            // in Material alone. Subdivide calls this again after replacing the grid, so the
            // stiffness matrix matches the new element size.
            mat = new Material(P, Y); hex = new Parameters.Hex(Mat.Poisson, grid.ElementGrid.HalfSize);
        }
        /// <summary>
        /// No-op defaults. Only the GPU model holds device buffers, and it overrides both to
        /// release them or copy results back to host arrays.
        /// </summary>
        public virtual void Dispose() { }
        public virtual void CopyDataToHost(bool deflection, bool densities, bool compliance) { }
#endregion
#region
        public abstract void ApplyBoundaryConditions(BoundaryConditions boundarCondition);
        public abstract void ComputeNodeDensities(bool Avarage);
        public abstract void ComputeNodeDensitiesWithBC(bool Avarage);

        public abstract void DistributeDensities(bool byGradient);
        public abstract void ApplyFixedDensities();

        /// <summary>
        /// In both subclasses, the first overload carries the old element densities onto the
        /// refined grid. The second discards them and gives every new element the one given
        /// density.
        /// </summary>
        public abstract void Subdivide(double threshold);
        public abstract void Subdivide(double threshold, double density);

        public abstract void FilterDensities(FilteringType filterType, float radius);
        public abstract void FilterPhysicalDensities(FilteringType filterType, float radius);
        public abstract void ResetVariables(bool Deflection, bool Densities);

        public abstract Mesh GetElementsAsBox(double threshold, bool isPhysical);
        public abstract List<Mesh> GetListOfElementsAsBox(double threshold, bool isPhysical);

        /// <summary>
        /// Returns positions of active voxels only. AsOrdered makes the parallel query keep the
        /// source order of the grid's location sequence. Subtypes other than Element and Node throw
        /// NotImplementedException.
        /// </summary>
        public List<Point3d> Location(ModelSubtype subType)
        {
            switch (subType)
            {
                case ModelSubtype.Element: return grid.ElementGrid.GetLocation(VoxelSubType.Active).AsParallel().AsOrdered().ToList();
                case ModelSubtype.Node: return grid.NodeGrid.GetLocation(VoxelSubType.Active).AsParallel().AsOrdered().ToList();
            }
            throw new NotImplementedException();
        }
        /// <summary>
        /// Ids are local ids. The output keeps the input order because each parallel worker writes
        /// only its own slot i and the list is taken in order. A duplicate id simply yields the same
        /// point twice.
        /// </summary>
        public List<Point3d> Location(ModelSubtype subType, List<int> IdList)
        {
            Point3d[] pointList = new Point3d[IdList.Count];
            switch (subType)
            {
                case ModelSubtype.Element: 
                    Parallel.For(0, IdList.Count, i => { pointList[i] = grid.ElementGrid.GetLocation(IdList[i], VoxelId.Local); });
                    break;
                case ModelSubtype.Node:        
                    Parallel.For(0, IdList.Count, i => { pointList[i] = grid.NodeGrid.GetLocation(IdList[i], VoxelId.Local); });
                    break;
                // An unsupported subtype throws after the result array is allocated but before any
                // lookup runs.
                default: throw new NotImplementedException();
            }
            return pointList.AsParallel().AsOrdered().ToList();
        }

        public abstract List<double> PhysicalDensity();
        public abstract List<double> Density(ModelSubtype subType);
        public abstract double Density(ModelSubtype subType, int LocalId);

        public abstract List<Vector3d> Deflection(ModelSubtype type);
        public abstract Vector3d Deflection(ModelSubtype type, int LocalId);
        public abstract Vector3d[] NodesDeflectionPerElement(int localId);
        public abstract List<Vector3d> Load();
        public abstract Vector3d Load(int LocalId);
        public abstract List<double> Compliance();
        public abstract List<double> Sensitivity();
#endregion

        public override string ToString()
        {
            // The platform name is appended with no separator; for example, a CPU model gives
            // "tOpos ModelCPU".
            return "tOpos Model" + this.Platform.ToString();
        }
    }

    /// <summary>
    /// Lookup tables built once by the static constructor, before the first access to any of the
    /// four fields. The references cannot be reassigned, but the arrays themselves are writable,
    /// and every user shares the same instances.
    /// </summary>
    public static class Constants
    {
        public static readonly int[] EleMap;
        public static readonly int[] Ind;
        public static readonly int[] NodeElePtr;
        public static readonly int[] EleNodePtr;

        static Constants()
        {
            // Pre-compute the 64 combinations from the 3-by-3-by-3 neighboorhod.
            EleMap = new int[] { 0, 1, 4, 6, 16, 18, 24, 28, 2, 3, 7, 10, 19, 22, 29, 36, 5, 8, 12, 13, 25, 30, 40, 42, 9, 11, 14, 15, 31, 37, 43, 46, 17, 20, 26, 32, 48, 49, 52, 54, 21, 23, 33, 38, 50, 51, 55, 58, 27, 34, 41, 44, 53, 56, 60, 61, 35, 39, 45, 47, 57, 59, 62, 63 };
            // Global node location of the pseudo 3-by-3-by-3 neighboorhood regarding local nodes.
            Ind = new int[] { 0, 1, 3, 4, 6, 10, 12, 13, 15, 16, 18, 22, 24, 28, 36, 40, 42, 46, 48, 49, 51, 52, 54, 58, 60, 61, 63, 64 };
            // Pointers between an node and the adjacent elements. Node = row, adjacent regiding direction.
            NodeElePtr = new int[] { 0, 1, 3, 4, 9, 10, 12, 13, 1, 2, 4, 5, 10, 11, 13, 14, 3, 4, 6, 7, 12, 13, 15, 16, 4, 5, 7, 8, 13, 14, 16, 17, 9, 10, 12, 13, 18, 19, 21, 22, 10, 11, 13, 14, 19, 20, 22, 23, 12, 13, 15, 16, 21, 22, 24, 25, 13, 14, 16, 17, 22, 23, 25, 26 };
            // Pointers between an element and the adjacent nodes.
            EleNodePtr = new int[] { 0, 0,1,1, 0,2,0,1, 2,3,1,3, 2,2,3,3, 0,4,0,1, 4,5,1,5, 0,2,4,6, 0,1,2,3, 4,5,6,7, 1,3,5,7, 2,6,2,3, 6,7,3,7, 4,4,5,5, 4,6,4,5, 6,7,5,7, 6,6,7,7 };
        }
    }
}
