/*
 * Builds the stiffness matrix of an eight-node cube element from a Poisson ratio and a half edge
 * length. It also gives trilinear shape functions and their derivatives on the same cube. The
 * constructor fills fourteen distinct coefficients in k0. It then spreads them into two double
 * arrays that hold the same values in different orders, and copies both to float. The nested
 * ShapeFunction and DerivedShapeFunction classes are static and share the private sign table
 * localCoordinates. Their Global overloads first map a world point into the cube's [-1, 1] range
 * through Map2, while their Local overloads take the point as already mapped.
 */
using Rhino.Geometry;
using System;
namespace tOposCore.Model.Parameters
{
    public class Hex
    {
        /// <summary>
        /// Symmetric element stiffness matrix stored flat, row after row, with 24 entries per row.
        /// For example, row 0 column 1 and row 1 column 0 both hold k0[1]. Ke returns this array
        /// itself, so a caller that writes into it changes this instance's matrix.
        /// </summary>
        private double[] ke;
        /// <summary>
        /// The same k0 values regrouped into 64 runs of nine, each run read as a 3 by 3 block in
        /// row order. The first run equals ke rows 0 to 2, columns 21 to 23, with k0[13] on its
        /// diagonal and k0[10] off it.
        /// </summary>
        private double[] keReordered;

        /// <summary>
        /// Float copies made once at the end of the constructor. Later writes into ke or
        /// keReordered do not reach them, nor the reverse.
        /// </summary>
        private float[] keSingle;
        private float[] keReorderedSingle;

        public double[] Ke { get { return ke; } }
        public double[] KeRe { get { return keReordered; } }

        public float[] KeSingle { get { return keSingle; } }
        public float[] KeReSingle { get { return keReorderedSingle; } }

        /// <summary>
        /// Every entry of both matrices is one of these fourteen values. Only the constructor fills
        /// it.
        /// </summary>
        double[] k0 = new double[14];

        /// <summary>
        /// Only nu and halfSize enter, so no elastic modulus is part of these entries. Every entry
        /// grows linearly with halfSize: doubling halfSize doubles each k0 value.
        /// </summary>
        public Hex(double nu, double halfSize)
        {
            // Shared factor halfSize / ((1 + nu)(1 - 2nu)). It divides by zero at nu = -1 and at nu
            // = 0.5, and it changes sign when nu is above 0.5. Example: nu = 0.3 and halfSize = 1
            // give 1 / (1.3 * 0.4) = 1.923.
            var coefficient = 1D / ((nu + 1) * (1D - 2D * nu)) * halfSize;

            // With nu = 0.3 and coefficient 1.923, k0[0] = -1.923 * (1.8 - 4) / 9 = 0.470. This is
            // the value ke holds on its diagonal, for example at rows 0 to 3.
            k0[0] = -coefficient * (6D * nu - 4D) / 9.0D;
            k0[1] = coefficient * 1D / 12D;
            k0[2] = -coefficient * 1D / 9D;
            // The bracket 4nu - 1, used in k0[3], k0[4], k0[9] and k0[11], is zero at nu = 0.25,
            // which makes those four entries zero. Above that value they change sign.
            k0[3] = -coefficient * (4D * nu - 1D) / 12D;
            k0[4] = coefficient * (4D * nu - 1D) / 12D;
            k0[5] = coefficient * 1D / 18D;
            k0[6] = coefficient * 1D / 24D;
            k0[7] = -coefficient * 1D / 12D;
            k0[8] = coefficient * (6D * nu - 5D) / 36D;
            k0[9] = -coefficient * (4D * nu - 1D) / 24D;
            k0[10] = -coefficient * 1D / 24D;
            k0[11] = coefficient * (4D * nu - 1D) / 24D;
            k0[12] = coefficient * (3D * nu - 1D) / 18D;
            // Example with nu = 0.3: k0[13] = 1.923 * (0.9 - 2) / 18 = -0.118.
            k0[13] = coefficient * (3D * nu - 2D) / 18D;

            // The array is filled with values copied from k0, so it does not follow any later
            // change to k0.
            ke = new[]
            {
                k0[0], k0[1], k0[1], k0[2], k0[4], k0[4], k0[5], k0[3], k0[6], k0[8], k0[7], k0[11], k0[5], k0[6], k0[3],
                k0[8], k0[11], k0[7], k0[12], k0[9], k0[9], k0[13], k0[10], k0[10], k0[1], k0[0], k0[1], k0[3], k0[5], k0[6],
                k0[4], k0[2], k0[4], k0[7], k0[8], k0[11], k0[6], k0[5], k0[3], k0[9], k0[12], k0[9], k0[11], k0[8], k0[7], k0[10],
                k0[13], k0[10], k0[1], k0[1], k0[0], k0[3], k0[6], k0[5], k0[6], k0[3], k0[5], k0[9], k0[9], k0[12], k0[4], k0[4],
                k0[2], k0[7], k0[11], k0[8], k0[11], k0[7], k0[8], k0[10], k0[10], k0[13], k0[2], k0[3], k0[3], k0[0], k0[7], k0[7],
                k0[8], k0[1], k0[9], k0[5], k0[4], k0[10], k0[8], k0[9], k0[1], k0[5], k0[10], k0[4], k0[13], k0[6], k0[6], k0[12],
                k0[11], k0[11], k0[4], k0[5], k0[6], k0[7], k0[0], k0[1], k0[1], k0[8], k0[11], k0[3], k0[2], k0[4], k0[11], k0[12],
                k0[9], k0[10], k0[5], k0[3], k0[6], k0[13], k0[10], k0[9], k0[8], k0[7], k0[4], k0[6], k0[5], k0[7], k0[1], k0[0],
                k0[11], k0[9], k0[12], k0[10], k0[3], k0[5], k0[1], k0[11], k0[8], k0[3], k0[4], k0[2], k0[6], k0[10], k0[13], k0[9],
                k0[7], k0[8], k0[5], k0[4], k0[6], k0[8], k0[1], k0[11], k0[0], k0[7], k0[1], k0[2], k0[3], k0[4], k0[12], k0[11],
                k0[9], k0[13], k0[6], k0[10], k0[5], k0[10], k0[3], k0[8], k0[9], k0[7], k0[3], k0[2], k0[3], k0[1], k0[8], k0[9],
                k0[7], k0[0], k0[7], k0[4], k0[5], k0[10], k0[9], k0[8], k0[1], k0[6], k0[13], k0[6], k0[10], k0[5], k0[4], k0[11],
                k0[12], k0[11], k0[6], k0[4], k0[5], k0[9], k0[11], k0[12], k0[1], k0[7], k0[0], k0[3], k0[10], k0[5], k0[11], k0[1],
                k0[8], k0[10], k0[6], k0[13], k0[4], k0[3], k0[2], k0[7], k0[9], k0[8], k0[8], k0[7], k0[9], k0[5], k0[3], k0[10],
                k0[2], k0[4], k0[3], k0[0], k0[1], k0[7], k0[13], k0[10], k0[6], k0[12], k0[9], k0[11], k0[8], k0[11], k0[1], k0[5],
                k0[6], k0[4], k0[7], k0[8], k0[9], k0[4], k0[2], k0[3], k0[3], k0[5], k0[10], k0[1], k0[0], k0[7], k0[10], k0[13],
                k0[6], k0[11], k0[8], k0[1], k0[9], k0[12], k0[11], k0[6], k0[5], k0[4], k0[11], k0[11], k0[12], k0[10], k0[4], k0[5],
                k0[4], k0[10], k0[5], k0[7], k0[7], k0[0], k0[6], k0[6], k0[13], k0[9], k0[1], k0[8], k0[1], k0[9], k0[8], k0[3],
                k0[3], k0[2], k0[5], k0[6], k0[4], k0[8], k0[11], k0[1], k0[12], k0[9], k0[11], k0[13], k0[10], k0[6], k0[0], k0[1],
                k0[7], k0[2], k0[4], k0[3], k0[5], k0[3], k0[10], k0[8], k0[7], k0[9], k0[6], k0[5], k0[4], k0[9], k0[12], k0[11],
                k0[11], k0[8], k0[1], k0[10], k0[13], k0[6], k0[1], k0[0], k0[7], k0[3], k0[5], k0[10], k0[4], k0[2], k0[3], k0[7],
                k0[8], k0[9], k0[3], k0[3], k0[2], k0[1], k0[9], k0[8], k0[9], k0[1], k0[8], k0[6], k0[6], k0[13], k0[7], k0[7],
                k0[0], k0[4], k0[10], k0[5], k0[10], k0[4], k0[5], k0[11], k0[11], k0[12], k0[8], k0[9], k0[7], k0[5], k0[10], k0[3],
                k0[13], k0[6], k0[10], k0[12], k0[11], k0[9], k0[2], k0[3], k0[4], k0[0], k0[7], k0[1], k0[8], k0[1], k0[11], k0[5],
                k0[4], k0[6], k0[11], k0[12], k0[11], k0[10], k0[5], k0[4], k0[6], k0[13], k0[6], k0[9], k0[8], k0[1], k0[4], k0[5],
                k0[10], k0[7], k0[0], k0[7], k0[1], k0[8], k0[9], k0[3], k0[2], k0[3], k0[7], k0[9], k0[8], k0[4], k0[3], k0[2],
                k0[10], k0[6], k0[13], k0[11], k0[1], k0[8], k0[3], k0[10], k0[5], k0[1], k0[7], k0[0], k0[9], k0[11], k0[12], k0[6],
                k0[4], k0[5], k0[12], k0[11], k0[11], k0[13], k0[6], k0[6], k0[5], k0[10], k0[4], k0[8], k0[9], k0[1], k0[5], k0[4],
                k0[10], k0[8], k0[1], k0[9], k0[0], k0[7], k0[7], k0[2], k0[3], k0[3], k0[9], k0[8], k0[7], k0[6], k0[13], k0[10],
                k0[10], k0[5], k0[3], k0[11], k0[12], k0[9], k0[3], k0[2], k0[4], k0[1], k0[8], k0[11], k0[7], k0[0], k0[1], k0[4],
                k0[5], k0[6], k0[9], k0[7], k0[8], k0[6], k0[10], k0[13], k0[3], k0[4], k0[2], k0[1], k0[11], k0[8], k0[10], k0[3],
                k0[5], k0[11], k0[9], k0[12], k0[7], k0[1], k0[0], k0[4], k0[6], k0[5], k0[13], k0[10], k0[10], k0[12], k0[9], k0[9],
                k0[8], k0[11], k0[7], k0[5], k0[6], k0[3], k0[8], k0[7], k0[11], k0[5], k0[3], k0[6], k0[2], k0[4], k0[4], k0[0],
                k0[1], k0[1], k0[10], k0[13], k0[10], k0[11], k0[8], k0[7], k0[9], k0[12], k0[9], k0[6], k0[5], k0[3], k0[7], k0[8],
                k0[11], k0[4], k0[2], k0[4], k0[3], k0[5], k0[6], k0[1], k0[0], k0[1], k0[10], k0[10], k0[13], k0[11], k0[7], k0[8],
                k0[7], k0[11], k0[8], k0[4], k0[4], k0[2], k0[9], k0[9], k0[12], k0[6], k0[3], k0[5], k0[3], k0[6], k0[5], k0[1],
                k0[1], k0[0]
            };

            // Neither array is computed from the other, so an edit to an entry of one is not
            // carried into the other.
            keReordered = new[]
            {
                k0[13], k0[10], k0[10], k0[10], k0[13], k0[10], k0[10], k0[10], k0[13],
                k0[12], k0[9], k0[9], k0[11], k0[8], k0[7], k0[11], k0[7], k0[8], 
                k0[12], k0[11], k0[11], k0[9], k0[8], k0[7], k0[9], k0[7], k0[8], 
                k0[13], k0[6], k0[6], k0[6], k0[13], k0[10], k0[6], k0[10], k0[13], 
                k0[8], k0[11], k0[7], k0[9], k0[12], k0[9], k0[7], k0[11], k0[8], 
                k0[8], k0[9], k0[7], k0[11], k0[12], k0[11], k0[7], k0[9], k0[8],
                k0[5], k0[6], k0[3], k0[6], k0[5], k0[3], k0[4], k0[4], k0[2], 
                k0[5], k0[10], k0[4], k0[10], k0[5], k0[3], k0[3], k0[4], k0[2], 
                k0[5], k0[10], k0[3], k0[10], k0[5], k0[4], k0[4], k0[3], k0[2], 

                k0[5], k0[6], k0[4], k0[6], k0[5], k0[4], k0[3], k0[3], k0[2], 
                k0[8], k0[9], k0[1], k0[11], k0[12], k0[9], k0[1], k0[11], k0[8], 
                k0[8], k0[11], k0[1], k0[9], k0[12], k0[11], k0[1], k0[9], k0[8], 
                k0[13], k0[6], k0[10], k0[6], k0[13], k0[6], k0[10], k0[6], k0[13], 
                k0[12], k0[11], k0[9], k0[9], k0[8], k0[1], k0[11], k0[1], k0[8],
                k0[12], k0[9], k0[11], k0[11], k0[8], k0[1], k0[9], k0[1], k0[8], 
                k0[13], k0[10], k0[6], k0[10], k0[13], k0[6], k0[6], k0[6], k0[13],
                k0[8], k0[7], k0[11], k0[7], k0[8], k0[11], k0[9], k0[9], k0[12], 
                k0[8], k0[7], k0[9], k0[7], k0[8], k0[9], k0[11], k0[11], k0[12], 
                
                k0[5], k0[3], k0[6], k0[4], k0[2], k0[4], k0[6], k0[3], k0[5],
                k0[5], k0[4], k0[10], k0[3], k0[2], k0[4], k0[10], k0[3], k0[5], 
                k0[5], k0[3], k0[10], k0[4], k0[2], k0[3], k0[10], k0[4], k0[5], 
                k0[5], k0[4], k0[6], k0[3], k0[2], k0[3], k0[6], k0[4], k0[5],
                k0[8], k0[1], k0[9], k0[1], k0[8], k0[11], k0[11], k0[9], k0[12],
                k0[8], k0[1], k0[11], k0[1], k0[8], k0[9], k0[9], k0[11], k0[12], 
                k0[2], k0[4], k0[4], k0[3], k0[5], k0[6], k0[3], k0[6], k0[5], 
                k0[2], k0[3], k0[4], k0[4], k0[5], k0[10], k0[3], k0[10], k0[5],
                k0[2], k0[4], k0[3], k0[3], k0[5], k0[10], k0[4], k0[10], k0[5], 
                
                k0[2], k0[3], k0[3], k0[4], k0[5], k0[6], k0[4], k0[6], k0[5],
                k0[0], k0[1], k0[1], k0[1], k0[0], k0[1], k0[1], k0[1], k0[0], 
                k0[0], k0[7], k0[7], k0[7], k0[0], k0[1], k0[7], k0[1], k0[0], 
                k0[0], k0[7], k0[1], k0[7], k0[0], k0[7], k0[1], k0[7], k0[0],
                k0[0], k0[1], k0[7], k0[1], k0[0], k0[7], k0[7], k0[7], k0[0], 
                k0[0], k0[1], k0[7], k0[1], k0[0], k0[7], k0[7], k0[7], k0[0], 
                k0[0], k0[7], k0[1], k0[7], k0[0], k0[7], k0[1], k0[7], k0[0],
                k0[0], k0[7], k0[7], k0[7], k0[0], k0[1], k0[7], k0[1], k0[0],
                k0[0], k0[1], k0[1], k0[1], k0[0], k0[1], k0[1], k0[1], k0[0], 
                
                k0[2], k0[3], k0[3], k0[4], k0[5], k0[6], k0[4], k0[6], k0[5],
                k0[2], k0[4], k0[3], k0[3], k0[5], k0[10], k0[4], k0[10], k0[5],
                k0[2], k0[3], k0[4], k0[4], k0[5], k0[10], k0[3], k0[10], k0[5], 
                k0[2], k0[4], k0[4], k0[3], k0[5], k0[6], k0[3], k0[6], k0[5],
                k0[8], k0[1], k0[11], k0[1], k0[8], k0[9], k0[9], k0[11], k0[12], 
                k0[8], k0[1], k0[9], k0[1], k0[8], k0[11], k0[11], k0[9], k0[12],
                k0[5], k0[4], k0[6], k0[3], k0[2], k0[3], k0[6], k0[4], k0[5],
                k0[5], k0[3], k0[10], k0[4], k0[2], k0[3], k0[10], k0[4], k0[5],
                k0[5], k0[4], k0[10], k0[3], k0[2], k0[4], k0[10], k0[3], k0[5], 
                
                k0[5], k0[3], k0[6], k0[4], k0[2], k0[4], k0[6], k0[3], k0[5],
                k0[8], k0[7], k0[9], k0[7], k0[8], k0[9], k0[11], k0[11], k0[12], 
                k0[8], k0[7], k0[11], k0[7], k0[8], k0[11], k0[9], k0[9], k0[12],
                k0[13], k0[10], k0[6], k0[10], k0[13], k0[6], k0[6], k0[6], k0[13], 
                k0[12], k0[9], k0[11], k0[11], k0[8], k0[1], k0[9], k0[1], k0[8],
                k0[12], k0[11], k0[9], k0[9], k0[8], k0[1], k0[11], k0[1], k0[8],
                k0[13], k0[6], k0[10], k0[6], k0[13], k0[6], k0[10], k0[6], k0[13],
                k0[8], k0[11], k0[1], k0[9], k0[12], k0[11], k0[1], k0[9], k0[8],
                k0[8], k0[9], k0[1], k0[11], k0[12], k0[9], k0[1], k0[11], k0[8],
                k0[5], k0[6], k0[4], k0[6], k0[5], k0[4], k0[3], k0[3], k0[2],
                k0[5], k0[10], k0[3], k0[10], k0[5], k0[4], k0[4], k0[3], k0[2],
                k0[5], k0[10], k0[4], k0[10], k0[5], k0[3], k0[3], k0[4], k0[2],
                k0[5], k0[6], k0[3], k0[6], k0[5], k0[3], k0[4], k0[4], k0[2],
                k0[8], k0[9], k0[7], k0[11], k0[12], k0[11], k0[7], k0[9], k0[8],
                k0[8], k0[11], k0[7], k0[9], k0[12], k0[9], k0[7], k0[11], k0[8],
                k0[13], k0[6], k0[6], k0[6], k0[13], k0[10], k0[6], k0[10], k0[13],
                k0[12], k0[11], k0[11], k0[9], k0[8], k0[7], k0[9], k0[7], k0[8],
                k0[12], k0[9], k0[9], k0[11], k0[8], k0[7], k0[11], k0[7], k0[8], 
                k0[13], k0[10], k0[10], k0[10], k0[13], k0[10], k0[10], k0[10], k0[13]
            };
            
            // Array.ConvertAll allocates new arrays, and Convert.ToSingle rounds each double to
            // the nearest float. The float matrices therefore differ from the double ones by
            // rounding.
            keSingle = Array.ConvertAll(ke, Convert.ToSingle);
            keReorderedSingle = Array.ConvertAll(keReordered, Convert.ToSingle);
        }

        /// <summary>
        /// Μετατρέπει τις γεωμετρικές συντεταγμένες σε στοιχειώδης.
        /// </summary>
        private static double Map(double Value, double startValue, double size)
        {
            // Sends startValue to -1 and startValue + size to 1, linearly. Example with startValue
            // 0 and size 2: Value 0 gives -1, 1 gives 0, and 2 gives 1. Values outside that range
            // give results outside [-1, 1], and size 0 divides by zero.
            return ((Value - startValue) * 2 / size - 1);
        }

        /// <summary>
        /// Μετατρέπει τις γεωμετρικές συντεταγμένες σε στοιχειώδης.
        /// </summary>
        private static double Map2(double Value, double centerValue, double size)
        {
            // Simplifies to 2 * (Value - centerValue) / size, so size is the full edge length
            // centred on centerValue. Example with centre 10 and size 4: Value 12 gives (12 - 10 +
            // 2) * 2 / 4 - 1 = 1, Value 8 gives -1, and Value 10 gives 0. Nothing is clamped.
            return ((Value - centerValue + 0.5 * size) * 2 / size - 1);
        }

        /// <summary>
        /// Συντεταγμένες του στοιχειώδους κυβικού.
        /// </summary>
        private static readonly int[,] localCoordinates = new int[,]
        {
            {-1, -1, -1}, {1, -1, -1}, {-1, 1, -1}, {1, 1, -1}, {-1, -1, 1}, {1, -1, 1}, {-1, 1, 1}, {1, 1, 1}
        };

        /// <summary>
        /// Συντεταγμένες του στοιχειώδους κυβικού ως σημεία.
        /// </summary>
        private static readonly Point3d[] localCoordinatesAsPoints = new Point3d[]
        {
            new Point3d(localCoordinates[0, 0], localCoordinates[0, 1], localCoordinates[0, 2]),
            new Point3d(localCoordinates[1, 0], localCoordinates[1, 1], localCoordinates[1, 2]),
            new Point3d(localCoordinates[2, 0], localCoordinates[2, 1], localCoordinates[2, 2]),
            new Point3d(localCoordinates[3, 0], localCoordinates[3, 1], localCoordinates[3, 2]),
            new Point3d(localCoordinates[4, 0], localCoordinates[4, 1], localCoordinates[4, 2]),
            new Point3d(localCoordinates[5, 0], localCoordinates[5, 1], localCoordinates[5, 2]),
            new Point3d(localCoordinates[6, 0], localCoordinates[6, 1], localCoordinates[6, 2]),
            new Point3d(localCoordinates[7, 0], localCoordinates[7, 1], localCoordinates[7, 2])
        };

        /// <summary>
        /// Οι αριθμητικές του παρουσιάσεις.
        /// </summary>
        public static class ShapeFunction
        {
            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1).
            /// </summary>
            public static double Local(int i, double x, double y, double z)
            {
                // Each factor is 2 at the node's own sign and 0 at the opposite one. So N_i is 1
                // at node i and 0 at the other seven corners. At the centre (0, 0, 0) every factor
                // is 1, and the result is 0.125 for each i.
                return 0.125 * (1 + localCoordinates[i, 0] * x) * (1 + localCoordinates[i, 1] * y) *
                       (1 + localCoordinates[i, 2] * z);
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1).
            /// </summary>
            public static double Local(int i, Point3d localInterpolationPt)
            {
                // Same value as Local(i, x, y, z) with the point's coordinates. At node 3, (1, 1,
                // -1), with i = 3 it gives 0.125 * 2 * 2 * 2 = 1.
                return 0.125 *
                       (1 + localCoordinates[i, 0] * localInterpolationPt.X) *
                       (1 + localCoordinates[i, 1] * localInterpolationPt.Y) *
                       (1 + localCoordinates[i, 2] * localInterpolationPt.Z);
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1).
            /// </summary>
            public static double[] Local(Point3d localInterpolationPt)
            {
                // One value per node, in node order. For any point the eight values add up to 1:
                // summing (1 + s x) over both signs gives 2 per axis, and 2 * 2 * 2 * 0.125 = 1.
                var values = new double[8];

                for (var i = 0; i < 8; i++)
                {
                    values[i] = 0.125 *
                                (1 + localCoordinates[i, 0] * localInterpolationPt.X) *
                                (1 + localCoordinates[i, 1] * localInterpolationPt.Y) *
                                (1 + localCoordinates[i, 2] * localInterpolationPt.Z);
                }

                return values;
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            public static double Global(int i, Point3d globalInterpolationPt, Point3d elementCenter, double size)
            {
                // Each coordinate goes through Map2 first, so the point is taken relative to
                // elementCenter in a cube of edge length size. Example: with centre (0, 0, 0) and
                // size 2, the point (1, 1, -1) maps to itself, and i = 3 gives 1.
                return 0.125 *
                       (1 + localCoordinates[i, 0] * Map2(globalInterpolationPt.X, elementCenter.X, size)) *
                       (1 + localCoordinates[i, 1] * Map2(globalInterpolationPt.Y, elementCenter.Y, size)) *
                       (1 + localCoordinates[i, 2] * Map2(globalInterpolationPt.Z, elementCenter.Z, size));
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            public static double[] Global(Point3d globalInterpolationPt, Point3d elementCenter, double size)
            {
                var values = new double[8];

                for (var i = 0; i < 8; i++)
                {
                    // Points outside the cube give some negative weights, yet the eight values
                    // still sum to 1.
                    values[i] = 0.125 *
                                (1 + localCoordinates[i, 0] * Map2(globalInterpolationPt.X, elementCenter.X, size)) *
                                (1 + localCoordinates[i, 1] * Map2(globalInterpolationPt.Y, elementCenter.Y, size)) *
                                (1 + localCoordinates[i, 2] * Map2(globalInterpolationPt.Z, elementCenter.Z, size));
                }

                return values;
            }
        }

        /// <summary>
        /// Παραγόμενες των αριθμητικών παρουσιάσεων.
        /// </summary>
        public static class DerivedShapeFunction
        {
            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            public static double[] Global(int i, Point3d globalInterpolationPt, Point3d elementCenter, double size)
            {
                // Returns the partial derivatives of N_i as [d/dx, d/dy, d/dz], taken with respect
                // to the mapped coordinates in [-1, 1]. The 2 / size factor of Map2 is not applied
                // here.
                return new[]
                {
                    DerivateGlobalShapeFunctionOnX(i, globalInterpolationPt, elementCenter, size),
                    DerivateGlobalShapeFunctionOnY(i, globalInterpolationPt, elementCenter, size),
                    DerivateGlobalShapeFunctionOnZ(i, globalInterpolationPt, elementCenter, size)
                };
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            public static double[,] Global(Point3d globalInterpolationPt, Point3d elementCenter, double size)
            {
                // Row i holds the three derivatives of node i, with columns in x, y, z order.
                var values = new double[8, 3];

                for (var i = 0; i < 8; i++)
                {
                    values[i, 0] = DerivateGlobalShapeFunctionOnX(i, globalInterpolationPt, elementCenter, size);
                    values[i, 1] = DerivateGlobalShapeFunctionOnY(i, globalInterpolationPt, elementCenter, size);
                    values[i, 2] = DerivateGlobalShapeFunctionOnZ(i, globalInterpolationPt, elementCenter, size);
                }
                return values;
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1) στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            public static double[,] Local(Point3d localInterpolationPt)
            {
                // Same 8 by 3 layout as Global, with the point already in [-1, 1], so no mapping
                // is done.
                double[,] values = new double[8, 3];

                for (var i = 0; i < 8; i++)
                {
                    values[i, 0] = DerivateLocalShapeFunctionOnX(i, localInterpolationPt);
                    values[i, 1] = DerivateLocalShapeFunctionOnY(i, localInterpolationPt);
                    values[i, 2] = DerivateLocalShapeFunctionOnZ(i, localInterpolationPt);
                }

                return values;
            }

            /// <summary>
            /// Derivatives at the centre (0, 0, 0): each is 0.125 times the node's sign on that
            /// axis, the same numbers Local(new Point3d(0, 0, 0)) returns. As a public static
            /// readonly array, its elements can still be written by any caller.
            /// </summary>
            public static readonly double[,] ValuesAtMidPoint = new[,]
            {
                {-0.125, -0.125, -0.125}, {0.125, -0.125, -0.125}, {-0.125, 0.125, -0.125}, {0.125, 0.125, -0.125}, 
                {-0.125, -0.125, 0.125}, {0.125, -0.125, 0.125}, {-0.125, 0.125, 0.125}, {0.125, 0.125, 0.125}
            };

            /// <summary>
            /// The same 24 values flattened, with node i and axis a at index 3 * i + a.
            /// </summary>
            public static readonly float[] ValuesAtMidPointSingle = new float[]
            {
                -0.125f, -0.125f, -0.125f,
                0.125f, -0.125f, -0.125f,
                -0.125f, 0.125f, -0.125f,
                0.125f, 0.125f, -0.125f,
                -0.125f, -0.125f, 0.125f,
                0.125f, -0.125f, 0.125f,
                -0.125f, 0.125f, 0.125f,
                0.125f, 0.125f, 0.125f,
            };


            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1) στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            public static double[][,] Local()
            {
                // values[j] is the 8 by 3 derivative table evaluated at corner j.
                var values = new double[8][,];

                for (var j = 0; j < 8; j++)
                {
                    // A fresh array per corner, so the eight tables share no storage.
                    values[j] = new double[8, 3];

                    for (var i = 0; i < 8; i++)
                    {

                        // At corner 0, (-1, -1, -1), dN_0/dx = 0.125 * -1 * 2 * 2 = -0.5 and
                        // dN_1/dx = 0.5. dN_2/dx = 0, because its y factor 1 + 1 * -1 is zero.
                        values[j][i, 0] = DerivateLocalShapeFunctionOnX(i, localCoordinatesAsPoints[j]);
                        values[j][i, 1] = DerivateLocalShapeFunctionOnY(i, localCoordinatesAsPoints[j]);
                        values[j][i, 2] = DerivateLocalShapeFunctionOnZ(i, localCoordinatesAsPoints[j]);
                    }
                }

                return values;
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1) στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            public static float[] Local(bool dumyParam)
            {
                // The bool's value is never read; it only separates this overload from Local().
                // The array holds 8 corners times 8 nodes times 3 axes, which is 192 floats.
                var values = new float[24 * 8];

                for (var j = 0; j < 8; j++)
                {
                    for (var i = 0; i < 8; i++)
                    {

                        // The flat index 24 * j + 3 * i + axis orders by corner, then node, then
                        // axis. For example, corner 1, node 2, y sits at 24 + 6 + 1 = 31. At
                        // corners every value is 0 or ±0.5, which float holds exactly.
                        values[24 * j + 3 * i + 0] = (float)DerivateLocalShapeFunctionOnX(i, localCoordinatesAsPoints[j]);
                        values[24 * j + 3 * i + 1] = (float)DerivateLocalShapeFunctionOnY(i, localCoordinatesAsPoints[j]);
                        values[24 * j + 3 * i + 2] = (float)DerivateLocalShapeFunctionOnZ(i, localCoordinatesAsPoints[j]);
                    }
                }

                return values;
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1) στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            private static double DerivateGlobalShapeFunctionOnX(int i, Point3d globalInterpolationPt, Point3d elementCenter, double size)
            {
                // The x factor (1 + s x) is replaced by its derivative s, while the other two
                // factors keep their mapped coordinates. The * 1 leaves the value unchanged.
                return 0.125 *
                       (localCoordinates[i, 0] * 1) *
                       (1 + localCoordinates[i, 1] * Map2(globalInterpolationPt.Y, elementCenter.Y, size)) *
                       (1 + localCoordinates[i, 2] * Map2(globalInterpolationPt.Z, elementCenter.Z, size));
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1) στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            private static double DerivateGlobalShapeFunctionOnY(int i, Point3d globalInterpolationPt, Point3d elementCenter, double size)
            {
                // Same pattern, with the y factor differentiated and x and z mapped through Map2.
                return 0.125 *
                       (1 + localCoordinates[i, 0] * Map2(globalInterpolationPt.X, elementCenter.X, size)) *
                       (localCoordinates[i, 1] * 1) *
                       (1 + localCoordinates[i, 2] * Map2(globalInterpolationPt.Z, elementCenter.Z, size));
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1) στο μεγέθος του στοιχειώδους κυβικού.
            /// </summary>
            private static double DerivateGlobalShapeFunctionOnZ(int i, Point3d globalInterpolationPt, Point3d elementCenter, double size)
            {
                // Same pattern, with the z factor differentiated and x and y mapped through Map2.
                return 0.125 *
                       (1 + localCoordinates[i, 0] * Map2(globalInterpolationPt.X, elementCenter.X, size)) *
                       (1 + localCoordinates[i, 1] * Map2(globalInterpolationPt.Y, elementCenter.Y, size)) *
                       (localCoordinates[i, 2] * 1);
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1).
            /// </summary>
            private static double DerivateLocalShapeFunctionOnX(int i, Point3d localInterpolationPt)
            {
                // At the centre this reduces to 0.125 times the node's x sign, which is what
                // ValuesAtMidPoint records.
                return 0.125 *
                       (localCoordinates[i, 0] * 1) *
                       (1 + localCoordinates[i, 1] * localInterpolationPt.Y) *
                       (1 + localCoordinates[i, 2] * localInterpolationPt.Z);
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1).
            /// </summary>
            private static double DerivateLocalShapeFunctionOnY(int i, Point3d localInterpolationPt)
            {
                // The y factor is replaced by the node's y sign, and the x and z factors use the
                // point as given.
                return 0.125 *
                       (1 + localCoordinates[i, 0] * localInterpolationPt.X) *
                       (localCoordinates[i, 1] * 1) *
                       (1 + localCoordinates[i, 2] * localInterpolationPt.Z);
            }

            /// <summary>
            /// Αριθμητικές του παρουσιάσεις στο (-1, 1).
            /// </summary>
            private static double DerivateLocalShapeFunctionOnZ(int i, Point3d localInterpolationPt)
            {
                // The z factor is replaced by the node's z sign, and the x and y factors use the
                // point as given.
                return 0.125 *
                       (1 + localCoordinates[i, 0] * localInterpolationPt.X) *
                       (1 + localCoordinates[i, 1] * localInterpolationPt.Y) *
                       (localCoordinates[i, 2] * 1);
            }
        }
    }
}
