using System;
using System.Collections.Generic;
using tOposCore.Model;
using tOposCore.Utilities;

namespace tOposCore.Optimus
{
    /// <summary>
    /// Optimus is the optimisation module of tOpos, in charge of the compliance and sensitivity computation, the application of the optimality criteria,...
    /// OptimusBase represents an abstract base for the CPU, GPU or other heterogeneous based implementations of Optimus.ss.
    /// It provides the necessary function for ensuring future extensions. Like API in wrapped libraries.
    /// </summary>
    public abstract class OptimusBase
    {
        #region protected fields

        /// <summary>
        /// Replaced by a copy on each parameter update, so later edits to the caller's object have
        /// no effect.
        /// </summary>
        protected OptiParameters parameters;

        double targetVolume;
        /// <summary>
        /// Index 0 holds a 1E10 seed so the first convergence test has a predecessor; public reads
        /// skip it.
        /// </summary>
        List<double> compHistory;

        protected Performance generalPerf;

        protected double qFactor;
        /// <summary>
        /// Doubled in steps, so repeated doubling overflows int after about 30 doublings.
        /// </summary>
        protected int betaFactor;

        #endregion

        #region public properties

        /// <summary>The current iteration number.</summary>
        public int OptIter { get; set; }

        /// <summary>The change value between the last two iterations.</summary>
        public double Change
        {
            // This is the convergence threshold from the parameters, not a measured change.
            get => this.parameters.Change;
        }

        /// <summary>The resulting target volume.</summary>
        public double TargetVolume { get => targetVolume; }

        /// <summary>The Performance monitoring of the process.</summary>
        public Performance Perf
        {
            get => this.generalPerf;
        }

        #endregion

        #region abstract methods

        /// <summary>
        /// Setups Optimus with the given parameters.
        /// </summary>
        public abstract void Setup(Solver.SolverType sType, Solver.SolverParameters sParam, OptiParameters oParam);

        /// <summary>
        /// Returns the solver type.
        /// </summary>
        public abstract Solver.SolverType GetSolverType();

        /// <summary>
        /// Applies full optimisation process.
        /// </summary>
        public abstract void Optimise();

        /// <summary>
        /// Applies one optimisation step. This function should be used when one wants a preview function befour finishing the full optimisation.
        /// </summary>
        public abstract bool OptimiseWithPreview();

        #endregion

        #region static constructor

        /// <summary>
        /// Creates a new <see cref="OptimusBase"/> depending on the type of the given <see cref="ModelBase"/>.
        /// </summary>
        public static OptimusBase Create(ModelBase model)
        {
            // The model cast must match its platform; a mismatched type gives a null model and the
            // solver constructor receives null.
            switch (model.Platform)
            {
                case ModelPlatform.CPU:
                    return new OptimusCPU(model as ModelCPU);
                case ModelPlatform.GPU:
                    return new OptimusGPU(model as ModelGPU);
                default:
                    throw new NotImplementedException();
            }
        }

        #endregion

        #region constructor and destructor

        /// <summary>
        /// Initiates all variables, exepted the Model and Solver.
        /// </summary>
        protected OptimusBase()
        {
            this.parameters = new OptiParameters();
            this.qFactor = 1;
            this.betaFactor = 1;
            // Reset reads GetMaxIterations, so parameters must be assigned first.
            this.Reset();
        }

        /// <summary>
        /// Clean all GPU allocations.
        /// </summary>
        public virtual void Dispose()
        {

        }

        #endregion

        #region public methods

        /// <summary>
        /// Update all common Optimus parameters.
        /// </summary>
        public virtual void UpdateParameters(OptiParameters oParam)
        {
            this.parameters = new OptiParameters(oParam);
        }

        /// <summary>
        /// Prepares Optimus for a new optimisation, reseting varaibles used for optimisation.
        /// </summary>
        public void Reset()
        {
            this.OptIter = 0;
            // Capacity is max iterations plus one for the seed.
            compHistory = new List<double>(this.parameters.GetMaxIterations + 1);
            compHistory.Add(1E10);
            this.qFactor = 1;
            this.betaFactor = 1;
        }

        /// <remarks/>
        public override string ToString()
        {
            return "tOpos Optimus";
        }

        #endregion

        #region protected methods

        protected void ComputTargetVolume(double totalVolume)
        {
            // E.g. total volume 1000 with fraction 0.2 gives a target of 200.
            this.targetVolume = totalVolume * this.parameters.VolumeFraction;
        }

        

        protected bool KeepOptimising()
        {
            var last = compHistory.Count - 1;
            // Needs at least two entries; the seed guarantees this once one compliance has been
            // added.
            if (Math.Abs(compHistory[last - 1] - compHistory[last]) < this.parameters.Change)
            {
                return false;
            }
            else return true;
        }


        #endregion

        #region history methods

        protected void AddCompliance(double value)
        {
            this.compHistory.Add(value);
        }

        /// <summary>
        /// Returns the compliance history of the current optimisation process.
        /// </summary>
        public List<double> GetComplianceHistory()
        {
            // Skips the seed entry; empty when no compliance has been added.
            return compHistory.GetRange(1, compHistory.Count - 1);
        }

        /// <summary>
        /// Returns the last compliance result from the current optimisation process.
        /// </summary>
        public double GetLastCompliance()
        {
            // Returns the 1E10 seed when no step has recorded a compliance.
            return compHistory[compHistory.Count - 1];
        }

        #endregion

    }
}
