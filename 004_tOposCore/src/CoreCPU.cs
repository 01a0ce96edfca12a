using System;
using System.Collections.Generic;
using System.Linq;
using tOposCore.Model;
using tOposCore.Model.VoxelGrid;
using tOposCore.Solver;
using Parameters = tOposCore.Model.Parameters;
using System.Threading.Tasks;

namespace tOposCore
{
    /// <summary>
    /// Core, base computational class for CPU
    /// </summary>
    public static class CoreCPU
    {
        //==============================================================================================================
        // public functions NORMAL PRECISION
        //==============================================================================================================

        /// <summary>
        /// Reducing method based on LINQ functions (Auto)
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Summation result</returns>
        public static float Reduction(float[] vector)
        {
            // The float overload always uses the serial LINQ sum, whatever the length.
            return reductionLINQ(vector);
        }

        /// <summary>
        /// Reducing method with option to change reducing method
        /// </summary>
        /// <param name="rMode">Reducing mode</param>
        /// <param name="vector">Source vector</param>
        /// <returns>Summation result</returns>
        public static float Reduction(ReductionMode rMode, float[] vector)
        {
            switch (rMode)
            {
                case ReductionMode.Serial:
                    return reductionSerial(vector);
                case ReductionMode.Kahan:
                    return kahanSummation(vector);
                case ReductionMode.LINQ:
                    return reductionLINQ(vector);
                case ReductionMode.PLINQ:
                    return reductionPLINQ(vector);
                default:
                    // Any enum value not listed above fails loudly instead of returning a partial
                    // result.
                    throw new NotImplementedException("Not existing reduction mode");
            }
        }
        //==============================================================================================================
        // public functions HIGH PRECISION
        //==============================================================================================================

        /// <summary>
        /// Reducing method based on LINQ functions (Auto)
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Summation result</returns>
        public static double Reduction(double[] vector)
        {
            // Below 25000 entries the serial LINQ sum is used, because below that size the cost of
            // partitioning outweighs the gain. The parallel sum adds in a different order, so its
            // result can differ in the last bits.
            if (vector.Length < 25000)
            {
                return reductionLINQ(vector);
            }
            else
            {
                return reductionPLINQ(vector);
            }
        }

        /// <summary>
        /// Reducing method with option to change reducing method
        /// </summary>
        /// <param name="rMode">Reducing mode</param>
        /// <param name="vector">Source vector</param>
        /// <returns>Summation result</returns>
        public static double Reduction(ReductionMode rMode, double[] vector)
        {
            switch (rMode)
            {
                case ReductionMode.Serial:
                    return reductionSerial(vector);
                case ReductionMode.Kahan:
                    return kahanSummation(vector);
                case ReductionMode.LINQ:
                    return reductionLINQ(vector);
                case ReductionMode.PLINQ:
                    return reductionPLINQ(vector);
                default:
                    throw new NotImplementedException("Not existing reduction mode");
            }
        }

        //==============================================================================================================
        // private reducing methods NORMAL PRECISION
        //==============================================================================================================

        /// <summary>
        /// Serial reduction
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Summation result</returns>
        private static float reductionSerial(float[] vector)
        {
            float total_sum = 0;
            for (int element = 0; element < vector.Length; element++)
            {
                total_sum += vector[element];
            }
            return total_sum;
        }

        /// <summary>
        /// Serial reduction
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Summation result</returns>
        private static double reductionSerial(double[] vector)
        {
            double total_sum = 0;
            for (int element = 0; element < vector.Length; element++)
            {
                total_sum += vector[element];
            }
            return total_sum;

        }

        /// <summary>
        /// Kahan reduction algoritm 
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Summation result</returns>
        private static float kahanSummation(float[] vector)
        {
            float sum = 0f;
            float c = 0f;
            for (int element = 0; element < vector.Length; element++)
            {
                // In Kahan summation, c carries the low-order bits lost by the previous addition
                // and subtracts them back in. Reordering these four lines, or letting the compiler
                // fold them algebraically, would cancel the correction.
                float y = vector[element] - c;
                float t = sum + y;
                // (t - sum) recovers the part of y that was actually added, so subtracting y
                // leaves the negated rounding error.
                c = t - sum - y;
                sum = t;
            }
            return sum;
        }

        /// <summary>
        /// Kahan reduction algoritm 
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Summation result</returns>
        private static double kahanSummation(double[] vector)
        {
            double sum = 0.0;
            double c = 0.0;
            for (int element = 0; element < vector.Length; element++)
            {
                double y = vector[element] - c;
                double t = sum + y;
                c = t - sum - y;
                sum = t;
            }
            return sum;
        }
        
        /// <summary>
        /// LINQ implementation of reduction
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Sum of the values</returns>
        private static float reductionLINQ(float[] vector)
        {
            return vector.Sum();
        }

        /// <summary>
        /// LINQ implementation of reduction
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Sum of the values</returns>
        private static double reductionLINQ(double[] vector)
        {
            return vector.Sum();
        }

        /// <summary>
        /// PLINQ implementation of reduction
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Sum of the values</returns>
        private static float reductionPLINQ(float[] vector)
        {
            // PLINQ sums partitions independently and then combines them, so results are not
            // bit-identical to the serial order.
            return vector.AsParallel().Sum();
        }

        /// <summary>
        /// PLINQ implementation of reduction
        /// </summary>
        /// <param name="vector">Source vector</param>
        /// <returns>Sum of the values</returns>
        private static double reductionPLINQ(double[] vector)
        {
            return vector.AsParallel().Sum();
        }

        //==============================================================================================================
        // public function
        //==============================================================================================================

        /// <summary>
        /// Function for calculation element compliancy
        /// </summary>
        /// <param name="model">Model</param>
        /// <param name="pExp">SIMP Exponent</param>
        public static void Compliance(ModelCPU model, double pExp)
        {
            Parallel.For(0, model.Elements.Count,(int thread) =>{
                double[] uSerialized = new double[24];

                double density = model.Elements.PhysicalDensity[thread];
                // Element stiffness is scaled by SIMP: E = Emin + rho^p * (E0 - Emin). The element
                // compliance is E * u_e^T Ke u_e, where Ke is the unit-modulus 24x24 element
                // matrix.
                double k_e_e = Parameters.Material.Emin + Math.Pow(density, pExp) * (model.Mat.Young - Parameters.Material.Emin);

                // first order derivative of the k_e_e in respect of density,  
                double dK_e_e = pExp * Math.Pow(density, pExp - 1) * (model.Mat.Young - Parameters.Material.Emin);

                for (int node = 0; node < 8; node++)
                {
                    // NodeIdPerElement is stored node-major: the 8 corner nodes of an element sit
                    // Elements.Count entries apart.
                    int nodeId = model.Elements.Geometry.NodeIdPerElement[node * model.Elements.Count + thread];
                    for (int deflId = 0; deflId < 3; deflId++)
                    {
                        // 24 local degrees of freedom = 8 nodes x 3 displacement components. The
                        // order 3*node+deflId must match the row and column order of Ke.
                        uSerialized[3 * node + deflId] = model.Nodes.Deflection[3 * nodeId + deflId];
                    }
                }
                double c_e_Value = 0;

                // The quadratic form u^T Ke u is computed by a dense 24x24 product. Ke is stored
                // row-major.
                for (int i = 0; i < 24; i++)
                {
                    double k_Multipl = 0;
                    for (int j = 0; j < 24; j++)
                        k_Multipl += model.ElementStiffnessMatrix.Ke[24*i+j] * uSerialized[j];
                    c_e_Value += uSerialized[i] * k_Multipl;
                }

                model.Elements.Compliance[thread] = k_e_e * c_e_Value;
                // The sensitivity of compliance is -dE/drho * u^T Ke u, so it is never positive
                // when the derivative and the quadratic form are non-negative.
                model.Elements.Sensitivity[thread] = -1 * dK_e_e * c_e_Value;
            });
        }

        /// <summary>
        /// Function for calculation element compliancy
        /// </summary>
        /// <param name="model">Model</param>
        /// <param name="pExp">SIMP Exponent</param>
        public static void Compliance(ModelGPU model, double pExp)
        {
            // The GPU model holds its state on the device. Densities and deflections are pulled to
            // host arrays first, and the results are pushed back afterwards, so callers see them
            // on the device.
            model.Elements.d_PhysicalDensity.CopyToHost(model.Elements.PhysicalDensity);
            model.Nodes.d_Deflection.CopyToHost(model.Nodes.Deflection);

            Parallel.For(0, model.Elements.Count, (int thread) => {
                float[] uSerialized = new float[24];

                float density = model.Elements.PhysicalDensity[thread];
                float k_e_e = (float)(Parameters.Material.Emin + Math.Pow(density, pExp) * (model.Mat.YoungSingle - Parameters.Material.Emin));

                // first order derivative of the k_e_e in respect of density,  
                float dK_e_e = (float)(pExp * Math.Pow(density, pExp - 1) * (model.Mat.YoungSingle - Parameters.Material.Emin));

                for (int node = 0; node < 8; node++)
                {
                    int nodeId = model.Elements.Geometry.NodeIdPerElement[node * model.Elements.Count + thread];
                    for (int deflId = 0; deflId < 3; deflId++)
                    {
                        uSerialized[3 * node + deflId] = model.Nodes.Deflection[3 * nodeId + deflId];
                    }
                }
                float c_e_Value = 0;

                for (int i = 0; i < 24; i++)
                {
                    float k_Multipl = 0;
                    for (int j = 0; j < 24; j++)
                        k_Multipl += model.ElementStiffnessMatrix.KeSingle[24 * i + j] * uSerialized[j];
                    c_e_Value += uSerialized[i] * k_Multipl;
                }

                model.Elements.Compliance[thread] = k_e_e * c_e_Value;
                model.Elements.Sensitivity[thread] = -1f * dK_e_e * c_e_Value;
            });
            // Compliance and Sensitivity are copied back only after Parallel.For has completed
            // every element.
            model.Elements.d_Compliance.CopyToDevice(model.Elements.Compliance);
            model.Elements.d_Sensitivity.CopyToDevice(model.Elements.Sensitivity);
        }

        //==============================================================================================================
        // Filter
        //==============================================================================================================

        public class Filter
        {
            //==============================================================================================================
            // public functions

            /// <summary>
            /// Weighted filtering by previous values of the problem. This is implementation of Sigmund functions
            /// </summary>
            /// <param name="filterType">Type of the filter to be used</param>
            /// <param name="grid">Grid</param>
            /// <param name="targetVector">Target vector to be filtered</param>
            /// <param name="radius">Filterin width</param>
            public static void WeightedSelf(FilteringType filterType, Grid grid, float[] targetVector, float radius)
            {
                // The filter radius is converted from element units to length by the grid element
                // size. For example, radius 1.5 with size 2 gives 3.
                float filterVal = radius * grid.SizeFloat;
                float[] baseVector = new float[targetVector.Length];
                // A copy is taken because the filter writes into targetVector while other rows are
                // still reading neighbour values. Filtering in place would mix old and new values.
                targetVector.CopyTo(baseVector, 0);
                switch (filterType)
                {
                    case FilteringType.Linear:
                        linear(targetVector, baseVector, filterVal, grid.RelationMatrix(radius), targetVector.Length);
                        break;
                    case FilteringType.Gaussian:
                        // The Gaussian variant uses a third of the radius as its width parameter.
                        // The weights then fall to exp(-4.5), about 0.011, at the filter radius.
                        gaussian(targetVector, baseVector, filterVal / 3, grid.RelationMatrix(radius),targetVector.Length);
                        break;
                }
            }

            /// <summary>
            /// Weighted filtering by previous values of the problem. This is implementation of Sigmund functions
            /// </summary>
            /// <param name="filterType">Type of the filter to be used</param>
            /// <param name="grid">Grid</param>
            /// <param name="targetVector">Target vector to be filtered</param>
            /// <param name="radius">Filterin width</param>
            public static void WeightedSelf(FilteringType filterType, Grid grid, double[] targetVector, double radius)
            {
                double filterVal = radius * grid.SizeDouble;
                double[] baseVector = new double[targetVector.Length];
                targetVector.CopyTo(baseVector, 0);
                switch (filterType)
                {
                    case FilteringType.Linear:
                        linear(targetVector, baseVector, filterVal, grid.RelationMatrix(radius), targetVector.Length);
                        break;
                    case FilteringType.Gaussian:
                        gaussian(targetVector, baseVector, filterVal / 3, grid.RelationMatrix(radius),targetVector.Length);
                        break;
                }
            }

            /// <summary>
            /// Weighted filtering by previous values of the problem. This is implementation of Sigmund functions
            /// </summary>
            /// <param name="filterType">Type of the filter to be used</param>
            /// <param name="model">Model</param>
            /// <param name="targetVector">Target vector to be filtered</param>
            /// <param name="radius">Filterin width</param>
            public static void WeightedSelf(FilteringType filterType,ModelCPU model,double[] targetVector, double radius)
            {
                double filterVal = radius * model.Elements.Geometry.SizeDouble;
                double[] baseVector = new double[model.Elements.Count];
                targetVector.CopyTo(baseVector, 0);
                switch (filterType)
                {
                    case FilteringType.Linear:
                        linear(targetVector, baseVector, filterVal, model.Elements.Geometry.RelationMatrix(radius), model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        gaussian(targetVector, baseVector, filterVal / 3, model.Elements.Geometry.RelationMatrix(radius), model.Elements.Count);
                        break;
                }
            }

        /// <summary>
        /// Weighted filtering by previous values of the problem. This is implementation of Sigmund functions></summary>
        /// <param name="filterType">Type of the filter to be used</param>
        /// <param name="model">Model</param>
        /// <param name="targetVector">Target vector to be filtered</param>
        /// <param name="H">Sparse matrix with filter radius</param>
        public static void WeightedSelf(FilteringType filterType, ModelCPU model, double[] targetVector, SparseMatrix<double> H, double radius)
            {
                // With no filter matrix the vector is left unfiltered.
                if (H == null)
                    return;

                double filterVal = radius * model.Elements.Geometry.SizeDouble;
                double[] baseVector = new double[model.Elements.Count];
                targetVector.CopyTo(baseVector, 0);

                switch (filterType)
                {
                    case FilteringType.Linear:
                        linear(targetVector, baseVector, filterVal, H, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        gaussian(targetVector, baseVector, filterVal / 3, H, model.Elements.Count);
                        break;
                }
            }

            /// <summary>
            /// Weighted filtering by other vale (e.g. sensitivity versus compliance). This is implementation of Sigmund functions
            /// </summary>
            /// <param name="filterType">Type of the filter to be used</param>
            /// <param name="model">Model</param>
            /// <param name="targetVector">Target vector to be filtered</param>
            /// <param name="baseVector">Vector on wich filtering is based during filter</param>
            /// <param name="radius">Filterin width</param>
            public static void Weighted(FilteringType filterType, ModelCPU model, double[] targetVector, double[] baseVector, double radius)
            {
                double filterVal = radius * model.Elements.Geometry.SizeDouble;
                switch (filterType)
                {
                    case FilteringType.Linear:
                        linear(targetVector, baseVector, filterVal, model.Elements.Geometry.RelationMatrix(radius), model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        gaussian(targetVector, baseVector, filterVal / 3, model.Elements.Geometry.RelationMatrix(radius), model.Elements.Count);
                        break;
                }
            }

            /// <summary>
            /// Weighted filtering by other vale (e.g. sensitivity versus compliance). This is implementation of Sigmund functions
            /// </summary>
            /// <param name="filterType">Type of the filter to be used</param>
            /// <param name="model">Model</param>
            /// <param name="targetVector">Target vector to be filtered</param>
            /// <param name="baseVector">Vector on wich filtering is based during filter</param>
            /// <param name="H">Sparse matrix with filter radius</param>
            public static void Weighted(FilteringType filterType, ModelCPU model, double[] targetVector, double[] baseVector, SparseMatrix<double> H, double radius)
            {
                if (H == null)
                    return;

                double filterVal = radius * model.Elements.Geometry.SizeDouble;
                switch (filterType)
                {
                    case FilteringType.Linear:
                        linear(targetVector, baseVector, filterVal, H, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        gaussian(targetVector, baseVector, filterVal / 3, H, model.Elements.Count);
                        break;
                }
            }

            /// <summary>
            /// Weighted filtering by previous values of the problem. This is implementation of Sigmund functions></summary>
            /// <param name="filterType">Type of the filter to be used</param>
            /// <param name="model">Model</param>
            /// <param name="targetVector">Target vector to be filtered</param>
            /// <param name="additionalVector">Vector on wich filtering is based during filter - e.g. element density</param>
            /// <param name="radius">Filterin width</param>
            public static void AdditionalyWeightedSelf(FilteringType filterType, ModelCPU model, double[] targetVector, double[] additionalVector, double radius)
            {
                double filterVal = radius * model.Elements.Geometry.SizeDouble;
                double[] baseVector = new double[model.Elements.Count];
                targetVector.CopyTo(baseVector, 0);
                switch (filterType)
                {
                    case FilteringType.Linear:
                        weightedLinear(targetVector, baseVector, additionalVector, filterVal, model.Elements.Geometry.RelationMatrix(radius), model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        weightedGaussian(targetVector, baseVector, additionalVector, filterVal / 3, model.Elements.Geometry.RelationMatrix(radius), model.Elements.Count);
                        break;
                }
            }

            /// <summary>
            /// Weighted filtering by previous values of the problem. This is implementation of Sigmund functions></summary>
            /// <param name="filterType">Type of the filter to be used</param>
            /// <param name="model">Model</param>
            /// <param name="targetVector">Target vector to be filtered</param>
            /// <param name="H">Sparse matrix with filter radius</param>
            public static void AdditionalyWeightedSelf(FilteringType filterType, ModelCPU model, double[] targetVector, double[] additionalVector, SparseMatrix<double> H, double radius)
            {
                if (H == null)
                    return;

                double filterVal = radius * model.Elements.Geometry.SizeDouble;
                double[] baseVector = new double[model.Elements.Count];
                targetVector.CopyTo(baseVector, 0);

                switch (filterType)
                {
                    case FilteringType.Linear:
                        weightedLinear(targetVector, baseVector, additionalVector, filterVal, H, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        weightedGaussian(targetVector, baseVector, additionalVector, filterVal / 3, H, model.Elements.Count);
                        break;
                }
            }

            /// <summary>
            /// Weighted filtering by other value (e.g. sensitivity versus compliance) with additional dependent parameter (e.g. filtering compliance by element density). This is implementation of Sigmund functions
            /// </summary>
            /// <param name="filterType">Type of the filter to be used</param>
            /// <param name="model">Model</param>
            /// <param name="targetVector">Target vector to be filtered</param>
            /// <param name="baseVector">Vector on wich filtering is based during filter</param>
            /// <param name="additionalVector">Vector on wich filtering is based during filter - e.g. element density</param>
            /// <param name="radius">Filterin width</param>
            public static void AdditionalyWeighted(FilteringType filterType, ModelCPU model, double[] targetVector, double[] baseVector, double[] additionalVector, double radius)
            {
                double filterVal = radius * model.Elements.Geometry.SizeDouble;
                switch (filterType)
                {
                    case FilteringType.Linear:
                        weightedLinear(targetVector, baseVector, additionalVector, filterVal, model.Elements.Geometry.RelationMatrix(radius), model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        weightedGaussian(targetVector, baseVector, additionalVector, filterVal / 3, model.Elements.Geometry.RelationMatrix(radius), model.Elements.Count);
                        break;
                }
            }

            /// <summary>
            /// Weighted filtering by other value (e.g. sensitivity versus compliance) with additional dependent parameter (e.g. filtering compliance by element density). This is implementation of Sigmund functions
            /// </summary>
            /// <param name="filterType">Type of the filter to be used</param>
            /// <param name="model">Model</param>
            /// <param name="targetVector">Target vector to be filtered</param>
            /// <param name="baseVector">Vector on wich filtering is based during filter</param>
            /// <param name="additionalVector">Vector on wich filtering is based during filter - e.g. element density</param>
            /// <param name="radius">Filterin width</param>
            /// <param name="H">Sparse matrix with filter radius</param>
            public static void AdditionalyWeighted(FilteringType filterType, ModelCPU model, double[] targetVector, double[] baseVector, double[] additionalVector, SparseMatrix<double> H, double radius)
            {
                if (H == null)
                    return;

                double filterVal = radius * model.Elements.Geometry.SizeDouble;
                switch (filterType)
                {
                    case FilteringType.Linear:
                        weightedLinear(targetVector, baseVector, additionalVector, filterVal, H, model.Elements.Count);
                        break;
                    case FilteringType.Gaussian:
                        weightedGaussian(targetVector, baseVector, additionalVector, filterVal / 3, H, model.Elements.Count);
                        break;
                }
            }

            //==============================================================================================================
            // private functions

            private static void linear(float[] targetVector, float[] baseVector, float radius, SparseMatrix<float> H, int N)
            {
                Parallel.For(0, N, thread =>
                {
                    float valSum = 0;
                    float radSum = 0;
                    // H is in CSR form: the neighbours of row i occupy entries RowPtr[i] up to
                    // RowPtr[i+1], with ColInd holding the neighbour index.
                    for (int p = H.RowPtr[thread]; p < H.RowPtr[thread + 1]; p++)
                    {
                        // The weight is radius minus distance. H.Val is read as the distance
                        // between the element and its neighbour, so weights are positive only for
                        // neighbours closer than the radius.
                        float filterValue = linearFunction(H.Val[p], radius);
                        valSum += filterValue * baseVector[H.ColInd[p]];
                        radSum += filterValue;
                    }
                    // The result is a normalised weighted average. If every weight in a row is
                    // zero, for example when all distances equal the radius, it divides 0 by 0 and
                    // yields NaN.
                    targetVector[thread] = valSum / radSum;
                });
            }

            private static void linear(double[] targetVector, double[] baseVector, double radius, SparseMatrix<double> H, int N)
            {
                Parallel.For(0, N, thread =>
                {
                    double valSum = 0;
                    double radSum = 0;
                    for (int p = H.RowPtr[thread]; p < H.RowPtr[thread + 1]; p++)
                    {
                        double filterValue = linearFunction(H.Val[p], radius);
                        valSum += filterValue * baseVector[H.ColInd[p]];
                        radSum += filterValue;
                    }
                    targetVector[thread] = valSum / radSum;
                });
            }

            private static void gaussian(float[] targetVector, float[] baseVector, float variance, SparseMatrix<float> H, int N)
            {
                Parallel.For(0, N, index =>
                {
                    float valSum = 0;
                    float radSum = 0;
                    for (int p = H.RowPtr[index]; p < H.RowPtr[index + 1]; p++)
                    {
                        float filterValue = gaussianFunction(H.Val[p], variance);
                        valSum += filterValue * baseVector[H.ColInd[p]];
                        radSum += filterValue;
                    }
                    targetVector[index] = valSum / radSum;
                });
            }

            private static void gaussian(double[] targetVector, double[] baseVector, double variance, SparseMatrix<double> H, int N)
            {
                Parallel.For(0, N, index =>
                {
                    double valSum = 0;
                    double radSum = 0;
                    for (int p = H.RowPtr[index]; p < H.RowPtr[index + 1]; p++)
                    {
                        double filterValue = gaussianFunction(H.Val[p], variance);
                        valSum += filterValue * baseVector[H.ColInd[p]];
                        radSum += filterValue;
                    }
                    targetVector[index] = valSum/radSum;
                });
            }

            private static void weightedLinear(float[] targetVector, float[] baseVector, float[] additionalVector, float radius, SparseMatrix<float> H, int N)
            {
                Parallel.For(0, N, thread =>
                {
                    float valSum = 0;
                    float radSum = 0;
                    for (int p = H.RowPtr[thread]; p < H.RowPtr[thread + 1]; p++)
                    {
                        float filterValue = linearFunction(H.Val[p], radius);
                        int index = H.ColInd[p];
                        // Each neighbour contributes baseVector times its additionalVector value,
                        // for example sensitivity times density.
                        valSum += filterValue * baseVector[index] * additionalVector[index];
                        radSum += filterValue;
                    }
                    // This filters target*additional and then divides by the element's own
                    // additional value. The 0.001 floor keeps near-void elements from dividing by
                    // zero. For example, with an additional value of 0, the divisor uses 0.001.
                    targetVector[thread] = valSum / (Math.Max(0.001f, additionalVector[thread]) * radSum);
                });
            }

            private static void weightedLinear(double[] targetVector, double[] baseVector, double[] additionalVector, double radius, SparseMatrix<double> H, int N)
            {
                Parallel.For(0, N, thread =>
                {
                    double valSum = 0;
                    double radSum = 0;
                    for (int p = H.RowPtr[thread]; p < H.RowPtr[thread + 1]; p++)
                    {
                        double filterValue = linearFunction(H.Val[p], radius);
                        int index = H.ColInd[p];
                        valSum += filterValue * baseVector[index] * additionalVector[index];
                        radSum += filterValue;
                    }
                    targetVector[thread] = valSum / (Math.Max(0.001, additionalVector[thread]) * radSum);
                });
            }

            private static void weightedGaussian(float[] targetVector, float[] baseVector, float[] additionalVector, float variance, SparseMatrix<float> H, int N)
            {
                Parallel.For(0, N, index =>
                {
                    float valSum = 0;
                    float radSum = 0;
                    for (int p = H.RowPtr[index]; p < H.RowPtr[index + 1]; p++)
                    {
                        float filterValue = gaussianFunction(H.Val[p], variance);
                        int patchIndex = H.ColInd[p];
                        valSum += filterValue * baseVector[patchIndex] * additionalVector[patchIndex];
                        radSum += filterValue;
                    }
                    targetVector[index] = valSum / (Math.Max(0.001f, additionalVector[index]) * radSum);
                });
            }

            private static void weightedGaussian(double[] targetVector, double[] baseVector, double[] additionalVector, double variance, SparseMatrix<double> H, int N)
            {
                Parallel.For(0, N, index =>
                {
                    double valSum = 0;
                    double radSum = 0;
                    for (int p = H.RowPtr[index]; p < H.RowPtr[index + 1]; p++)
                    {
                        double filterValue = gaussianFunction(H.Val[p], variance);
                        int patchIndex = H.ColInd[p];
                        valSum += filterValue * baseVector[patchIndex] * additionalVector[patchIndex];
                        radSum += filterValue;
                    }
                    targetVector[index] = valSum / (Math.Max(0.001, additionalVector[index]) * radSum);
                });
            }

            //==============================================================================================================
            // Additional functionals
            private static float linearFunction(float x, float radius)
            {
                // The result is negative for distances beyond the radius, so H must only hold
                // neighbours inside the radius.
                return radius - Math.Abs(x);
            }

            private static double linearFunction(double x, double radius)
            {
                return (radius - Math.Abs(x));
            }

            private static float gaussianFunction(float x, float variance)
            {
                // The result is exp(-(d/sigma)^2 / 2). For example, d = sigma gives about 0.607.
                // It is never zero, so the normalising sum is positive for non-empty rows.
                return (float)(Math.Exp(-0.5f * Math.Pow((Math.Abs(x) / variance), 2)));
            }

            /// <summary>
            /// Gaussian function for filter
            /// </summary>
            /// <param name="x">Current distance of element from other element</param>
            /// <param name="variance">Variance [no calc inside]</param>
            /// <returns>Gaussian value</returns>
            private static double gaussianFunction(double x, double variance)
            {
                return (Math.Exp(-0.5 * Math.Pow((Math.Abs(x) / variance), 2)));
            }
        }

        //==============================================================================================================
        // Sparse
        //==============================================================================================================

    public static class Sparse
        {
            /// <summary>
            /// This is the SIMP interpolation E = Emin + rho^p * (Emax - Emin). For example, with
            /// rho = 0.5, p = 3, Emax = 1 and Emin = 1e-9, it gives about 0.125. rho = 0 still
            /// yields Emin, which keeps the matrix from becoming singular.
            /// </summary>
            private static double SIMP(double Emax, double density, double pExp)
            {
                return Parameters.Material.Emin + Math.Pow(density, pExp) * (Emax - Parameters.Material.Emin);
            }
            //==============================================================================================================
            // public functions


            public static double DmvMatrixFree(ModelCPU model, double[] x, double[] y, double pExp)
            {
                if (x.Length != y.Length)
                    throw new InvalidOperationException("Vectors are not equal");

                // The returned value is elapsed milliseconds, not a result. The product is written
                // into y.
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                Parallel.For(0, model.Nodes.Count, (int nodeId) =>
                {
                    int pos = 3 * nodeId;
                    // A supported node gets y = x on its three degrees of freedom, which matches
                    // the identity rows written by DcsrAssembler. Any change to the supported-row
                    // value must be made in both places.
                    if (model.Nodes.Geometry.AdjacentNodeId[13 * model.Nodes.Count + nodeId] == -1)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            y[pos + i] = 1 * x[pos + i]; // multiplying of penalised reaction of nodes
                        }
                    }
                    else
                    {
                        // y is cleared here because the loop below only accumulates. Each node
                        // writes only its own three entries of y while reading x freely, so x and
                        // y must be different arrays.
                        for (int i = 0; i < 3; i++)
                            y[pos + i] = 0;
                        for (int adjacentNodeId = 0; adjacentNodeId < 27; adjacentNodeId++)
                        {
                            int innerNodeId = model.Nodes.Geometry.AdjacentNodeId[adjacentNodeId * model.Nodes.Count + nodeId];
                            if (innerNodeId != -1)
                            {
                                // Constants.Ind slices the KeRe blocks by neighbour slot, and
                                // Constants.EleNodePtr gives, for each block, which of the node's
                                // 8 adjacent elements contributes it. KeRe stores one 3x3 block
                                // per ptrId, row-major, hence the offset ptrId*9 + 3*dim1 + dim2.
                                for (int ptrId = Constants.Ind[adjacentNodeId]; ptrId < Constants.Ind[adjacentNodeId + 1]; ptrId++)
                                {
                                    var eleId = model.Nodes.Geometry.AdjacentElementId[nodeId + Constants.EleNodePtr[ptrId] * model.Nodes.Count];
                                    if (eleId != -1)
                                    {
                                        // The stiffness matrix is never assembled here. Each
                                        // element block is scaled on the fly by its SIMP modulus,
                                        // so the result equals Dcsrmv on a matrix from
                                        // DcsrAssembler with the same pExp.
                                        double dynamicDensity = SIMP(Parameters.Material.YoungUnit, model.Elements.PhysicalDensity[eleId], pExp);
                                        for (int dim1 = 0; dim1 < 3; dim1++)
                                        {
                                            for (int dim2 = 0; dim2 < 3; dim2++)
                                            {
                                                y[pos + dim1] += model.ElementStiffnessMatrix.KeRe[ptrId * 9 + 3 * dim1 + dim2] * x[3 * innerNodeId + dim2] * dynamicDensity;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                });
                // This is the elapsed time of the whole parallel multiply.
                return sw.Elapsed.TotalMilliseconds;
            }


            /// <summary>
            /// Sparse matrix-vector multiplication 32-bit precission
            /// </summary>
            /// <param name="alfa">Alfa</param>
            /// <param name="A">Matrix in CSR storage format</param>
            /// <param name="x">Vector x</param>
            /// <param name="beta">Beta</param>
            /// <param name="y">Vector y</param>
            public static void Scsrmv(float alfa, SparseMatrix<float> A, float[] x, float beta, float[] y)
            {
                // The operation is y = alfa*A*x + beta*y. It needs a square-compatible size: one
                // row per entry of x and y.
                if (x.Length == y.Length && x.Length == (A.RowPtr.Length-1))
                {
                    Parallel.For(0, A.RowPtr.Length - 1, delegate(int i)
                    {
                        float tempSum = 0;
                        for (int j = A.RowPtr[i]; j < A.RowPtr[i + 1]; j++)
                        {
                            tempSum += alfa * A.Val[j] * x[A.ColInd[j]];
                        }
                        // y[i] is read before it is overwritten, so y and x must not be the same
                        // array unless A is diagonal.
                        y[i] = tempSum + beta * y[i];
                    });
                }
                else
                {
                    throw new InvalidOperationException("Vectors or Matrix has not appropriate size");
                }
            }

            /// <summary>
            /// Sparse matrix-vector multiplication 64-bit precission 
            /// </summary>
            /// <param name="alfa">Alfa</param>
            /// <param name="A">Matrix in CSR storage format</param>
            /// <param name="x">Vector x</param>
            /// <param name="beta">Beta</param>
            /// <param name="y">Vector y</param>
            public static void Dcsrmv(double alfa, SparseMatrix<double> A, double[] x, double beta, double[] y)
            {
                if (x.Length == y.Length && x.Length == (A.RowPtr.Length - 1))
                {
                    Parallel.For(0, A.RowPtr.Length - 1, delegate(int i)
                    {
                        double tempSum = 0;
                        for (int j = A.RowPtr[i]; j < A.RowPtr[i + 1]; j++)
                        {
                            tempSum += alfa * A.Val[j] * x[A.ColInd[j]];
                        }
                        y[i] = tempSum + beta * y[i];
                    });
                }
                else
                {
                    throw new InvalidOperationException("Vectors or Matrix has not appropriate size");
                }
            }

            /// <summary>
            /// CSR assembler of the global stiffness matrix
            /// </summary>
            /// <param name="model">Main model</param>
            /// <param name="globalStiffnessMatrix"> Global stiffness matrix</param>
            public static double DcsrAssembler(ModelCPU model, SparseMatrix<double> globalStiffnessMatrix, double pExp)
            {

                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                Parallel.For(0, model.Nodes.Count, (int nodeId) =>
                {
                    // Each parallel iteration owns rows 3*nodeId to 3*nodeId+2 and writes only
                    // inside the slices given by RowPtr, so iterations never share Val or ColInd
                    // slots and need no locking.
                    int index = 3 * nodeId;
                    // There is one write cursor per row, because the three rows of a node are
                    // filled side by side inside the dim1 loop.
                    int[] accumulator = new int[3];
                    for (int i = 0; i < 3; i++)
                    {
                        accumulator[i] = globalStiffnessMatrix.RowPtr[index + i];
                    }
                    //Do Filling

                    if (model.Nodes.Geometry.AdjacentNodeId[13 * model.Nodes.Count + nodeId] == -1)
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            globalStiffnessMatrix.Val[accumulator[i]] = 1; // reaction of nodes, that are supported 
                            globalStiffnessMatrix.ColInd[accumulator[i]] = 3 * nodeId + i;
                        }
                    }
                    else
                    {
                        double[] densities = new double[8];
                        for (int adjacentEleId = 0; adjacentEleId < 8; adjacentEleId++)
                        {
                            int eleId = model.Nodes.Geometry.AdjacentElementId[nodeId + adjacentEleId * model.Nodes.Count];
                            if (eleId != -1)
                            {
                                densities[adjacentEleId] = SIMP(Parameters.Material.YoungUnit, model.Elements.PhysicalDensity[eleId], pExp);
                            }
                            else
                            {
                                densities[adjacentEleId] = -1;
                            }
                        }


                        for (int adjacentNodeId = 0; adjacentNodeId < 27; adjacentNodeId++)
                        {
                            int innerNodeId = model.Nodes.Geometry.AdjacentNodeId[adjacentNodeId * model.Nodes.Count + nodeId];
                            if (innerNodeId != -1)
                            {
                                for (int dim1 = 0; dim1 < 3; dim1++)
                                {
                                    for (int dim2 = 0; dim2 < 3; dim2++)
                                    {
                                        double val = 0;

                                        // calculate value at position
                                        for (int ptrId = Constants.Ind[adjacentNodeId]; ptrId < Constants.Ind[adjacentNodeId + 1]; ptrId++)
                                        {
                                            // A density of -1 marks an element slot with no
                                            // element. SIMP never returns -1 for a density in [0,
                                            // 1] with a positive Emin, so the marker cannot clash
                                            // with a real stiffness.
                                            if (densities[Constants.EleNodePtr[ptrId]] != -1)
                                                val += model.ElementStiffnessMatrix.KeRe[ptrId * 9 + 3 * dim1 + dim2] * densities[Constants.EleNodePtr[ptrId]];
                                        }

                                        // Fill data
                                        globalStiffnessMatrix.Val[accumulator[dim1]] = val;
                                        globalStiffnessMatrix.ColInd[accumulator[dim1]] = 3 * innerNodeId + dim2;
                                        accumulator[dim1]++;
                                    }
                                }
                            }
                        }

                    }
                });
                // The matrix structure, meaning RowPtr, must already be sized for 9 entries per
                // existing neighbour and 1 per supported row.
                return sw.Elapsed.TotalMilliseconds;
            }

            /// <summary>
            /// CSR updater of the structute without changing the topology
            /// </summary>
            /// <param name="model">Main model</param>
            /// <param name="globalStiffnessMatrix"> Global stiffness matrix</param>
            public static double DcsrUpdater(ModelCPU model, SparseMatrix<double> globalStiffnessMatrix, double pExp)
            {
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();
                Parallel.For(0, model.Nodes.Count, (int nodeId) =>
                {
                    int index = 3 * nodeId;
                    int[] accumulator = new int[3];
                    for (int i = 0; i < 3; i++)
                    {
                        accumulator[i] = globalStiffnessMatrix.RowPtr[index + i];
                    }
                    //Do Filling

                    if (model.Nodes.Geometry.AdjacentNodeId[13 * model.Nodes.Count + nodeId] != -1)
                    {
                        double[] densities = new double[8];
                        for (int adjacentEleId = 0; adjacentEleId < 8; adjacentEleId++)
                        {
                            int eleId = model.Nodes.Geometry.AdjacentElementId[nodeId + adjacentEleId * model.Nodes.Count];
                            if (eleId != -1)
                            {
                                densities[adjacentEleId] = SIMP(Parameters.Material.YoungUnit, model.Elements.PhysicalDensity[eleId], pExp);
                            }
                            else
                            {
                                densities[adjacentEleId] = -1;
                            }
                        }

                        for (int adjacentNodeId = 0; adjacentNodeId < 27; adjacentNodeId++)
                        {
                            int innerNodeId = model.Nodes.Geometry.AdjacentNodeId[adjacentNodeId * model.Nodes.Count + nodeId];
                            if (innerNodeId != -1)
                            {
                                for (int dim1 = 0; dim1 < 3; dim1++)
                                {
                                    for (int dim2 = 0; dim2 < 3; dim2++)
                                    {
                                        double val = 0;

                                        // calculate value at position
                                        for (int ptrId = Constants.Ind[adjacentNodeId]; ptrId < Constants.Ind[adjacentNodeId + 1]; ptrId++)
                                        {
                                            if (densities[Constants.EleNodePtr[ptrId]] != -1)
                                                val += model.ElementStiffnessMatrix.KeRe[ptrId * 9 + 3 * dim1 + dim2] * densities[Constants.EleNodePtr[ptrId]];
                                        }

                                        // Fill data
                                        globalStiffnessMatrix.Val[accumulator[dim1]] = val;
                                        accumulator[dim1]++;
                                    }
                                }
                            }
                        }

                    }
                });
                return sw.Elapsed.TotalMilliseconds;
            }
        }

        //==============================================================================================================
        // BLAS
        //==============================================================================================================

        public static class Blas
        {
            /// <summary>
            /// Vector copy
            /// </summary>
            /// <param name="x">Vector x</param>
            /// <param name="y">Vector y</param>
            public static void Copy(float[] x, float[] y)
            {
                if (x.Length == y.Length)
                {
                    // The copy goes from x into y, in that argument order.
                    Parallel.For(0, x.Length, delegate(int thread)
                    {
                        y[thread] = x[thread];
                    });
                }
                else
                {
                    throw new InvalidOperationException("Vectors not equal");
                }
            }

            /// <summary>
            /// Vector copy
            /// </summary>
            /// <param name="x">Vector x</param>
            /// <param name="y">Vector y</param>
            public static void Copy(double[] x, double[] y)
            {
                if (x.Length == y.Length)
                {
                    Parallel.For(0, x.Length, delegate(int thread)
                    {
                        y[thread] = x[thread];
                    });
                }
                else
                {
                    throw new InvalidOperationException("Vectors not equal");
                }
            }
        
        /// <summary>
        /// Scalar times x plus y
        /// </summary>
        /// <param name="alfa">Alfa</param>
        /// <param name="x">Vector x</param>
        /// <param name="y">Vector y</param>
        public static void Saxpy(float alfa, float[] x, float[] y)
        {
            if (x.Length == y.Length)
            {
                Parallel.For(0, x.Length, delegate(int i)
                {
                    // Each element is independent, so the parallel loop needs no synchronisation.
                    y[i] = alfa * x[i] + y[i];
                });
            }
            else
            {
                throw new InvalidOperationException("Vectors not equal");
            }
            
        }

        /// <summary>
        /// Scalar times x plus y
        /// </summary>
        /// <param name="alfa">Alfa</param>
        /// <param name="x">Vector x</param>
        /// <param name="y">Vector y</param>
        public static void Daxpy(double alfa, double[] x, double[] y)
        {
            if (x.Length == y.Length)
            {
                Parallel.For(0, x.Length, delegate(int i)
                {
                    y[i] = alfa * x[i] + y[i];
                });
            }
            else
            {
                throw new InvalidOperationException("Vectors not equal");
            }
        }

        /// <summary>
        /// xy dot multiplication 64-bit precission CPU
        /// </summary>
        /// <param name="alfa">Alfa</param>
        /// <param name="x">Vector x</param>
        /// <param name="y">Vector y</param>
        public static void Dxmy(double alfa, double[] x, double[] y)
        {
            Parallel.For(0, x.Length, delegate(int i)
            {
                    // The product is element-wise, not a dot product: y[i] becomes alfa * x[i] *
                    // y[i], and y is overwritten.
                    y[i] = alfa * x[i]* y[i];
            });
        }

        /// <summary>
        /// y=xy dot multiplication 32-bit precission CPU
        /// </summary>
        /// <param name="alfa">Alfa</param>
        /// <param name="x">Vector x</param>
        /// <param name="y">Vector y</param>
        public static void Sxmy(float alfa, float[] x, float[] y)
        {
            Parallel.For(0, x.Length, delegate(int i)
            {
                    y[i] = alfa * x[i] * y[i];
            });
        }

        /// <summary>
        /// Dot product of the two vectors of the same lenght
        /// </summary>
        /// <param name="x">Vector x</param>
        /// <param name="y">Vector y</param>
        /// <returns></returns>
        public static double Ddot(double[] x, double[] y)
        {
            double cache = 0;
            if (x.Length == y.Length)
            {
                // The dot product runs serially, so for a given input it gives the same result in
                // the same order on every run.
                for (int i = 0; i < y.Length; i++)
                {
                    cache += x[i] * y[i];
                }
            }
            else
            {
                throw new InvalidOperationException("Vectors not equal");
            }
            return cache;
        }

        /// <summary>
        /// Dot product of the two vectors of the same lenght
        /// </summary>
        /// <param name="x">Vector x</param>
        /// <param name="y">Vector y</param>
        /// <returns></returns>
        public static float Sdot(float[] x, float[] y)
        {
            float cache = 0;
            if (x.Length == y.Length)
            {
                for (int i = 0; i < y.Length; i++)
                {
                    cache += x[i] * y[i];
                }
            }
            else
            {
                throw new InvalidOperationException("Vectors not equal");
            }
            return cache;
        }

        /// <summary>
        /// Scalar times x
        /// </summary>
        /// <param name="alfa">Alfa</param>
        /// <param name="x">Vector x</param>
        public static void Dscal(double alfa, double[] x)
        {
            // The vector is scaled in place.
            Parallel.For(0, x.Length, delegate(int i)
            {
                x[i] = alfa * x[i];
            });
        }

        /// <summary>
        /// Scalar times x
        /// </summary>
        /// <param name="alfa">Alfa</param>
        /// <param name="x">Vector x</param>
        public static void Sscal(float alfa, float[] x)
        {
            Parallel.For(0, x.Length, delegate(int i)
            {
                x[i] = alfa * x[i];
            });
        }
        }

        //==============================================================================================================
        // Constructor
        //==============================================================================================================


        /// <summary>
        /// Static constructor
        /// </summary>
        static CoreCPU()
        {
        }
    }
}
