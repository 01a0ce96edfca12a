using System;

/// <summary>
/// Sparse matrix in compressed column storage. Values are gathered column by column in Svec
/// builders, where AddValue accumulates and SetZero keeps the pattern; Assemble packs them into
/// sorted compressed columns for CSparse. Values added after Assemble are packed again before
/// the matrix is next read.
/// </summary>
public class MatrixCCS
{
    private int nRows;
    private int nCols;
    private Svec[] cols;
    private bool packed;
    private CSparse.Double.SparseMatrix A;

    public MatrixCCS(int nRows, int nCols)
    {
        this.nRows = nRows;
        this.nCols = nCols;
        cols = new Svec[nCols];
        for (int c = 0; c < nCols; c++)
            cols[c] = new Svec();
    }

    public void AddValue(int row, int col, double v)
    {
        cols[col].AddVal(row, v);
        packed = false;
    }

    public void SetZero()
    {
        for (int c = 0; c < nCols; c++)
            cols[c].Zero();
        packed = false;
    }

    /// <summary>
    /// Packs the columns into compressed arrays; zeros are kept so the pattern stays the same.
    /// </summary>
    public void Assemble()
    {
        int[] colPtr = new int[nCols + 1];
        for (int c = 0; c < nCols; c++)
            colPtr[c + 1] = colPtr[c] + cols[c].GetLen();
        int[] rowInd = new int[colPtr[nCols]];
        double[] vals = new double[colPtr[nCols]];
        for (int c = 0; c < nCols; c++)
        {
            if (cols[c].GetLen() == 0) continue;
            Array.Copy(cols[c].GetInd(), 0, rowInd, colPtr[c], cols[c].GetLen());
            Array.Copy(cols[c].GetVal(), 0, vals, colPtr[c], cols[c].GetLen());
        }
        A = new CSparse.Double.SparseMatrix(nRows, nCols, vals, rowInd, colPtr);
        packed = true;
    }

    /// <summary>
    /// The packed matrix, packed again if values were added since.
    /// </summary>
    internal CSparse.Double.SparseMatrix Storage
    {
        get
        {
            if (!packed) Assemble();
            return A;
        }
    }

    /// <summary>
    /// y = A·x over all stored entries; y is overwritten.
    /// </summary>
    public void MatVecProd(double[] x, double[] y)
    {
        Storage.Multiply(x, y);
    }
}
