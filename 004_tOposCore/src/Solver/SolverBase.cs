/*
 * Decides how solvers are chosen and configured, through helpers that test a SolverType value, a
 * parameter holder with default limits, and an abstract base that builds a CPU or GPU solver from
 * the model's platform. A caller creates a solver with Create, calls Setup with a type and
 * parameters, and then calls Solve. The iteration count and final residual of the last solve are
 * then read through Iterator and Rdot.
 */
using System;
using tOposCore.Model;
using tOposCore.Utilities;

namespace tOposCore
{ 
    namespace Solver
    {
        public static class SolverTypeExtension
        {
            public static bool IsPreAssembleSolver(this SolverType sType)
            {
                if (sType == SolverType.PreAssembly)
                    return true;
                else
                    return false;
            }

            public static bool IsMatrixFreeSolver(this SolverType sType)
            {
                if (sType == SolverType.MatrixFree)
                    return true;
                else
                    return false;
            }

            public static bool IsAutoSolver(this SolverType sType)
            {
                if (sType == SolverType.Auto)
                    return true;
                else
                    return false;
            }
        }

        public class SolverParameters
        {
            public int MaxIterations { get; set; }
            public double Tolerance { get; set; }

            public SolverParameters()
            {
                // Defaults used when no limits are given: at most 4000 iterations, and a stop once
                // the squared residual falls to 0.001 of its starting value.
                MaxIterations = 4000;
                Tolerance = 0.001;
            }

            public SolverParameters(int MaxIter, double Tol)
            {
                MaxIterations = MaxIter;
                Tolerance = Tol;
            }

            public override string ToString()
            {
                return "tOpos SolverParameters";
            }
        }

        public abstract class SolverBase
        {
            protected SolverType solverType;
            /// <summary>
            /// Iteration count of the most recent conjugate-gradient run, set by the derived
            /// solvers after each solve.
            /// </summary>
            protected int iterator = 0;
            protected double rdot;
            protected double tolerance;
            protected int maxIteration;
            public Performance Perf;

            public int Iterator
            {
                get { return iterator; }
                set { iterator = value; }
            }

            public double Rdot { get { return rdot; } }

            public SolverType GetSolverType { get { return solverType; } }

            public abstract void Setup(SolverType sType, SolverParameters sParam);
            public abstract void Solve();
            public abstract void Solve(int optIter, double penalityExponent);

            public static SolverBase Create(ModelBase model)
            {
                switch (model.Platform)
                {
                    case ModelPlatform.CPU:
                        // The as casts yield null when the model object is not of the matching
                        // derived type, so Platform has to agree with the model's actual class.
                        return new SolverCPU(model as ModelCPU);
                    case ModelPlatform.GPU:
                        return new SolverGPU(model as ModelGPU);
                    default:
                        throw new NotImplementedException();
                }
            }

            public virtual void Dispose() { }

            public override string ToString()
            {
                return "tOpos Solver";
            }
        }
    }
}
