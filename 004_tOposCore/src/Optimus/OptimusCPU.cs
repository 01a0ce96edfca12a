using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using tOposCore.Model;
using tOposCore.Utilities;

namespace tOposCore.Optimus
{
    /// <summary>
    /// CPU implementation of <see cref="OptimusBase">Optimus</see>.
    /// </summary>
    public class OptimusCPU : OptimusBase
    {

        #region private fields

        /// <summary>
        /// Solver bound to the same model in the constructor; Setup must run before Optimise or a
        /// step.
        /// </summary>
        Solver.SolverCPU solver;
        ModelCPU model;

        // Filter matrices.
        SparseMatrix<double> sensitivityFilterMatrix;
        /// <summary>
        /// Either matrix may be null: it is cleared when its filter type is None and is only built
        /// once OptIter reaches the start of the iteration range.
        /// </summary>
        SparseMatrix<double> densityFilterMatrix;

        #endregion

        /// <summary>Constructor</summary>
        public OptimusCPU(ModelCPU _model)
        {
            this.model = _model;
            this.solver = new Solver.SolverCPU(this.model);
        }


        #region private methods

        /// <summary>
        /// Updates the filter matrix of the densities.
        /// </summary>
        void resetDensityMatrix(OptiParameters oParam, Performance perf)
        {
            // The radius is taken at the current OptIter, so on a continuous radius range this
            // matrix holds only for that one iteration.
            densityFilterMatrix = model.Elements.Geometry.RelationMatrix(oParam.GetCurrentDensityFilterRadius(this.OptIter));
            this.model.Perf.Memory.DensityFilterMemory = densityFilterMatrix.GetMemory();
            perf.AddEvent("Density Filter data update");
        }

        /// <summary>
        /// Updates the filter matrix of the sensitivities.
        /// </summary>
        void resetSensitivityMatrix(OptiParameters oParam, Performance perf)
        {
            sensitivityFilterMatrix = model.Elements.Geometry.RelationMatrix(oParam.GetCurrentSensitivityFilterRadius(this.OptIter));
            this.model.Perf.Memory.SensitivityFilterMemory = sensitivityFilterMatrix.GetMemory();
            perf.AddEvent("Sensitivity Filter data update");
        }

        /// <summary>
        /// Updates the matricx of density filter based on the Optimus parameters.
        /// </summary>
        void densityFilterMatrixUpdate(OptiParameters oParam)
        {
            if (oParam.IsNoneDensityFilter)
            {
                densityFilterMatrix = null;
                this.model.Perf.Memory.DensityFilterMemory = 0;
                return;
            }
            // Before the range start no matrix is built; from it on, Setup included, it is.
            if (this.OptIter >= oParam.IterationRange.T0)
            {
                // Compared against the parameters still in use, so this must run before
                // base.UpdateParameters replaces them.
                if (densityFilterMatrix == null || this.parameters.DensityFilterRadiusRange != oParam.DensityFilterRadiusRange)
                {
                    resetDensityMatrix(oParam, this.Perf);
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
                sensitivityFilterMatrix = null;
                this.model.Perf.Memory.SensitivityFilterMemory = 0;
                return;
            }
            if (this.OptIter >= oParam.IterationRange.T0)
            {
                if (sensitivityFilterMatrix == null || this.parameters.SensitivityFilterRadiusRange != oParam.SensitivityFilterRadiusRange)
                {
                    resetSensitivityMatrix(oParam, this.Perf);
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
            // Filter updates run before the base update so they can compare the new radius ranges
            // with the old ones.
            this.densityFilterMatrixUpdate(oParam);
            this.sensitivityFilterMatrixUpdate(oParam);
            generalPerf.PausePartial();
            base.UpdateParameters(oParam);
            // Recomputed after the base update because the target volume uses the new
            // VolumeFraction.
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

            // Reset zeroes OptIter and the history before the filter updates read OptIter.
            this.Reset();

            this.densityFilterMatrixUpdate(oParam);
            this.sensitivityFilterMatrixUpdate(oParam);
            
            // Setup has no prior parameters to compare with; the filter updates above compared
            // against whatever was held before.
            base.UpdateParameters(oParam);

            this.ComputTargetVolume(this.model.Elements.Geometry.TotalVolume);

            this.solver.Setup(sType, sParam);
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
        }

        /// <summary>
        /// Applies one optimisation step. This function should be used when one wants a preview function befour finishing the full optimisation.
        /// </summary>
        public override bool OptimiseWithPreview()
        {
            generalPerf.ResumeAll();
            var b = OptimisationStep();
            generalPerf.PauseAll();
            if (!b)
            {
                // Stops the same Performance object as generalPerf, since Perf returns it.
                Perf.StopAll();
                generalPerf.SetTitle("Optimus - Optimisation process done in: " + this.OptIter + " Iterations");
            }
            return b;
        }

        #endregion

        #region optimisation

        bool OptimisationStep()
        {
            bool optStepDone = false;

            // Upper bound of the iteration range is the step cap; OptIter counts completed steps.
            if (this.OptIter < this.parameters.GetMaxIterations)
            {
                Performance iterPerf = new Performance(this.OptIter + ": Optimisation Iteration");
                iterPerf.StartMeasuring();

                solver.Solve(this.OptIter, this.parameters.GetCurrentPenalisation(OptIter));
                // A solver iteration count of 0 or 1 ends the process without recording a
                // compliance, so the step counts as not done.
                if (solver.Iterator <= 1) return false;
                iterPerf.AddSolverEvent("Solved by", solver.Iterator);

                // Fills per-element compliance and sensitivity with the penalisation mapped from
                // the current iteration.
                CoreCPU.Compliance(this.model, parameters.GetCurrentPenalisation(OptIter));
                iterPerf.AddEvent("Compliance and Sensitivity computation");

                double compliance = CoreCPU.Reduction(model.Elements.Compliance);
                iterPerf.AddEvent("Model Compliance computation");

                // History is appended before the convergence test, which compares the last two
                // entries.
                this.AddCompliance(compliance);

                // Stops once the compliance change falls below Change; the first step is always
                // compared with the 1E10 seed, so it continues for any finite compliance.
                if (KeepOptimising())
                {
                    // Do not update after the last iteration.
                    if (this.parameters.UseGrayScaleFiltering && this.OptIter >= this.parameters.GrayScaleStartingIteration)
                    {
                        // q grows geometrically and is capped at 2; with factor 1.01 from 1 it
                        // takes about 70 growing steps to reach the cap.
                        this.qFactor = Math.Min(this.qFactor * this.parameters.GrayScaleFactor, 2);
                    }

                    // betaFactor doubles on each multiple of HeavisideStep, including iteration 0,
                    // while a Heaviside projection is chosen; on CPU betaFactor is not read
                    // further.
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
                            // Rebuilt every step on a continuous range since the mapped radius
                            // changes with OptIter.
                            resetDensityMatrix(this.parameters, iterPerf);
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
                                resetSensitivityMatrix(this.parameters, iterPerf);
                            }

                            if (!this.parameters.IsNoneDensityFilter)
                            {
                                // Plain self-weighted filtering when a density filter is also in
                                // use.
                                CoreCPU.Filter.WeightedSelf(this.parameters.SensitivityyFilterType, this.model, this.model.Elements.Sensitivity, this.sensitivityFilterMatrix, this.parameters.GetCurrentSensitivityFilterRadius(this.OptIter));
                            }
                            else
                            {
                                //Additional self filter
                                CoreCPU.Filter.AdditionalyWeightedSelf(this.parameters.SensitivityyFilterType, this.model, this.model.Elements.Sensitivity, this.model.Elements.Density, this.sensitivityFilterMatrix, this.parameters.GetCurrentSensitivityFilterRadius(this.OptIter));
                            }
                            // Sensitivities are left unfiltered up to the range start.
                            iterPerf.AddEvent("Sensitivity filtering application");
                        }
                    }

                    // Compute densities.
                    OC.Update(this.model, this.TargetVolume, qFactor, this.parameters.DensityFilterType, this.parameters.GetCurrentDensityFilterRadius(this.OptIter), densityFilterMatrix);
                    iterPerf.AddEvent("Densities update");
                
                    // OptIter advances only on a completed step, so the final title counts updated
                    // steps.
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
            /// <summary>
            /// Finds by bisection the Lagrange multiplier whose density field meets targetVolume,
            /// then writes Density and applies fixed densities.
            /// </summary>
            public static void Update(
                ModelCPU model,
                double targetVolume,
                double q,
                FilteringType densFilterTyp,
                double filterRadius,
                SparseMatrix<double> relationMatrix)
            {
                Double MinDens = 1E-5;    // minimum allowable densities
                int MaxBisectionSteps = 2000; // maximum number of loop fo the Bisection algorithm
                double OCTol = 1E-3;     // convergece tolerance for the OC

                // Initialise bisection algorithm
                int iterator = 0;
                // Bracket for the multiplier; the loop stops when the relative width
                // (upper-lower)/(upper+lower) drops to 1E-3 or after 2000 halvings.
                double upperLim = 1E9;
                double lowerLim = 0.0;

                double[] NewDens = new double[model.Elements.Count];

                // Bisection algorithm to find for our optimality conditions
                while (((upperLim - lowerLim) / (lowerLim + upperLim) > OCTol) && (iterator < MaxBisectionSteps))
                {
                    iterator += 1;
                    double MidLim = 0.5 * (upperLim + lowerLim);

                    // OC.
                    Parallel.For(0, model.Elements.Count, thread =>
                    {
                        // Only negative sensitivities give a positive driver; non-negative ones
                        // yield zero and drive the density toward the move limit or MinDens.
                        double deltaSens = Math.Max(-1 * model.Elements.Sensitivity[thread], 0);
                        // Candidate is density*(sqrt(-sens/volume/mid))^q, clamped to at most 0.2
                        // change per step, at most 1 and at least MinDens. E.g. density 0.5, ratio
                        // 4, q 1: 0.5*2=1.0, clamped to 0.7.
                        double newDens = Math.Max(MinDens, Math.Max(model.Elements.Density[thread] - 0.2, Math.Min(1.0, Math.Min(model.Elements.Density[thread] + 0.2, model.Elements.Density[thread] * Math.Pow(Math.Sqrt(deltaSens / model.Elements.Geometry.Volume / MidLim), q)))));
                        NewDens[thread] = newDens;

                    });

                    // Filtering.
                    if (densFilterTyp != FilteringType.None && relationMatrix != null)
                    {
                        // Filtered densities are written into PhysicalDensity; before the range
                        // start there is no matrix yet and the candidates are copied.
                        CoreCPU.Filter.Weighted(densFilterTyp, model, model.Elements.PhysicalDensity, NewDens, relationMatrix, filterRadius);
                    }
                    // Compute candidate dens.
                    else
                        NewDens.CopyTo(model.Elements.PhysicalDensity, 0);

                    // Total material is compared with the target assuming every element has the
                    // same volume; too much material raises the lower bound so the multiplier
                    // grows.
                    if (CoreCPU.Reduction(model.Elements.PhysicalDensity) * model.Elements.Geometry.Volume > targetVolume) { lowerLim = MidLim; } 
                    else { upperLim = MidLim; }
                }

                // Density takes the candidates of the last bisection step, not a value at the
                // final midpoint.
                NewDens.CopyTo(model.Elements.Density, 0);
                // Fixed densities are applied after the copy so they override the update.
                model.ApplyFixedDensities();
            }


        }
        #endregion
    }
}
