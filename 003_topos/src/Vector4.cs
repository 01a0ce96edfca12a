/*
 * Bundles four double values into one mutable struct.
 */
using System;

using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Display;

public struct Vector4
{
    public Double x;
    public Double y;
    public Double z;
    public Double w;


    /// <summary>
    /// Arguments vx and vy are stored in z and w.
    /// </summary>
    public Vector4(Double x, Double y, Double vx, Double vy)
    {
        this.x = x;
        this.y = y;
        this.z = vx;
        this.w = vy;
    }
}
