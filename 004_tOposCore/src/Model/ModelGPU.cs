/*
 * Implements the model on a CUDA device through ManagedCuda, storing values as float. ElementsGPU
 * and NodesGPU keep host arrays next to device variables (the d_ fields). CoreGPU supplies the
 * solver kernels, the fixed-density update and the filter. Construction builds elements, then
 * nodes, then initialises the solver kernels for this model; ApplyBoundaryConditions must run
 * before optimisation and before any Subdivide, which reapplies the stored conditions.
 * CopyDataToHost copies device results into the host arrays that the query methods read and widen
 * to double. Subdivide, ResetVariables and Dispose release device variables before replacing or
 * dropping them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ManagedCuda;
using Rhino.Geometry;
using tOposCore.Model.VoxelGrid;
using tOposCore.Model.Data;
using tOposCore.Model.Parameters;
using tOposCore.Utilities;

namespace tOposCore.Model
{
    public class ModelGPU : ModelBase
    {
        // Class Specific
        private BoundaryProperties<float> boundaryProperties;

        private ElementsGPU elements;
        private NodesGPU nodes;

        public ElementsGPU Elements { get { return elements; } }
        public NodesGPU Nodes { get { return nodes; } }
        public BoundaryProperties<float> BoundaryProperties { get { return boundaryProperties; } }

        //CONSTRUCTORS
        public ModelGPU(BoundaryDomain domain, BoundaryPropertiesBase properties, Resolution resolution) : base(domain, properties, resolution)
        {
            // Model Parameters
            this.platform = ModelPlatform.GPU; this.status = ModelStatus.Initialised;
            // Float-typed boundary properties built from DensitiesAsFloat. The same object is
            // stored as the base boundaryProp, so both views share it.
            boundaryProp = boundaryProperties = new BoundaryProperties<float>(properties.DensitiesAsFloat, properties);

            // 1. Data creation (BC not included) + properties
            elements = new ElementsGPU(grid, boundaryProperties); Perf.AddEvent("Element Creation");
            // NodesGPU is built from the element data, so elements come first.
            nodes = new NodesGPU(grid, elements);            Perf.AddEvent("Nodes Creation");      
            Perf.PauseAll();
            // The memory snapshot is taken before kernel setup, once grid, material, elements and
            // nodes all exist. The kernels need all of these, and Subdivide repeats the kernel
            // setup after rebuilding the material.
            this.Perf.Memory = MemoryManager.Create(this);
            
            // 2. GPU prepare data and kernel
            CoreGPU.InitalizeSolverKernels(this);
        }
        
#region OVERRIDES
        public override void ApplyBoundaryConditions(BoundaryConditions boundarCondition)
        {
            // Resumes the timer paused in the constructor; Subdivide also reaches this method.
            Perf.ResumeAll();
            this.bc = boundarCondition;
            bc.ApplyBoundaryConditionsOnModel(this); Perf.AddEvent("Load and Support application");
            // The sparse pattern is built only after loads and supports are on the current nodes.
            nodes.ComputeSparsePattern();            Perf.AddEvent("Precompute SparsePattern)");
            Perf.PauseAll();
            this.status = ModelStatus.OptimisationReady;
        }
        public override void ComputeNodeDensities(bool average)
        {
            // Node densities come from the current element densities, then boundary node
            // deflections are recomputed.
            nodes.ComputeNodeDensities(average);
            nodes.ComputeBoundaryNodeDeflection();
        }
        public override void ComputeNodeDensitiesWithBC(bool average)
        {
            // Uses the stored bc, so ApplyBoundaryConditions must have run first.
            nodes.ComputeNodeDensities(bc, average);
            nodes.ComputeBoundaryNodeDeflection();
        }

        public override void DistributeDensities(bool byGradient)
        {
            // The public entry wraps the distribution in timing. ResetVariables calls the private
            // version directly, so a reset adds no timing event.
            Perf.ResumeAll();
            distributeDensities(byGradient);
            Perf.StopAll("Densities distribution");
        }
        private void distributeDensities(bool byGradient)
        {
            this.Elements.DistributeDensities(byGradient, boundDomain);
            // Runs only once IsFixedReady, and passes true where the CPU model passes false.
            if (boundaryProperties.IsFixedReady)
            {
                boundaryProperties.FixedDensitySetup(elements.Density, true);
            }
        }
        public override void ApplyFixedDensities()
        {
            // CoreGPU applies the fixed densities to the model as a whole, rather than the
            // elements object doing it as on the CPU.
            CoreGPU.FixedDensityUpdate(this);
        }
        public override void Subdivide(double threshold)
        {
             // Calls StartMeasuring before the separator, which the CPU Subdivide does not.
             Perf.StartMeasuring();
             Perf.AddSeparator("Model Subdivision");
             // Device data is released before the grid is replaced, since Geometry reads the
             // current grid.
             elements.Dispose(); nodes.Dispose();
             // Returns the densities to carry over as float; the grid object is changed in place
             // for every later step.
             float[] oldDensity = grid.Subdivide(elements, threshold);                                              Perf.AddEvent("New, denser grid creation");
             // The material must be rebuilt before the kernels are reinitialised, because the
             // kernels are set up from this model after the element size has changed.
             CreateMaterial(boundDomain.Poisson, boundDomain.Young); CoreGPU.InitalizeSolverKernels(this);
             elements = new ElementsGPU(grid, boundaryProperties);
             // Old densities are mapped onto the new elements before the fixed-density setup reads
             // them.
             elements.ApplyNewDensities(oldDensity);
             if (boundaryProperties != null && boundaryProperties.IsFixed)
             {
                 boundaryProperties.FixedDensitySetup(elements.Density, true);
             }
             Perf.AddEvent("Element Data Creation");
             nodes = new NodesGPU(grid, elements);                                                   Perf.AddEvent("Nodes Data Creation");
             // Reuses the stored bc, which also rebuilds the sparse pattern for the new nodes. The
             // status it sets is then replaced with Refined.
             this.ApplyBoundaryConditions(this.bc);
             modelLevel++;
             this.status = ModelStatus.Refined;
        }
        public override void Subdivide(double threshold, double density)
        {
            Perf.StartMeasuring();
            Perf.AddSeparator("Model Subdivision");
            // Released before the grid is replaced, as above.
            elements.Dispose(); nodes.Dispose();
            // SubdivideWoDens refines the grid without returning densities; each new element then
            // gets the one given value.
            grid.SubdivideWoDens(elements, threshold);                                              Perf.AddEvent("New, denser grid creation");
            CreateMaterial(boundDomain.Poisson, boundDomain.Young); CoreGPU.InitalizeSolverKernels(this);
            elements = new ElementsGPU(grid, boundaryProperties);
            // Convert.ToSingle narrows the double; for example, 0.3 becomes the nearest float,
            // 0.300000011920929.
            elements.ApplyNewDensities(Convert.ToSingle(density));
            if (boundaryProperties != null && boundaryProperties.IsFixed)
            {
                boundaryProperties.FixedDensitySetup(elements.Density, true);
            }
            Perf.AddEvent("Element Data Creation");
            nodes = new NodesGPU(grid, elements);                                                   Perf.AddEvent("Nodes Data Creation");
             this.ApplyBoundaryConditions(this.bc);
             modelLevel++;
             this.status = ModelStatus.Refined;
        }

        public override void FilterDensities(FilteringType filterType, float radius)
        {            
            // The device density buffer is filtered, not the host array; CopyDataToHost with
            // densities set brings the result back.
            CoreGPU.Filter.WeightedSelf(filterType, this, Elements.d_Density, radius);
        }
        public override void FilterPhysicalDensities(FilteringType filterType, float radius)
        {
            // Same, applied to the device physical densities.
            CoreGPU.Filter.WeightedSelf(filterType, this, Elements.d_PhysicalDensity, radius);
        }

        public override void Dispose()
        {
            // Releases the device data held by elements, nodes and boundary properties; the base
            // version does nothing.
            elements.Dispose(); nodes.Dispose(); boundaryProperties.Dispose();
        }
        public override void ResetVariables(bool Deflection, bool Densities)
        {
            if (Deflection)
            {
                // Both the host and device deflection must exist, since both are replaced below.
                if (Nodes.d_Deflection == null || Nodes.Deflection == null) { throw new ArgumentNullException("Deflection", "Cannot reset null model variable."); }
                Nodes.Deflection = new float[Nodes.Dofs];
                // As compliance and sensitivity below, the old device deflection is disposed
                // before being replaced.
                Nodes.d_Deflection.Dispose();
                Nodes.d_Deflection = new CudaDeviceVariable<float>(Nodes.Dofs);
                // The new buffer holds Dofs floats. Memset(0) writes zero bytes, which read as
                // 0.0f, so host and device start equal.
                Nodes.d_Deflection.Memset(0);
            }

            if (Densities)
            {
                // All four density buffers must exist, because the redistribution writes host and
                // device densities.
                if (Elements.d_Density == null || Elements.Density == null || Elements.d_PhysicalDensity == null || Elements.PhysicalDensity == null)
                { throw new ArgumentNullException("Density", "Cannot reset null model variable."); }
                // Uses the untimed version, so a reset adds no Perf event.
                distributeDensities(true);
            }
            // Compliance and sensitivity are reallocated on every reset, whatever the flags. The
            // null checks let the first reset run when no device buffer exists yet.
            if (Elements.d_Compliance != null) { Elements.d_Compliance.Dispose(); }
            Elements.Compliance = new float[Elements.Count]; Elements.d_Compliance = new CudaDeviceVariable<float>(Elements.Count); Elements.d_Compliance.Memset(0);
            if (Elements.d_Sensitivity != null) { Elements.d_Sensitivity.Dispose(); }
            Elements.Sensitivity = new float[Elements.Count]; Elements.d_Sensitivity = new CudaDeviceVariable<float>(Elements.Count); Elements.d_Sensitivity.Memset(0);
        }
        public override void CopyDataToHost(bool deflection, bool densities, bool compliance)
        {
            // Each flag copies its device buffers into host arrays of the same length. Densities
            // copies both design and physical densities; compliance copies compliance and
            // sensitivity.
            if (deflection) { Nodes.d_Deflection.CopyToHost(Nodes.Deflection); }
            if (densities) { Elements.d_Density.CopyToHost(Elements.Density); Elements.d_PhysicalDensity.CopyToHost(Elements.PhysicalDensity); }
            if (compliance) { Elements.d_Compliance.CopyToHost(Elements.Compliance); Elements.d_Sensitivity.CopyToHost(Elements.Sensitivity); }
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
            // Each float is widened to double; for example, 0.1f reads as 0.100000001490116.
            return elements.PhysicalDensity.AsParallel().AsOrdered().Select(x => { return (double)x; }).ToList();
        }
        public override List<double> Density(ModelSubtype subType)
        {
            switch (subType)
            {
                case ModelSubtype.Element: return elements.Density.AsParallel().AsOrdered().Select(x => { return (double)x; }).ToList();
                case ModelSubtype.Node: 
                    {
                        // Every whole-list node query recomputes node densities with averaging
                        // first.
                        this.ComputeNodeDensities(true);
                        return nodes.Density.AsParallel().AsOrdered().Select(x => { return (double)x; }).ToList();
                    }
            }
            throw new NotImplementedException();
        }
        public override double Density(ModelSubtype subType, int LocalId)
        {
            switch (subType)
            {
                case ModelSubtype.Element: return elements.Density[LocalId];
                // Returns the value last stored by ComputeNodeDensities, without recomputing it.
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
            // Reads the host array, so values reflect the last CopyDataToHost with compliance set,
            // or the zeros from the last reset.
            return elements.Compliance.AsParallel().AsOrdered().Select(x => { return (double)x; }).ToList();
        }
        public override List<double> Sensitivity()
        {
            return elements.Sensitivity.AsParallel().AsOrdered().Select(x => { return (double)x; }).ToList();
        }
#endregion
    }
}
