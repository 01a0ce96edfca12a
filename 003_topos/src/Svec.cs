/*
 * Keeps a sparse vector as two parallel arrays: ascending indices with no repeats, and their
 * values, both exactly len long. AddVal either adds into a matching entry or inserts a new one in
 * order, using lower_bound to find the slot and copying into arrays one longer. Zero keeps the
 * stored indices and sets their values to zero; Clear drops every entry.
 */
using System;

public class Svec {
    private double[] vals;
    private int[] indx;
    private int len;

    public Svec() {
        vals = null;
        indx = null;
        len = 0;
    }

    public int GetLen() {
        return len;
    }
    /// <summary>
    /// Returns the field itself, not a copy; each insertion by AddVal replaces it, so a held
    /// reference stops tracking the vector.
    /// </summary>
    public int[] GetInd() {
        return indx;
    }
    public double[] GetVal() {
        return vals;
    }

    public void Zero() {
        if (len != 0) {
            for (int ii = 0; ii < len; ii++) {
                vals[ii] = 0;
            }
        }
    }

    public void Clear() {
        vals = null;
        indx = null;
        len = 0;
    }

    public void AddVal(int ind, double val) {
        if (len != 0) {
            // With two or more entries, pos is the last slot whose index is not above ind, or 0
            // when ind is below them all, so a new entry goes right after pos. Example: indices
            // [2,5] and ind 3 give pos 0, and 3 lands at slot 1.
            int pos = lower_bound(indx, len, ind);
            if (pos < len) {
                if (ind == indx[pos]) { vals[pos] = vals[pos] + val; return; }
            }
            if (pos == 0 && ind < indx[pos]) {
                len++;
                double[] temp = new double[len];
                int[] temp1 = new int[len];
                temp[0] = val;
                temp1[0] = ind;
                Array.Copy(vals, 0, temp, 1, len - 1);
                Array.Copy(indx, 0, temp1, 1, len - 1);
                indx = temp1;
                vals = temp;
            } else {
                // pos equals len only through the one-entry case in lower_bound, when ind is above
                // the sole index.
                if (pos == len) {
                    len++;
                    double[] temp = new double[len];
                    int[] temp1 = new int[len];
                    Array.Copy(vals, 0, temp, 0, len - 1);
                    Array.Copy(indx, 0, temp1, 0, len - 1);
                    temp[len - 1] = val;
                    temp1[len - 1] = ind;
                    indx = temp1;
                    vals = temp;
                } else {
                    //                   pos < len
                    int pos1 = pos + 1;
                    len++;
                    double[] temp = new double[len];
                    int[] temp1 = new int[len];
                    Array.Copy(vals, 0, temp, 0, pos1);
                    Array.Copy(indx, 0, temp1, 0, pos1);
                    temp[pos1] = val;
                    temp1[pos1] = ind;
                    Array.Copy(vals, pos1, temp, pos1 + 1, len - pos1 - 1);
                    Array.Copy(indx, pos1, temp1, pos1 + 1, len - pos1 - 1);
                    indx = temp1;
                    vals = temp;
                }
            }
        } else {
            vals = new double[1];
            indx = new int[1];
            len = 1;
            indx[0] = ind;
            vals[0] = val;
        }
    }

    /// <summary>
    /// Binary search over the first ll entries of iv, which must be ascending: it narrows [m1,m2]
    /// until they are adjacent, then takes m2 if ik is at least iv[m2], else m1. Example: iv [2,5]
    /// and ik 7 give 1.
    /// </summary>
    public int lower_bound(int[] iv, int ll, int ik) {
        int pos = 0;
        if (ll != 0) {
            int m1 = 0; int m2 = ll - 1;
            if (ll == 1) {
                if (ik <= iv[0]) { return pos; } else { return pos = 1; }
            }
            bool stop = false;
            int mm = (m1 + m2) / 2;
            while (!stop) {
                if (ik < iv[mm]) { m2 = mm; } else {
                    if (ik > iv[mm]) { m1 = mm; } else {
                        if (ik == iv[mm]) { pos = mm; stop = true; }
                    }
                }
                mm = (m1 + m2) / 2;
                if (Math.Abs(m1 - m2) < 2) {
                    if (ik < iv[m2]) {
                        pos = m1;
                    } else {
                        pos = m2;

                    }
                    stop = true;
                }
            }
            return pos;
        } else { return 0; };
    }
}
