/*
 * Holds isotropic elastic constants for one material and keeps its 6 by 6 stiffness and compliance
 * matrices in step with them. The constructor scales the given modulus by 10^6. The constructor
 * and the Young and Poisson setters each rebuild both matrices along with their three-value
 * summaries. Emin is static, so one value is shared by all instances, and each new Material sets
 * it back to 1E-6.
 */
using System;

namespace tOposCore.Model.Parameters
{
    public class Material
    {
        private double poisson;
        private double young;
        /// <summary>
        /// Shared by every Material. Emin's setter writes it, and every constructor call resets it,
        /// so a value set before creating a new instance is lost.
        /// </summary>
        private static double eMin;

        /// <summary>
        /// Holds the three distinct entries of each matrix: normal diagonal, normal off-diagonal
        /// and shear diagonal. These arrays are overwritten in place on each rebuild, while the
        /// LinearMatrix objects are replaced. So an array reference taken earlier sees new values,
        /// but a matrix reference does not.
        /// </summary>
        private double[] constitutiveMatrixElements = new double[3];
        private double[] invertedConstitutiveMatrixElements = new double[3];
        private LinearMatrix<double> constitutiveMatrix;
        private LinearMatrix<double> invertedConstitutiveMatrix;

        public double Young
        {
            get { return (young); }
            // Takes the scaled value the getter returns, and rebuilds both matrices.
            set { young = value; createConstitutiveMatrix(); createInvertedConstitutiveMatrix(); }
        }

        public float YoungSingle
        {
            get { return ((float)young); }
        }

        public static double YoungUnit
        {
            get { return (1); }
        }

        public static float YoungUnitSingle
        {
            get { return 1f; }
        }

        public double Poisson
        {
            get { return poisson; }
            // Rebuilds both matrices, as the Young setter does.
            set { poisson = value; createConstitutiveMatrix(); createInvertedConstitutiveMatrix(); }
        }

        public float PoissonSingle
        {
            get { return ((float)poisson); }
        }

        public static double Emin
        {
            get { return (eMin); }
            set { eMin = value; }
        }

        public static float EminSingle
        {
            get { return ((float)eMin); }
        }

        public LinearMatrix<double> ConstitutiveMatrix
        {
            get { return (constitutiveMatrix); }
        }

        public LinearMatrix<double> InvertedConstitutiveMatrix
        {
            get { return (invertedConstitutiveMatrix); }
        }

        public double[] ConstitutiveMatrixElements
        {
            get { return (constitutiveMatrixElements); }
        }

        public float[] ConstitutiveMatrixElementsSingle
        {
            get
            {
                // Allocates a new float array on every read, so writes into it do not reach the
                // double elements.
                return (Array.ConvertAll<double, float>(constitutiveMatrixElements, d => (float)d));
            }
        }

        public double[] InvertedConstitutiveMatrixElements
        {
            get { return (invertedConstitutiveMatrixElements); }
        }

        public Material(double poissonFactor, double youngModule)
        {
            poisson = poissonFactor;
            // Example: youngModule 210000 gives young = 2.1e11.
            young = youngModule * Math.Pow(10, 6);
            eMin = 1E-6;
            createConstitutiveMatrix();
            createInvertedConstitutiveMatrix();
        }

        private void createConstitutiveMatrix()
        {
            // The coefficient is zero at poisson = 0.5 and at -1, where c00 and c01 then divide by
            // zero. Example with young 1 and poisson 0.3: coefficient 0.52, c00 = 1.346, c01 =
            // 0.577, c33 = 0.385.
            double coefficient = (1 + poisson) * (1 - 2 * poisson);
            double c00 = constitutiveMatrixElements[0] = young * (1 - poisson) / coefficient;
            double c01 = constitutiveMatrixElements[1] = young * poisson / coefficient;
            // (c00 - c01) / 2 reduces to young / (2 (1 + poisson)), the shear modulus.
            double c33 = constitutiveMatrixElements[2] = (c00 - c01) / 2;

            constitutiveMatrix = new LinearMatrix<double>(6, 6);
            constitutiveMatrix.SetAll(new[]
                                          {
                                              c00, c01, c01, 0.0D, 0.0D, 0.0D,
                                              c01, c00, c01, 0.0D, 0.0D, 0.0D,
                                              c01, c01, c00, 0.0D, 0.0D, 0.0D,
                                              0.0D, 0.0D, 0.0D, c33, 0.0D, 0.0D,
                                              0.0D, 0.0D, 0.0D, 0.0D, c33, 0.0D,
                                              0.0D, 0.0D, 0.0D, 0.0D, 0.0D, c33
                                          });
        }

        private void createInvertedConstitutiveMatrix()
        {
            // Example with young 1 and poisson 0.3: c0 = 1, c1 = -0.3 and c2 = 2.6. Then c2 * c33
            // = 2.6 * 0.385 = 1, which matches the stiffness shear term. A young of 0 divides by
            // zero here.
            double c0 = invertedConstitutiveMatrixElements[0] = 1.0D / young;
            double c1 = invertedConstitutiveMatrixElements[1] = -poisson / young;
            double c2 = invertedConstitutiveMatrixElements[2] = 2 * (c0 - c1);
            invertedConstitutiveMatrix = new LinearMatrix<double>(6, 6);
            // The 36 values fill six rows of six. c0 sits on the first three diagonal slots, c1
            // between them, and c2 on the last three, the same layout as the stiffness matrix.
            invertedConstitutiveMatrix.SetAll(new[]
                                                  {
                                                      c0,
                                                      c1, c1,
                                                      0.0D,
                                                      0.0D,
                                                      0.0D, c1, c0,
                                                      c1,
                                                      0.0D,
                                                      0.0D,
                                                      0.0D, c1, c1, c0,
                                                      0.0D,
                                                      0.0D,
                                                      0.0D, 0.0D,
                                                      0.0D,
                                                      0.0D, c2,
                                                      0.0D,
                                                      0.0D,
                                                      0.0D, 0.0D, 0.0D,
                                                      0.0D, c2,
                                                      0.0D,
                                                      0.0D, 0.0D, 0.0D,
                                                      0.0D,
                                                      0.0D, c2
                                                  });
        }
    }
}
