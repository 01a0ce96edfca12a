/*
 * Solves the model's linear system (stiffness times deflection equals load) on the CPU in double
 * precision with a conjugate-gradient loop that uses no preconditioner. In MatrixFree mode the
 * stiffness is applied element by element at each matrix-vector product; in PreAssembly mode it
 * goes through an assembled CSR matrix K. Setup fixes the mode, limits and K and must come before
 * Solve. Solve runs the loop, which updates model.Nodes.Deflection in place, and the parameterless
 * Solve also computes compliance and stops timing. The nested ConjugateGradient keeps its
 * statistics and final residual in static fields that each run replaces, so they describe only the
 * latest solve.
 */
using System;
using tOposCore.Model;
using tOposCore.Utilities;

namespace tOposCore
{
    namespace Solver
    {
        public class SolverCPU : SolverBase
        {
            /// <summary>
            /// Assembled stiffness in CSR form, used only in PreAssembly mode and built from the
            /// model's sparsity pattern.
            /// </summary>
            SparseMatrix<double> K;
            ModelCPU model;

            public SolverCPU(ModelCPU _model)
            {
                model = _model;
                // Defaults that hold until Setup replaces them with the given parameters; 1E-3f is
                // a float literal widened to double.
                this.maxIteration = 3000;
                this.tolerance = 1E-3f;
            }

            public override void Setup(SolverType sType, SolverParameters sParam)
            {
                if (sType.IsAutoSolver())
                {
                    // Auto hands the choice to the model's memory record, which returns the
                    // concrete mode.
                    this.solverType = model.Perf.Memory.SolverChoise();
                }
                else
                {
                    this.solverType = sType;
                }

                Perf = new Performance(string.Concat("Solver: ", solverType));
                // The solver's timer shares the model's memory record instead of keeping its own.
                this.Perf.Memory = model.Perf.Memory;
                Perf.StartMeasuring();

                switch (this.solverType)
                {
                    case SolverType.MatrixFree:
                        this.MatrixFreeSetup(sParam.MaxIterations, sParam.Tolerance);
                        break;
                    case SolverType.PreAssembly:
                        this.PreAssembleSetup(sParam.MaxIterations, sParam.Tolerance);
                        break;
                    default:
                        throw new NotImplementedException();
                }
                Perf.AddEvent("Setup solver");
            }


            /// <summary>
            /// Overload for the optimization loop. It does no compliance step and no timer stop, so
            /// it can be called repeatedly with a growing optIter and penalty exponent.
            /// </summary>
            public override void Solve(int optIter, double penalityExponent)
            {
                switch (this.solverType)
                {
                    case SolverType.MatrixFree:
                        this.MatrixFree(optIter, penalityExponent);
                        break;
                    case SolverType.PreAssembly:
                        this.PreAssemble(optIter, penalityExponent);
                        break;
                    default:
                        throw new NotImplementedException();
                }

                // stat is replaced at the start of every run, so it has to be read right after the
                // run it belongs to.
                Perf.SolverStat.Add(ConjugateGradient.stat);
            }

            /// <summary>
            /// Single analysis with optIter 0, which starts from the current deflection and, in
            /// PreAssembly mode, uses a fresh K, and with penalty exponent 1.0. It is followed by
            /// compliance and a final timer stop.
            /// </summary>
            public override void Solve()
            {
                switch (this.solverType)
                {
                    case SolverType.MatrixFree:
                        this.MatrixFree(0, 1.0);
                        break;
                    case SolverType.PreAssembly:
                        this.PreAssemble(0, 1.0);
                        break;
                    default:
                        throw new NotImplementedException();
                }
                Perf.AddSolverEvent("Solved in", this.Iterator);

                CoreCPU.Compliance(model, 1.0);
                Perf.AddEvent("Element Compliance and Sensitivity computation");
                Perf.StopAll();

                Perf.SolverStat.Add(ConjugateGradient.stat);
            }

            public override string ToString()
            {
                return base.ToString();
            }

            void PreAssembleSetup(int maxIter, double solverTolerance)
            {
                this.maxIteration = maxIter;
                this.tolerance = solverTolerance;
                // K takes the pattern's row pointer and gets value and column arrays sized to its
                // last entry, the nonzero count.
                this.K = new SparseMatrix<double>(model.Nodes.SparsePattern);
            }

            /// <summary>
            /// Internal PreAssemble solver implementation. Do Not use this method unless you have deep understanding of it.
            /// </summary>
            /// <param name="optIter">Iteration of optimalization by <c>TopOpt</c>. Should be set to zero in normal situation.</param>
            int PreAssemble(int optIter, double pExp)
            {
                // At optIter 0 a new K is built from the pattern so that the full assembler fills
                // it. Later iterations reuse the K from the previous call and only update it.
                if (optIter == 0) { this.K = new SparseMatrix<double>(model.Nodes.SparsePattern); }
                if (optIter > 0 && this.K.Val == null)
                    throw new System.ArgumentException("Stiffness matrix K is not initialized");


                this.Iterator = ConjugateGradient.PreAssemble(model, this.K, optIter, this.maxIteration, this.tolerance, pExp);
                return this.Iterator;
            }

            int PreAssemble(int optIter, int maxIter, double solverTolerance, double pExp)
            {
                if (optIter == 0) { this.K = new SparseMatrix<double>(model.Nodes.SparsePattern); }
                if (optIter > 0 && this.K.Val == null)
                    throw new System.ArgumentException("Stiffness matrix K is not initialized");


                this.Iterator = ConjugateGradient.PreAssemble(model, this.K, optIter, maxIter, solverTolerance, pExp);
                return this.Iterator;
            }

            void MatrixFreeSetup(int maxIter, double solverTolerance)
            {
                this.maxIteration = maxIter;
                this.tolerance = solverTolerance;
            }

            /// <summary>
            /// Runs Matrix free solver. Iteration is how many times is solver called. If it is dirty design, set iter to zero.
            /// </summary>
            int MatrixFree(int optIter, double pExp)
            {
                // Matrix-free mode keeps no matrix between calls, so only the current model state
                // and penalty exponent feed the product.
                this.Iterator = ConjugateGradient.MatrixFree(model, optIter, this.maxIteration, this.tolerance, pExp);

                return this.Iterator;
            }

            int MatrixFree(int optIter, int maxIter, double solverTolerance, double pExp)
            {
                this.Iterator = ConjugateGradient.MatrixFree(model, optIter, maxIter, solverTolerance, pExp);
                return this.Iterator;
            }

            public static class ConjugateGradient
            {

                /// <summary>
                /// Statistics of the latest run; each call replaces it with a new object before
                /// doing any work.
                /// </summary>
                public static SolverStatistics stat = new SolverStatistics();

                public static double Rdot = 0.0;

                public static int MatrixFree(ModelCPU model, int optIter, int maxIter, double tolerance, double pExp)
                {
                    stat = new SolverStatistics();
                    var iterator = 0;

                    double[] Q = new double[model.Nodes.Dofs];
                    double[] c = new double[model.Nodes.Dofs];
                    double[] r = new double[model.Nodes.Dofs];
                    model.Nodes.Load.CopyTo(r, 0);
                    stat.Start();
                    if (optIter > 0)
                    {
                        // Scales a previous solution back up by Young's modulus so that, as the
                        // start guess, it is on the same scale as the loop's iterate, which is
                        // divided by Young's modulus again at the end.
                        CoreCPU.Blas.Dscal(model.Mat.Young, model.Nodes.Deflection);
                        CoreCPU.Sparse.DmvMatrixFree(model, model.Nodes.Deflection, Q, pExp);
                        stat.AddMatVec();
                        // r = load - K·x0, the starting residual for the warm start.
                        CoreCPU.Blas.Daxpy(-1.0, Q, r);
                        stat.AddAxpy();
                    }
                    else
                    {
                        // With no previous guess, the deflection array (zero after a reset) is x0.
                        CoreCPU.Sparse.DmvMatrixFree(model, model.Nodes.Deflection, Q, pExp);
                        stat.AddMatVec();
                        CoreCPU.Blas.Daxpy(-1.0, Q, r);
                        stat.AddAxpy();
                    }
                    // The first search direction equals the residual.
                    r.CopyTo(c, 0);
                    // r *transpone * r
                    var rdot = CoreCPU.Blas.Ddot(r, r);
                    stat.AddDot();
                    // Relative stop: the loop ends once the squared residual norm is at most
                    // tolerance times its start value; with tolerance 1e-3 and a start of 50 it
                    // stops at 0.05. With a zero load and a zero start the start value is 0 and
                    // the loop never runs.
                    double tol = tolerance * rdot;
                    // The condition iterator <= maxIter allows up to maxIter + 1 iterations, for
                    // example 3001 for a limit of 3000.
                    while (rdot > tol && iterator <= maxIter)
                    {
                        // Q = K * c
                        CoreCPU.Sparse.DmvMatrixFree(model, c, Q, pExp);
                        stat.AddMatVec();
                        // Step length alpha = (r·r)/(c·K c).
                        double alfa = CoreCPU.Blas.Ddot(c, Q);
                        double alfaRes = rdot / alfa;
                        //vector x
                        CoreCPU.Blas.Daxpy(alfaRes, c, model.Nodes.Deflection);
                        stat.AddAxpy();
                        //vector r
                        CoreCPU.Blas.Daxpy(-1 * alfaRes, Q, r);
                        stat.AddAxpy();
                        double rdot_new;
                        rdot_new = CoreCPU.Blas.Ddot(r, r);
                        stat.AddDot();

                        // beta is the new squared residual over the old one. Scaling c by beta and
                        // then adding r gives the next direction, c = r + beta·c.
                        CoreCPU.Blas.Dscal(rdot_new / rdot, c);
                        stat.AddScale();

                        CoreCPU.Blas.Daxpy(1.0, r, c);
                        stat.AddAxpy();

                        rdot = rdot_new;
                        iterator++;
                    }
                    // Stored here so callers can read the final squared residual after the call
                    // returns.
                    Rdot = rdot;
                    // Divides the solution by Young's modulus before it is left in the model.
                    CoreCPU.Blas.Dscal(1 / model.Mat.Young, model.Nodes.Deflection);
                    stat.AddScale();

                    // The returned count is what SolverCPU stores in Iterator.
                    return iterator;
                }

                public static int PreAssemble(ModelCPU model, SparseMatrix<double> K, int optIter, int maxIter, double tolerance, double pExp)
                {
                    stat = new SolverStatistics();
                    var iterator = 0;

                    double[] Q = new double[model.Nodes.Dofs];
                    double[] c = new double[model.Nodes.Dofs];
                    double[] r = new double[model.Nodes.Dofs];
                    // copy load to residual - r0 = b (r0 = b-Ax0)
                    model.Nodes.Load.CopyTo(r, 0);
                    stat.Start();
                    if (optIter > 0)
                    {
                        CoreCPU.Blas.Dscal(model.Mat.Young, model.Nodes.Deflection);
                        // On later optimization steps the existing K is passed to the updater
                        // instead of being assembled from scratch.
                        CoreCPU.Sparse.DcsrUpdater(model, K, pExp);
                        stat.AddAssembler();
                        // One call forms r = -1·K·x0 + 1·r, which is load minus K·x0, without
                        // using Q.
                        CoreCPU.Sparse.Dcsrmv(-1.0, K, model.Nodes.Deflection, 1.0, r);
                        stat.AddMatVec();
                    }
                    else
                    {
                        // First solve: full assembly into the fresh K with the given penalty
                        // exponent.
                        CoreCPU.Sparse.DcsrAssembler(model, K, pExp);
                        stat.AddAssembler();
                        CoreCPU.Sparse.Dcsrmv(1.0, K, model.Nodes.Deflection, 0.0, Q);
                        stat.AddMatVec();
                        // r0 = b-Ax0
                        CoreCPU.Blas.Daxpy(-1.0, Q, r);
                        stat.AddAxpy();
                    }

                    r.CopyTo(c, 0);
                    // beta - r *transpone * r
                    var rdot = CoreCPU.Blas.Ddot(r, r);
                    stat.AddDot();
                    double tol = tolerance * rdot;
                    // Same stop rule and step sequence as the matrix-free loop; only the product Q
                    // = K·c uses the assembled CSR matrix.
                    while (rdot > tol && iterator <= maxIter)
                    {
                        // Q = K * c
                        CoreCPU.Sparse.Dcsrmv(1.0, K, c, 0.0, Q);
                        stat.AddMatVec();
                        double alfa = CoreCPU.Blas.Ddot(c, Q);
                        stat.AddDot();
                        double alfaRes = rdot / alfa;
                        //vector x
                        CoreCPU.Blas.Daxpy(alfaRes, c, model.Nodes.Deflection);
                        stat.AddAxpy();
                        //vector r
                        CoreCPU.Blas.Daxpy(-1 * alfaRes, Q, r);
                        stat.AddAxpy();
                        double rdot_new;
                        rdot_new = CoreCPU.Blas.Ddot(r, r);
                        stat.AddDot();

                        CoreCPU.Blas.Dscal(rdot_new / rdot, c);
                        stat.AddScale();

                        CoreCPU.Blas.Daxpy(1.0, r, c);
                        stat.AddAxpy();

                        rdot = rdot_new;
                        iterator++;
                    }
                    Rdot = rdot;
                    CoreCPU.Blas.Dscal(1 / model.Mat.Young, model.Nodes.Deflection);
                    stat.AddScale();
                    return iterator;
                }
            }
        }
    }
}
