using System;
using CSparse;
using CSparse.Ordering;

/// <summary>
/// LDLᵀ solver for a symmetric positive definite MatrixCCS, done by CSparse. It reads the upper
/// triangle and the diagonal of the fully stored matrix.
/// </summary>
public class SparseLDL
{
    private int n;
    private int[] perm;
    private CSparse.Double.Factorization.SparseLDL ldl;
    private double[] x;

    public SparseLDL(int n)
    {
        this.n = n;
        x = new double[n];
    }

    /// <summary>
    /// Fill-reducing ordering from the pattern of A.
    /// </summary>
    public void Symbolic(MatrixCCS A)
    {
        perm = AMD.Generate(A.Storage, ColumnOrdering.MinimumDegreeAtPlusA);
    }

    /// <summary>
    /// A = L·D·Lᵀ in the ordering from Symbolic.
    /// </summary>
    public void Factorize(MatrixCCS A)
    {
        ldl = CSparse.Double.Factorization.SparseLDL.Create(A.Storage, perm);
    }

    /// <summary>
    /// Solves A·x = b in place: b becomes x.
    /// </summary>
    public void Solve(double[] b)
    {
        ldl.Solve(b, x);
        Array.Copy(x, b, n);
    }
}
