using System;
using Rhino.Geometry;
using tOposCore.Utilities;

namespace tOposCore.Optimus
{
    /// <summary>
    /// Contains all parameters that influence the Optimus process.
    /// </summary>
    public class OptiParameters
    {

        #region private fields

        Interval iterationRange;
        Interval penalizationRange;
        Interval sensitivityFilterRadiusRange;
        Interval densityFilterRadiusRange;

        #endregion

        #region public ctor

        /// <summary>
        /// Initialises setup.
        /// </summary>
        public OptiParameters()
        {
            this.SensitivityyFilterType = FilteringType.Linear;
            this.DensityFilterType      = FilteringType.None;
            this.HeavisideType          = HeavisideProjection.None;

            this.Change = 0.005;
            this.VolumeFraction = 0.2;

            // Penalisation rises from 2 to 3 across the default iteration range 0 to 10.
            this.penalizationRange            = new Interval(2F, 3F);
            this.iterationRange               = new Interval(0F, 10F);
            // Singleton radius ranges mean no continuation, so matrices are not rebuilt each step.
            this.densityFilterRadiusRange     = new Interval(1.5D, 1.5D);
            this.sensitivityFilterRadiusRange = new Interval(1.5D, 1.5D);

            this.UseGrayScaleFiltering = false;
            this.GrayScaleFactor = 1.01;
            this.GrayScaleStartingIteration = 15;

            this.HeavisideStep = 10;
        }

        /// <summary>
        /// Copy-Ctor from other <see cref="OptiParameters"/>.
        /// </summary>
        /// <param name="oParam">The other <see cref="OptiParameters"/>.</param>
        public OptiParameters(OptiParameters oParam)
        {
            this.SensitivityyFilterType = oParam.SensitivityyFilterType;
            this.DensityFilterType = oParam.DensityFilterType;
            this.HeavisideType = oParam.HeavisideType;

            this.Change = oParam.Change;
            this.VolumeFraction = oParam.VolumeFraction;

            // Interval is a value type, so these are independent copies.
            this.penalizationRange = oParam.penalizationRange;
            this.iterationRange = oParam.iterationRange;
            this.sensitivityFilterRadiusRange = oParam.sensitivityFilterRadiusRange;
            this.densityFilterRadiusRange = oParam.densityFilterRadiusRange;

            this.UseGrayScaleFiltering = oParam.UseGrayScaleFiltering;
            this.GrayScaleFactor = oParam.GrayScaleFactor;
            this.GrayScaleStartingIteration = oParam.GrayScaleStartingIteration;

            this.HeavisideStep = oParam.HeavisideStep;
        }

        #endregion

        #region public properties

        /// <summary>
        /// The target change between two consecutive optimisation. If lower optimisation stops.
        /// </summary>
        public double Change { get; set; }

        /// <summary>
        /// The volume fraction. The target ratio between struture and void.
        /// </summary>
        public double VolumeFraction { get; set; }

        /// <summary>
        /// The range of optimisation steps possible.
        /// </summary>
        public Interval IterationRange
        {
            get => iterationRange;
            set
            {
                // Both ends are truncated to int; the start is at least 0 and the end at least 1,
                // then swapped if reversed.
                this.iterationRange = new Interval(
                    Math.Max((int)value.T0, 0), 
                    Math.Max((int)value.T1, 1)
                    );
                this.iterationRange.MakeIncreasing();
            }
        }

        /// <summary>The maximal number of optimisation steps.</summary>
        public int GetMaxIterations { get => (int)iterationRange.T1; }

        /// <summary>More than one pentilization step needed is true.</summary>
        public bool IsPenalityContinuation
        {
            get
            {
                if (this.penalizationRange.IsSingleton) return false;
                else return true;
            }
        }

        /// <summary>
        /// The penalisation paramater for the optimisation.
        /// </summary>
        public Interval PenalisationRange
        {
            get => penalizationRange;
            set
            {
                // Both ends at least 1; unlike the radius ranges, no upper clamp and no
                // reordering.
                this.penalizationRange = new Interval(
                    Math.Max(value.T0, 1),
                    Math.Max(value.T1, 1));
            }
        }

        /// <summary>The type of sensitivity filtering.</summary>
        public FilteringType SensitivityyFilterType { get; set; }

        /// <summary>
        /// The range of sensivitivity filter radius.
        /// </summary>
        public Interval SensitivityFilterRadiusRange
        {
            get => sensitivityFilterRadiusRange;
            set 
            {
                this.sensitivityFilterRadiusRange = new Interval(
                    Math.Max(value.T0, 1),
                    Math.Max(Math.Min(value.T1, 5), 1)); 
            }
        }

        /// <summary>
        /// More than one sensitivity filter radius needed is true.
        /// </summary>
        public bool IsSensitivityContinuation
        {
            get
            {
                if (this.sensitivityFilterRadiusRange.IsSingleton) return false;
                else return true;
            }
        }

        /// <summary>Is no sensitivity filter used is true.</summary>
        public bool IsNoneSensitivityFilter { 
            get
            {
                if(this.SensitivityyFilterType == FilteringType.None) return true;
                else return false;
            }
        }

        /// <summary>Is linear sensitivity filter used is true.</summary>
        public bool IsLinearSensitivityFilter
        {
            get
            {
                if (this.SensitivityyFilterType == FilteringType.Linear) return true;
                else return false;
            }
        }

        /// <summary>Is gaussian sensitivity filter used is true.</summary>
        public bool IsGaussianSensitivityFilter
        {
            get
            {
                if (this.SensitivityyFilterType == FilteringType.Gaussian) return true;
                else return false;
            }
        }

        /// <summary>
        /// The type of density filtering.
        /// </summary>
        public FilteringType DensityFilterType { get; set; }

        /// <summary>
        /// The range of the density filter radius.
        /// </summary>
        public Interval DensityFilterRadiusRange
        {
            get => densityFilterRadiusRange;
            set
            {
                this.densityFilterRadiusRange = new Interval(
                    Math.Max(value.T0, 1),
                    Math.Max(Math.Min(value.T1, 5), 1));
            }
        }

        /// <summary>
        /// Is more than one density filter radius needed is true.
        /// </summary>
        public bool IsDensityContinuation
        {
            get
            {
                if (this.densityFilterRadiusRange.IsSingleton) return false;
                else return true;
            }
        }

        /// <summary>Is no density filter used is true.</summary>
        public bool IsNoneDensityFilter
        {
            get
            {
                if (this.DensityFilterType == FilteringType.None) return true;
                else return false;
            }
        }

        /// <summary>Is linear density filter used is true.</summary>
        public bool IsLinearDensityFilter
        {
            get
            {
                if (this.DensityFilterType == FilteringType.Linear) return true;
                else return false;
            }
        }

        /// <summary>Is gaussian density filter used is true.</summary>
        public bool IsGaussianDensityFilter
        {
            get
            {
                if (this.DensityFilterType == FilteringType.Gaussian) return true;
                else return false;
            }
        }

        /// <summary>
        /// Should gray scale filtering be applied.
        /// </summary>
        public bool UseGrayScaleFiltering  { get; set; }

        /// <summary>
        /// The factor used for the gray scale filtering.
        /// </summary>
        public double GrayScaleFactor { get; set; }

        /// <summary>
        /// The iteration number, when gray sclae filtering is to be used.
        /// </summary>
        public double GrayScaleStartingIteration { get; set; }

        /// <summary>
        /// The type of the heaviside projection.
        /// </summary>
        public HeavisideProjection HeavisideType { get; set; }

        /// <summary>
        /// Is no Heaviside Projection used is true.
        /// </summary>
        public bool IsHeavisideNone
        {
            get
            {
                if (this.HeavisideType == HeavisideProjection.None) return true;
                else return false;
            }
        }

        /// <summary>
        /// Is Heaviside projection up used is true.
        /// </summary>
        public bool IsHeavisideUp
        {
            get
            {
                if (this.HeavisideType == HeavisideProjection.Up) return true;
                else return false;
            }
        }

        /// <summary>
        /// Is Heaviside projection down used is true.
        /// </summary>
        public bool IsHeavisideDown
        {
            get
            {
                if (this.HeavisideType == HeavisideProjection.Down) return true;
                else return false;
            }
        }

        /// <summary>
        /// The iteration number, when Heaviside projection should be used.
        /// </summary>
        public double HeavisideStep { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Set the minimal parameters need for the optimisation.
        /// </summary>
        /// <param name="maxIterations">The maximal iteration number.</param>
        /// <param name="penalization">The penalisation.</param>
        /// <param name="volumeFraction">The resulting volume fraction.</param>
        public void SetBasicParams(int maxIterations, double penalization, double volumeFraction)
        {
            this.VolumeFraction = volumeFraction;
            // Bypasses the property setters, so none of their clamping or truncation applies here.
            this.iterationRange     = new Interval(0, maxIterations);
            this.penalizationRange  = new Interval(penalization, penalization);
        }

        /// <summary>
        /// Set the minimal parameters need for the optimisation.
        /// </summary>
        /// <param name="maxIterations">The max iteration number.</param>
        /// <param name="penalization">The penalisation.</param>
        /// <param name="volumeFraction">The resulting volume fraction.</param>
        public void SetBasicParams(Interval maxIterations, Interval penalization, double volumeFraction)
        {
            this.VolumeFraction     = volumeFraction;
            // Assigned without clamping or reordering.
            this.iterationRange     = maxIterations;
            this.penalizationRange  = penalization;
        }

        /// <summary>
        /// The penalisation value at the given iteration step.
        /// </summary>
        public double GetCurrentPenalisation(int iter)
        {
            // Maps the iteration from the iteration range onto the penalisation range, e.g.
            // iteration 5 of 0 to 10 on 2 to 3 gives 2.5, assuming Map interpolates linearly.
            return Utility.Map(iter, this.iterationRange, this.penalizationRange);
        }

        /// <summary>
        /// The density filter radius value at the given iteration step.
        /// </summary>
        public double GetCurrentDensityFilterRadius(int iter)
        {
            // On a singleton range this is a constant radius for every iteration.
            return Utility.Map(iter, this.iterationRange, this.densityFilterRadiusRange);
        }

        /// <summary>
        /// The sensitivity filter radius value at the given iteration step.
        /// </summary>
        public double GetCurrentSensitivityFilterRadius(int iter)
        {
            return Utility.Map(iter, this.iterationRange, this.sensitivityFilterRadiusRange);
        }

        /// <remarks/>
        public override string ToString()
        {
            return "tOpos OptiParameters";
        }

        #endregion

        
    }
}
