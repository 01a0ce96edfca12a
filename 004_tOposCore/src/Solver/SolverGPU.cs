/*
 * Runs the same conjugate-gradient solve as the CPU solver on a CUDA device in single precision,
 * through the BLAS and sparse handles exposed by CoreGPU. Setup picks MatrixFree or PreAssembly
 * and, for PreAssembly, allocates the CSR matrix K in device memory. Each solve allocates its own
 * device work vectors, keeps the solution in model.Nodes.d_Deflection and frees the vectors before
 * returning. The parameterless Solve also computes compliance, copies results to the host and, in
 * PreAssembly mode, releases K, while the optimization overload leaves data on the device and
 * keeps K. Per-iteration timings and the residual history go into the static stat, which each run
 * replaces.
 */
using System;
using ManagedCuda;
using ManagedCuda.BasicTypes;
using ManagedCuda.CudaBlas;
using ManagedCuda.CudaSparse;
using tOposCore.Model;
using tOposCore.Utilities;

namespace tOposCore
{ 
    namespace Solver
    {  
        public class SolverGPU : SolverBase
        {
            ModelGPU model;
            /// <summary>
            /// Device-resident CSR stiffness, used only in PreAssembly mode. Its device buffers are
            /// owned here and released by Dispose.
            /// </summary>
            SparseMatrixGPU<float> K;

            public SolverGPU(ModelGPU _model)
            {
                model = _model;
                this.maxIteration = 3000;
                // Defaults that hold until Setup overrides them from SolverParameters.
                this.tolerance = 1E-3f;
            }

            public override void Setup(SolverType sType, SolverParameters sParam)
            {
                if (sType.IsAutoSolver())
                {
                    this.solverType = model.Perf.Memory.SolverChoise();
                }
                else
                {
                    this.solverType = sType;
                }

                Perf = new Performance(string.Concat("Solver: ", solverType));
                this.Perf.Memory = model.Perf.Memory;
                Perf.StartMeasuring();

                // Only the PreAssembly setup allocates device memory, for K; the matrix-free setup
                // just stores the limits.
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

            public override void Solve()
            {
                switch (this.solverType)
                {
                    case SolverType.MatrixFree:
                        this.MatrixFree(0, 1.0f);
                        break;
                    case SolverType.PreAssembly:
                        this.PreAssemble(0, 1.0f);
                        // K's device memory is freed right after a stand-alone solve. PreAssemble
                        // never rebuilds K, so Setup must run again before another pre-assembled
                        // solve on this instance.
                        this.Dispose();
                        break;
                    default:
                        throw new NotImplementedException();
                }
                Perf.AddSolverEvent("Solved in", this.Iterator);

                // Compliance is computed on the device before the selected results are copied back
                // to the host arrays.
                CoreGPU.Compliance(model,1.0);
                Perf.AddEvent("Element Compliance and Sensitivity computation");

                model.CopyDataToHost(true, false, true);
                Perf.StopAll();

                Perf.SolverStat.Add(ConjugateGradient.stat);
            }

            /// <summary>
            /// Optimization overload that narrows the exponent to float, leaves results on the
            /// device and keeps K for the next call, which can then take the update path.
            /// </summary>
            public override void Solve(int optIter, double penalityExponent)
            {
                switch (this.solverType)
                {
                    case SolverType.MatrixFree:
                        this.MatrixFree(optIter, (float)penalityExponent);
                        break;
                    case SolverType.PreAssembly:
                        this.PreAssemble(optIter, (float)penalityExponent);
                        break;
                    default:
                        throw new NotImplementedException();
                }
                Perf.AddSolverEvent("Solved in", this.Iterator);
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
                // The row pointer comes from the host pattern; the values and column indexes are
                // device buffers sized to the nonzero count in its last entry.
                this.K = new SparseMatrixGPU<float>(model.Nodes.SparsePattern);
            }

            /// <summary>
            /// Internal PreAssemble solver implementation. Do Not use this method unless you have deep understanding of it.
            /// </summary>
            /// <param name="optIter">Iteration of optimalization by tOpos. Should be set to zero in normal situation.</param>
            void PreAssemble(int optIter, float pExp)
            {
                // Unlike the CPU path, optIter 0 does not allocate a new K; it relies on the one
                // made in Setup.
                if (optIter > 0 && this.K.Val == null)
                    throw new System.ArgumentException("Stiffness matrix K is not initialized");


                this.Iterator = ConjugateGradient.PreAssemble(model, this.K, optIter, this.maxIteration, this.tolerance, pExp);
                // Copies the final squared residual into the field behind the Rdot property.
                this.rdot = ConjugateGradient.Rdot;
            }

            void PreAssemble(int optIter, int maxIter, double solverTolerance, float pExp)
            {
                if (optIter > 0 && this.K.Val == null)
                    throw new System.ArgumentException("Stiffness matrix K is not initialized");


                this.Iterator = ConjugateGradient.PreAssemble(model, this.K, optIter, maxIter, solverTolerance, pExp);
                this.rdot = ConjugateGradient.Rdot;
            }

            void PreAssemble(int optIter, int maxIter, double solverTolerance, float pExp, bool copyToHost)
            {
                if (optIter > 0 && this.K.Val == null)
                    throw new System.ArgumentException("Stiffness matrix K is not initialized");


                this.Iterator = ConjugateGradient.PreAssemble(model, this.K, optIter, maxIter, solverTolerance, pExp);
                this.rdot = ConjugateGradient.Rdot;
                // Copies the device solution into the host deflection array only when asked.
                if (copyToHost) { model.Nodes.d_Deflection.CopyToHost(model.Nodes.Deflection); }
            }

            public override void Dispose()
            {
                // Only PreAssembly owns a K; in matrix-free mode there is nothing to release.
                if (this.solverType == SolverType.PreAssembly)
                    if(this.K != null)
                        this.K.Dispose();
            }

            void MatrixFreeSetup(int maxIter, double solverTolerance)
            {
                this.maxIteration = maxIter;
                this.tolerance = solverTolerance;
            }

            void MatrixFree(int optIter, float pExp)
            {
                this.Iterator = ConjugateGradient.MatrixFree(model, optIter, this.maxIteration, this.tolerance, pExp);
                this.rdot = ConjugateGradient.Rdot;
            }

            void MatrixFree(int optIter, int maxIter, double solverTolerance, float pExp, bool copyToHost)
            {
                this.Iterator = ConjugateGradient.MatrixFree(model, optIter, maxIter, solverTolerance, pExp);
                this.rdot = ConjugateGradient.Rdot;
                if (copyToHost) { model.Nodes.d_Deflection.CopyToHost(model.Nodes.Deflection); }
            }

            static class ConjugateGradient
            {
                /// <summary>
                /// Replaced at the start of every run. Besides operation timings, it records the
                /// squared residual after each iteration in RdotHistory.
                /// </summary>
                public static SolverStatistics stat = new SolverStatistics();

                public static double Rdot = 0.0;

                public static int MatrixFree(ModelGPU model, int optIter, int maxIter, double tolerance, float pExp)
                {
                    stat = new SolverStatistics();
                    int iterator = 0;

                    // Three work vectors of Dofs floats are allocated on the device for each run
                    // and disposed at its end.
                    CudaDeviceVariable<float> Q = new CudaDeviceVariable<float>(model.Nodes.Dofs);
                    CudaDeviceVariable<float> c = new CudaDeviceVariable<float>(model.Nodes.Dofs);
                    CudaDeviceVariable<float> r = new CudaDeviceVariable<float>(model.Nodes.Dofs);
                    // The load is copied from host to device into r, which becomes load - K·x0
                    // below.
                    r.CopyToDevice(model.Nodes.Load);

                    stat.Start();
                    if (optIter > 0)
                    {
                        // Scales a previous device solution up by Young's modulus to match the
                        // loop's iterate, which is divided by it again at the end.
                        CoreGPU.Blas.Scale(model.Mat.YoungSingle, model.Nodes.d_Deflection, 1);
                        CoreGPU.SmvMatrixFreev2(CoreGPU.Sparse, model, model.Nodes.d_Deflection, Q, pExp);
                        stat.AddMatVec();
                        CoreGPU.Blas.Axpy(-1.0f, Q, 1, r, 1);
                        stat.AddAxpy();
                    }
                    else
                    {
                        // With no previous guess, the deflection (zero after a reset) is x0.
                        CoreGPU.SmvMatrixFreev2(CoreGPU.Sparse, model, model.Nodes.d_Deflection, Q, pExp);
                        stat.AddMatVec();
                        CoreGPU.Blas.Axpy(-1.0f, Q, 1, r, 1);
                        stat.AddAxpy();
                    }

                    // Device-to-device copy: the first search direction equals the residual.
                    c.CopyToDevice(r);
                    // beta - r *transpone * r
                    var rdot = CoreGPU.Blas.Dot(r, 1, r, 1);
                    stat.AddDot();
                    // The loop ends once r·r is at most tolerance times its start value, or after
                    // maxIter + 1 iterations.
                    double tol = tolerance * rdot;
                    while (rdot > tol && iterator <= maxIter)
                    {
                        // Each iteration is timed on its own between Start and Stop.
                        stat.Start();
                        // Q = K * c
                        CoreGPU.SmvMatrixFreev2(CoreGPU.Sparse, model, c, Q, pExp);
                        stat.AddMatVec();
                        var alfa = CoreGPU.Blas.Dot(c, 1, Q, 1);
                        stat.AddDot();

                        // alpha = (r·r)/(c·K c); then x += alpha·c and r -= alpha·Q.
                        var alfaRes = rdot / alfa;
                        CoreGPU.Blas.Axpy(alfaRes, c, 1, model.Nodes.d_Deflection, 1);
                        stat.AddAxpy();

                        CoreGPU.Blas.Axpy(-1.0f * alfaRes, Q, 1, r, 1);
                        stat.AddAxpy();
                        var rdot_new = CoreGPU.Blas.Dot(r, 1, r, 1);
                        stat.AddDot();


                        // beta is the new r·r over the old one. c is scaled by beta and r is
                        // added, giving c = r + beta·c.
                        float res = rdot_new / rdot;
                        CoreGPU.Blas.Scale(res, c, 1);
                        stat.AddScale();

                        CoreGPU.Blas.Axpy(1.0f, r, 1, c, 1);
                        stat.AddAxpy();

                        stat.Stop();
                        rdot = rdot_new;
                        // One entry per iteration, holding the squared residual reached.
                        stat.RdotHistory.Add(rdot);
                        iterator++;
                    }
                    Rdot = rdot;
                    // The final rescale is timed separately from the loop.
                    stat.Start();
                    CoreGPU.Blas.Scale(1 / model.Mat.YoungSingle, model.Nodes.d_Deflection, 1);
                    stat.AddScale();
                    // The work vectors are released before returning, so repeated optimization
                    // solves do not build up device memory.
                    Q.Dispose();
                    r.Dispose();
                    c.Dispose();
                    return iterator;
                }

                public static int PreAssemble(ModelGPU model, SparseMatrixGPU<float> globalStiffnessMatrix, int optIter, int maxIter, double tolerance, float pExp)
                {
                    stat = new SolverStatistics();
                    int iterator = 0;

                    CudaDeviceVariable<float> Q = new CudaDeviceVariable<float>(model.Nodes.Dofs);
                    CudaDeviceVariable<float> c = new CudaDeviceVariable<float>(model.Nodes.Dofs);
                    CudaDeviceVariable<float> r = new CudaDeviceVariable<float>(model.Nodes.Dofs);
                    r.CopyToDevice(model.Nodes.Load);
                    stat.Start();
                    if (optIter > 0)
                    {
                        CoreGPU.Blas.Scale(model.Mat.YoungSingle, model.Nodes.d_Deflection, 1);
                        // Later optimization steps pass the existing device K to the updater
                        // rather than the full assembler.
                        CoreGPU.CsrUpdaterV2(CoreGPU.Sparse, model, globalStiffnessMatrix, pExp);
                        stat.AddAssembler();
                        // Computes r = -1·K·x0 + 1·r, giving load - K·x0 in one sparse call
                        // without Q.
                        CoreGPU.Sparse.Csrmv(cusparseOperation.NonTranspose, model.Nodes.Dofs, model.Nodes.Dofs, -1.0f, new CudaSparseMatrixDescriptor(), globalStiffnessMatrix.Val, globalStiffnessMatrix.RowPtr, globalStiffnessMatrix.ColInd, model.Nodes.d_Deflection, 1.0f, r);
                        stat.AddMatVec();
                    }
                    else
                    {
                        // The first step assembles K on the device with the given penalty
                        // exponent.
                        CoreGPU.CsrAssemblerV2(CoreGPU.Sparse, model, globalStiffnessMatrix, pExp);
                        stat.AddAssembler();
                        // The sign is flipped compared with the CPU path: Q = -K x0, so the
                        // following axpy with +1 gives r = b - K x0, the same start residual.
                        CoreGPU.Sparse.Csrmv(cusparseOperation.NonTranspose, model.Nodes.Dofs, model.Nodes.Dofs, -1.0f, new CudaSparseMatrixDescriptor(), globalStiffnessMatrix.Val, globalStiffnessMatrix.RowPtr, globalStiffnessMatrix.ColInd, model.Nodes.d_Deflection, 0.0f, Q);
                        stat.AddMatVec();
                        CoreGPU.Blas.Axpy(1.0f, Q, 1, r, 1);
                        stat.AddAxpy();
                    }

                    c.CopyToDevice(r);
                    // r0*r0
                    var rdot = CoreGPU.Blas.Dot(r, 1, r, 1);
                    stat.AddDot();
                    double tol = tolerance * rdot;
                    // Same loop as the matrix-free version; only Q = K·c uses the CSR arrays of
                    // globalStiffnessMatrix.
                    while (rdot > tol && iterator <= maxIter)
                    {
                        stat.Start();
                        // Q = K * c
                        CoreGPU.Sparse.Csrmv(cusparseOperation.NonTranspose, model.Nodes.Dofs, model.Nodes.Dofs, 1.0f, new CudaSparseMatrixDescriptor(), globalStiffnessMatrix.Val, globalStiffnessMatrix.RowPtr, globalStiffnessMatrix.ColInd, c, 0.0f, Q);
                        // Waits for the device so that the sparse product has finished before the
                        // mat-vec statistic is recorded.
                        CoreGPU.Ctx.Synchronize();
                        stat.AddMatVec();
                        var alfa = CoreGPU.Blas.Dot(c, 1, Q, 1);
                        stat.AddDot();
                        var alfaRes = rdot / alfa;
                        CoreGPU.Blas.Axpy(alfaRes, c, 1, model.Nodes.d_Deflection, 1);
                        stat.AddAxpy();
                        CoreGPU.Blas.Axpy(-1.0f * alfaRes, Q, 1, r, 1);
                        stat.AddAxpy();
                        var rdot_new = CoreGPU.Blas.Dot(r, 1, r, 1);
                        stat.AddDot();
                        float res = rdot_new / rdot;
                        CoreGPU.Blas.Scale(res, c, 1);
                        stat.AddScale();
                        CoreGPU.Blas.Axpy(1.0f, r, 1, c, 1);
                        stat.AddAxpy();
                        stat.Stop();
                        rdot = rdot_new;
                        stat.RdotHistory.Add(rdot);
                        iterator++;
                    }
                    Rdot = rdot;
                    stat.Start();
                    CoreGPU.Blas.Scale(1 / model.Mat.YoungSingle, model.Nodes.d_Deflection, 1);
                    stat.AddScale();
                    Q.Dispose();
                    r.Dispose();
                    c.Dispose();
                    // The returned count becomes Iterator on the calling SolverGPU.
                    return iterator;
                }
            }
        }
    }
}
