using System;
using ManagedCuda;
using ManagedCuda.BasicTypes;
using ManagedCuda.CudaSparse;
using tOposCore.Model;
using tOposCore.Utilities;

namespace tOposCore.Optimus
{
    /// <summary>
    /// GPU implementation of <see cref="OptimusBase">Optimus</see>.
    /// </summary>
    public class OptimusGPU : OptimusBase
    {

        #region privates fields

        /// <summary>
        /// Solver and filter matrices hold device memory released by Dispose.
        /// </summary>
        Solver.SolverGPU solver;
        ModelGPU model;

        // Filter matrices.
        SparseMatrixGPU<float> sensitivityFilterMatrix;
        /// <summary>
        /// Matrices are single precision; radii and scalars are cast to float before use.
        /// </summary>
        SparseMatrixGPU<float> densityFilterMatrix;

        #endregion

        /// <summary>Constructor</summary>
        public OptimusGPU(ModelGPU _model)
        {
            this.model = _model;
            this.solver = new Solver.SolverGPU(this.model);
        }

        #region private methods

        /// <summary>
        /// Updates the filter matrix of the densities.
        /// </summary>
        void resetDensityMatrix(OptiParameters oParam, bool dispose, Performance perf)
        {
            // The dispose flag is false when the old matrix is null or already disposed, avoiding
            // a second release.
            if (dispose && densityFilterMatrix != null)
            {
                densityFilterMatrix.Dispose();
            }
            // The relation matrix is built on the host at the current radius and then uploaded.
            densityFilterMatrix = new SparseMatrixGPU<float>(model.Elements.Geometry.RelationMatrix((float)oParam.GetCurrentDensityFilterRadius(this.OptIter)));
            this.model.Perf.Memory.DensityFilterMemory = densityFilterMatrix.GetDeviceMemory();
            perf.AddEvent("Density Filter data update");
        }

        /// <summary>
        /// Updates the filter matrix of the sensitivities.
        /// </summary>
        void resetSensitivityMatrix(OptiParameters oParam, bool dispose, Performance perf)
        {
            if (dispose && sensitivityFilterMatrix != null)
            {
                sensitivityFilterMatrix.Dispose();
            }
            sensitivityFilterMatrix = new SparseMatrixGPU<float>(model.Elements.Geometry.RelationMatrix((float)oParam.GetCurrentSensitivityFilterRadius(this.OptIter)));
            this.model.Perf.Memory.SensitivityFilterMemory = sensitivityFilterMatrix.GetDeviceMemory();
            perf.AddEvent("Sensitivity Filter data update");
        }

        /// <summary>
        /// Updates the matricx of density filter based on the Optimus parameters.
        /// </summary>
        void densityFilterMatrixUpdate(OptiParameters oParam)
        {
            if (oParam.IsNoneDensityFilter)
            {
                if (densityFilterMatrix != null)
                {
                    densityFilterMatrix.Dispose();
                    densityFilterMatrix = null;
                }
                this.model.Perf.Memory.DensityFilterMemory = 0;
                return;
            }
            // Built from the range start onward, as the sensitivity matrix below.
            if (this.OptIter >= oParam.IterationRange.T0)
            {
                if (densityFilterMatrix == null || densityFilterMatrix.IsDisposed)
                {
                    resetDensityMatrix(oParam, false, this.Perf);             
                }
                else if (parameters.DensityFilterRadiusRange != oParam.DensityFilterRadiusRange)
                {
                    resetDensityMatrix(oParam, true, this.Perf);
                }
            }
        }

        /// <summary>
        /// Updates the matricx of sensitivity filter based on the Optimus parameters.
        /// </summary>
        void sensitivityFilterMatrixUpdate(OptiParameters oParam)
        {
            if (oParam.IsNoneSensitivityFilter)
            {
                if (sensitivityFilterMatrix != null)
                {
                    sensitivityFilterMatrix.Dispose();
                    sensitivityFilterMatrix = null;
                }
                this.model.Perf.Memory.SensitivityFilterMemory = 0;
                return;
            }
            // Built from the range start onward, including the start itself.
            if (this.OptIter >= oParam.IterationRange.T0)
            {
                if (sensitivityFilterMatrix == null || sensitivityFilterMatrix.IsDisposed)
                {
                    resetSensitivityMatrix(oParam, false, this.Perf);
                }
                else if (parameters.SensitivityFilterRadiusRange  != oParam.SensitivityFilterRadiusRange)
                {
                    resetSensitivityMatrix(oParam, true, this.Perf);
                }
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Update all common Optimus parameters and the model. This function should be used when parameters had been changed between iterations.
        /// </summary>
        public override void UpdateParameters(OptiParameters oParam)
        {
            generalPerf.ResumeAll();
            generalPerf.RestartPartial();
            this.densityFilterMatrixUpdate(oParam);
            this.sensitivityFilterMatrixUpdate(oParam);
            generalPerf.PausePartial();
            base.UpdateParameters(oParam);
            this.ComputTargetVolume(this.model.Elements.Geometry.TotalVolume);
            generalPerf.PauseAll();
        }

        /// <summary>
        /// Setups Optimus with the given parameters.
        /// </summary>
        public override void Setup(Solver.SolverType sType, Solver.SolverParameters sParam, OptiParameters oParam)
        {
            generalPerf = new Performance("Optimus");
            generalPerf.Memory = model.Perf.Memory;
            generalPerf.StartMeasuring();
            
            // Frees device memory from any earlier setup before new matrices are made; disposed
            // matrices are rebuilt through the IsDisposed checks.
            this.Dispose();
            this.Reset();

            this.densityFilterMatrixUpdate(oParam);
            this.sensitivityFilterMatrixUpdate(oParam);

            base.UpdateParameters(oParam);

            this.ComputTargetVolume(this.model.Elements.Geometry.TotalVolume);

            this.solver.Setup(sType,sParam);
            generalPerf.SolverStat = this.solver.Perf.SolverStat;
            generalPerf.AddEvent(this.solver.GetSolverType + " Solver setup");
            generalPerf.PauseAll();
        }

        /// <summary>
        /// Returns the solver type.
        /// </summary>
        public override Solver.SolverType GetSolverType()
        {
            return this.solver.GetSolverType;
        }

        /// <summary>
        /// Applies full optimisation process.
        /// </summary>
        public override void Optimise()
        {
            generalPerf.ResumeAll();
            while (OptimisationStep()) ;
            generalPerf.StopAll();
            generalPerf.SetTitle("Optimus - Optimisation process done in: " + this.OptIter + " Iterations");

            // Results live on the device until copied; host arrays are stale until this runs.
            model.CopyDataToHost(true, true, true);
        }

        /// <summary>
        /// Applies one optimisation step. This function should be used when one wants a preview function befour finishing the full optimisation.
        /// </summary>
        public override bool OptimiseWithPreview()
        {
            generalPerf.ResumeAll();
            var b = OptimisationStep();
            generalPerf.PauseAll();
            if (b)
            {
                // Host copy after every completed step so a preview shows current densities.
                model.CopyDataToHost(true, true, true);
            }
            else
            {
                generalPerf.StopAll();
                generalPerf.SetTitle("Optimus - Optimisation process done in: " + this.OptIter + " Iterations");
            }
            return b;
        }

        /// <summary>
        /// Clean all GPU allocations.
        /// </summary>
        public override void Dispose()
        {
            // Assumes the solver exists; the constructor always creates it.
            solver.Dispose();
            if (sensitivityFilterMatrix != null)
            {
                sensitivityFilterMatrix.Dispose();
            }
            if (densityFilterMatrix != null)
            {
                densityFilterMatrix.Dispose();
            }
        }

        #endregion

        #region optimisation


        bool OptimisationStep()
        {
            bool optStepDone = false;

            if (this.OptIter < this.parameters.GetMaxIterations)
            {
                Performance iterPerf = new Performance(this.OptIter + ": Optimisation Iteration");
                iterPerf.StartMeasuring();

                solver.Solve(this.OptIter, this.parameters.GetCurrentPenalisation(this.OptIter));
                // Returns before recording the compliance, as on the CPU path.
                if (solver.Iterator <= 1) return false;
                iterPerf.AddSolverEvent("Solved by", solver.Iterator);

                CoreGPU.Compliance(model, parameters.GetCurrentPenalisation(OptIter));
                iterPerf.AddEvent("Compliance and Sensitivity computation");

                double compliance = CoreGPU.Reduction(model.Elements.d_Compliance);
                iterPerf.AddEvent("Model Compliance computation");

                this.AddCompliance(compliance);


                if (KeepOptimising())
                {
                    // Do not update after the last iteration.
                    if (this.parameters.UseGrayScaleFiltering && this.OptIter >= this.parameters.GrayScaleStartingIteration)
                    {
                        this.qFactor = Math.Min(this.qFactor* this.parameters.GrayScaleFactor, 2);
                    }

                    if (this.OptIter % this.parameters.HeavisideStep == 0f && !this.parameters.IsHeavisideNone)
                    {
                        this.betaFactor += this.betaFactor;
                    }

                    // The density filter matrix must bee recreated when the filter radius is continuous, and built
                    // when a range start above 0 left it unbuilt at Setup.
                    if (!this.parameters.IsNoneDensityFilter && (this.parameters.IsDensityContinuation || densityFilterMatrix == null))
                    {
                        if (this.OptIter > this.parameters.IterationRange.T0)
                        {
                            // Old device matrix is released before every rebuild on a continuous
                            // radius range.
                            resetDensityMatrix(this.parameters, true, iterPerf);
                        }
                    }

                    if (!this.parameters.IsNoneSensitivityFilter)
                    {
                        if (this.OptIter > this.parameters.IterationRange.T0)
                        {
                            // The sensitivity filter matrix must bee recreated when the filter radius is continuous, and
                            // built when a range start above 0 left it unbuilt at Setup.
                            if (this.parameters.IsSensitivityContinuation || sensitivityFilterMatrix == null)
                            {
                                resetSensitivityMatrix(this.parameters, true, iterPerf); 
                            }

                            if (!this.parameters.IsNoneDensityFilter)
                            {
                                CoreGPU.Filter.WeightedSelf(this.parameters.SensitivityyFilterType, this.model, this.model.Elements.d_Sensitivity, this.sensitivityFilterMatrix, (float)this.parameters.GetCurrentSensitivityFilterRadius(this.OptIter));
                            }
                            else
                            {
                                //Additional self filter
                                CoreGPU.Filter.AdditionalyWeightedSelf(this.parameters.SensitivityyFilterType, this.model, this.model.Elements.d_Sensitivity,this.model.Elements.d_Density, this.sensitivityFilterMatrix, (float)this.parameters.GetCurrentSensitivityFilterRadius(this.OptIter));
                            }
                            iterPerf.AddEvent("Sensitivity filtering application");
                        }
                    }
                   
                    // Compute densities.
                    OC.Update(this.model, (float)this.TargetVolume, (float)qFactor, this.parameters.DensityFilterType, (float)this.parameters.GetCurrentDensityFilterRadius(this.OptIter), densityFilterMatrix);
                    iterPerf.AddEvent("Densities update");

                    // Applied once after the OC update, with betaFactor doubled on every
                    // HeavisideStep-th iteration above.
                    if (this.parameters.HeavisideType == HeavisideProjection.Up)
                    {
                        CoreGPU.Filter.DensityHeavisideUpSelfFilter(this.model, betaFactor);
                    }

                    this.OptIter++;
                    optStepDone = true;
                }

                iterPerf.StopAll();
                generalPerf.AddSubPerf(iterPerf);
            }

            
            return optStepDone;
        }

        /// <summary>
        /// Optimality Criteria
        /// </summary>
        protected static class OC
        {
            public static void Update(
                ModelGPU model,
                float targetVolume,
                float q,
                FilteringType densFilterTyp,
                float filterRadius,
                SparseMatrixGPU<float> relationMatrix)
            {
                float MinDens = 1E-5F;    // minimum allowable densities
                int MaxBisectionSteps = 2000; // maximum number of loop fo the Bisection algorithm
                float OCTol = 1E-3F;     // convergece tolerance for the OC

                // Initialise bisection algorithm
                int iterator = 0;
                float upperLim = 1E9F;
                float lowerLim = 0.0F;

                // Device buffer made per call and released at the end; an exception inside the
                // loop would leave it allocated.
                CudaDeviceVariable<float> newDens = new CudaDeviceVariable<float>(model.Elements.Count);

                // Bisection algorithm to find for our optimality conditions
                while (((upperLim - lowerLim) / (lowerLim + upperLim) > OCTol) && (iterator < MaxBisectionSteps))
                {
                    iterator += 1;
                    float MidLim = 0.5F * (upperLim + lowerLim);

                    // OC.
                    CoreGPU.OptimalityCriteriaUpdate(model, newDens, MinDens, MidLim, 0.2F, q);

                    // Filtering.
                    if (densFilterTyp != FilteringType.None && relationMatrix != null)
                    {
                        // Filtered result goes to d_PhysicalDensity; without a filter, or before
                        // the range start builds its matrix, the raw candidates are copied so the
                        // volume check always sees the current candidates.
                        CoreGPU.Filter.Weighted(densFilterTyp, model, model.Elements.d_PhysicalDensity, newDens, relationMatrix, filterRadius);
                    }
                    else
                    {
                        model.Elements.d_PhysicalDensity.CopyToDevice(newDens);
                    }

                    // Same volume test as the CPU path, in single precision with the uniform
                    // element volume.
                    if (CoreGPU.Reduction(model.Elements.d_PhysicalDensity)  * model.Elements.Geometry.VolumeSingle > targetVolume) { lowerLim = MidLim; } else { upperLim = MidLim; }
                }

                // Density takes the unfiltered candidates of the last bisection step.
                model.Elements.d_Density.CopyToDevice(newDens);

                newDens.Dispose();
                // Fixed densities are only applied when the model defines them on the device.
                if (model.BoundaryProperties.d_FixedDensities != null)
                {
                    CoreGPU.FixedDensityUpdate(model);
                }
            }

        }
        #endregion

    }
}
