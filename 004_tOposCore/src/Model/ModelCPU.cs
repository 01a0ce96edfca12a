/*
 * Implements the model on the host with double-precision arrays. ElementsCPU holds per-element
 * densities, compliance and sensitivity. NodesCPU holds deflections, loads and the sparse pattern.
 * Most methods here forward to those two objects or to CoreCPU.Filter. Construction builds
 * elements first and nodes from them, leaving the model Initialised; ApplyBoundaryConditions must
 * follow, applying loads and supports and then precomputing the sparse pattern. Subdivide replaces
 * both data objects on a finer grid, carries densities across, reapplies the stored boundary
 * conditions and raises the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using tOposCore.Model.VoxelGrid;
using tOposCore.Model.Data;
using tOposCore.Model.Parameters;
using tOposCore.Utilities;

namespace tOposCore.Model
{
    public class ModelCPU : ModelBase
    {
        // Class Specific
        private BoundaryProperties<double> boundaryProperties;
        private ElementsCPU elements;
        private NodesCPU nodes;

        public ElementsCPU Elements { get { return elements; } }
        public NodesCPU Nodes { get { return nodes; } }
        public BoundaryProperties<double> BoundaryProperties { get { return boundaryProperties; } }

        public ModelCPU(BoundaryDomain domain, BoundaryPropertiesBase properties, Resolution resolution) : base(domain, properties, resolution)
        {
            // Model setup
            this.platform = ModelPlatform.CPU; this.status = ModelStatus.Initialised;
            // One object stored in two fields. The base sees it as BoundaryPropertiesBase; this
            // class uses the double-typed form for element creation and fixed-density setup.
            boundaryProp = boundaryProperties = new BoundaryProperties<double>(properties.Densities, properties);

            // 1. Data creation (BC not included) + properties
            elements = new ElementsCPU(grid, boundaryProperties); Perf.AddEvent("Element Creation");
            // NodesCPU is built from the element data, so elements must be created first.
            nodes = new NodesCPU(grid, elements);                 Perf.AddEvent("Nodes Creation");
            Perf.PauseAll(); 
            // Timing is paused before the memory snapshot, so MemoryManager.Create receives the
            // finished model and its work is not added as a creation event.
            this.Perf.Memory = MemoryManager.Create(this);
        }

#region Overrides
        public override void ApplyBoundaryConditions(BoundaryConditions boundarCondition)
        {
            // Resumes the timer paused by the constructor, so these steps are added to the same
            // creation measurement; Subdivide also reaches this method.
            Perf.ResumeAll();
            this.bc = boundarCondition;
            bc.ApplyBoundaryConditionsOnModel(this); Perf.AddEvent("Load and Support application");
            // The sparse pattern is computed only after loads and supports have been applied to
            // the current nodes. Subdivide depends on this same sequence to rebuild node data for
            // a new grid.
            nodes.ComputeSparsePattern(); Perf.AddEvent("Precompute SparsePattern)");
            Perf.PauseAll();
            this.status = ModelStatus.OptimisationReady;
        }
        public override void ComputeNodeDensities(bool avarage)
        {
            // Node densities are derived from the current element densities, and boundary node
            // deflections are recomputed straight after on every call.
            nodes.ComputeNodeDensities(avarage);
            nodes.ComputeBoundaryNodeDeflection();
        }
        public override void ComputeNodeDensitiesWithBC(bool avarage)
        {
            // Same as above, but it passes the stored boundary conditions, so
            // ApplyBoundaryConditions must already have run.
            nodes.ComputeNodeDensities(bc, avarage);
            nodes.ComputeBoundaryNodeDeflection();
        }
        public override void DistributeDensities(bool byGradient)
        {
            this.Elements.DistributeDensities(byGradient, boundDomain);           
            // Fixed densities are set up only once the boundary properties report IsFixedReady,
            // using the freshly distributed element densities. The CPU model passes false here,
            // where the GPU model passes true.
            if (boundaryProperties.IsFixedReady)
            {
                boundaryProperties.FixedDensitySetup(elements.Density, false);
            }
            // Ends the timing. ResetVariables also reaches this method, so a density reset stops
            // the timer as well.
            Perf.StopAll("Distributing Densities");
        }
        public override void ApplyFixedDensities()
        {
            elements.ApplyFixedDensities(boundaryProperties);
        }
        public override void Subdivide(double threshold)
        {
            Perf.AddSeparator("Subdividing Model");
            // grid.Subdivide changes the same grid object and returns the densities to carry over,
            // so every later step sees the finer grid.
            double[] oldDensity = grid.Subdivide(elements, threshold); Perf.AddEvent("Creating new, denser Grid");
            // The element size changed, so the material and Hex are rebuilt before the new
            // elements are created.
            CreateMaterial(boundDomain.Poisson, boundDomain.Young);
            elements = new ElementsCPU(grid, boundaryProperties);
            // Old densities are mapped onto the new elements before the fixed-density setup reads
            // elements.Density.
            elements.ApplyNewDensities(oldDensity);
            // The null check lets a model without boundary properties skip the fixed-density
            // setup.
            if (boundaryProperties != null && boundaryProperties.IsFixed)
            {
                boundaryProperties.FixedDensitySetup(elements.Density, false);
            }
            Perf.AddEvent("Element Data Creation");
            nodes = new NodesCPU(grid, elements); Perf.AddEvent("Nodes Data Creation");
            // Reuses bc exactly as stored, so an earlier ApplyBoundaryConditions is required. That
            // call sets status to OptimisationReady, which the lines below then override with
            // Refined.
            this.ApplyBoundaryConditions(this.bc);
            modelLevel++;
            this.status = ModelStatus.Refined;
        }
        /// <summary>
        /// Same sequence as the overload above, but the densities returned by grid.Subdivide are
        /// ignored. Every new element gets the single given density, for example 0.5 everywhere.
        /// </summary>
        public override void Subdivide(double threshold, double density)
        {
            Perf.AddSeparator("Subdividing Model");
            grid.Subdivide(elements, threshold); Perf.AddEvent("Creating new, denser Grid");
            CreateMaterial(boundDomain.Poisson, boundDomain.Young);
            elements = new ElementsCPU(grid, boundaryProperties);
            elements.ApplyNewDensities(density);
            if (boundaryProperties != null && boundaryProperties.IsFixed)
            {
                boundaryProperties.FixedDensitySetup(elements.Density, false);
            }
            Perf.AddEvent("Element Data Creation");
            nodes = new NodesCPU(grid, elements); Perf.AddEvent("Nodes Data Creation");
            this.ApplyBoundaryConditions(this.bc);
            modelLevel++;
            this.status = ModelStatus.Refined;
        }
        public override void FilterDensities(FilteringType filterType, float radius)
        {          
            // The filter receives the live elements.Density array itself, not a copy.
            CoreCPU.Filter.WeightedSelf(filterType, this, elements.Density, radius);
        }
        public override void FilterPhysicalDensities(FilteringType filterType, float radius)
        {
            // Same filter, applied to the physical density array instead.
            CoreCPU.Filter.WeightedSelf(filterType, this, elements.PhysicalDensity, radius);
        }
        public override void ResetVariables(bool Deflection, bool Densities)
        {
            if (Deflection)
            {
                // A null array means the data was never created, and a reset will not allocate it.
                if (Nodes.Deflection == null) { throw new ArgumentNullException("Deflection", "Cannot reset null model variable."); }
                // A fresh zero-filled array of length Dofs replaces the old one. The old array is
                // not cleared, so any caller still holding it keeps the previous values.
                Nodes.Deflection = new double[Nodes.Dofs];
            }

            if (Densities)
            {
                if (Elements.Density == null) { throw new ArgumentNullException("Density", "Cannot reset null model variable."); }
                // Redistributes densities by gradient from scratch; this also runs the
                // fixed-density setup and stops the Perf timer.
                DistributeDensities(true);
            }

            // Compliance and sensitivity are replaced with zero arrays of Elements.Count on every
            // call, whatever the two flags are.
            Elements.Compliance = new double[Elements.Count];
            Elements.Sensitivity = new double[Elements.Count];
        }
        
        public override Mesh GetElementsAsBox(double threshold, bool isPhysical)
        {
            return elements.GetElementsAsBox(threshold, isPhysical);
        }
        public override List<Mesh> GetListOfElementsAsBox(double threshold, bool isPhysical)
        {
            return elements.GetListOfElementsAsBox(threshold, isPhysical);
        }
        public override List<double> PhysicalDensity()
        {
            // Returns an ordered copy, so later model updates do not change the returned list.
            return elements.PhysicalDensity.AsParallel().AsOrdered().ToList();
        }
        public override List<double> Density(ModelSubtype subType)
        {
            switch (subType)
            {
                case ModelSubtype.Element: return elements.Density.AsParallel().AsOrdered().ToList();
                case ModelSubtype.Node: 
                    {
                        // Every whole-list node query first recomputes node densities with
                        // averaging, plus boundary node deflection.
                        this.ComputeNodeDensities(true);
                        return nodes.Density.AsParallel().AsOrdered().ToList();
                    }
            }
            throw new NotImplementedException();
        }
        public override double Density(ModelSubtype subType, int LocalId)
        {
            switch (subType)
            {
                case ModelSubtype.Element: return elements.Density[LocalId];
                // Unlike the list overload, this returns whatever ComputeNodeDensities last
                // stored, without recomputing it.
                case ModelSubtype.Node: return nodes.Density[LocalId];
            }
            throw new NotImplementedException();
        }

        public override List<Vector3d> Deflection(ModelSubtype type)
        {
            // Any subtype other than Element is treated as Node.
            if (type == ModelSubtype.Element) { return Elements.GetDeflection().AsParallel().AsOrdered().ToList(); }
            else return Nodes.GetDeflection().AsParallel().AsOrdered().ToList();
        }
        public override Vector3d Deflection(ModelSubtype type, int localId)
        {
            if (type == ModelSubtype.Element) { return Elements.GetDeflection(localId); }
            else return Nodes.GetDeflection(localId);
        }
        public override Vector3d[] NodesDeflectionPerElement(int localId)
        {
            return Elements.GetDeflectionPerNode(localId);
        }
        public override List<Vector3d> Load()
        {
            return Nodes.GetLoad().AsParallel().AsOrdered().ToList();
        }
        public override Vector3d Load(int localId)
        {
            return Nodes.GetLoad(localId);
        }
        public override List<double> Compliance()
        {
            // Returns null rather than throwing when no compliance array exists.
            return (elements.Compliance != null) ? elements.Compliance.AsParallel().AsOrdered().ToList() : null;
        }
        public override List<double> Sensitivity()
        {
            return (elements.Compliance != null) ? elements.Sensitivity.AsParallel().AsOrdered().ToList() : null;
        }
#endregion
    }
}
