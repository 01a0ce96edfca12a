/// <summary>
/// Wraps a fixed-length double array, sized by the constructor, offering whole-vector fills plus
/// per-index set, add and get.
/// </summary>
public class MVector
{
    public MVector(int nvals)
    {
        nval = nvals;
        vals = new double[nvals];
    }

    public void SetZero()
    {
        for (int c = 0; c < nval; c++)
            vals[c] = 0.0;
    }

    public void Set(double val)
    {
        for (int c = 0; c < nval; c++)
            vals[c] = val;
    }

    public void SetVal(int ind, double val)
    {
        vals[ind] = val;
    }

    public void AddVal(int ind, double val)
    {
        vals[ind] += val;
    }

    public double GetVal(int ind)
    {
        return vals[ind];
    }

    /// <summary>
    /// Length fixed at construction; the fill loops use it instead of vals.Length.
    /// </summary>
    int nval;
    public double[] vals;
}
