/*
 * Static helpers that map numbers between Rhino intervals, blend System.Drawing colours by a
 * weight, and list the six unit offsets to the face neighbours of a voxel cell.
 */
using Rhino.Geometry;
using System.Drawing;
using tOposCore.Model.VoxelGrid;

namespace tOposCore.Utilities
{
  public static class Utility
  {
    #region Mapping

    /// <summary>
    /// Truncates toward zero: 0.5 gives 127.
    /// </summary>
    public static int DoubleToColor(double Value)
    {
      return ((int) (Value * 255));
    }

    /// <summary>
    /// Clamps values below StartDomain.T0 to EndDomain.T0 and maps values inside StartDomain
    /// linearly; anything else returns EndDomain.T1. Example: 5 in [0,10] mapped to [0,255] gives
    /// 127.5.
    /// </summary>
    public static double Map(double Value, Interval StartDomain, Interval EndDomain)
    {
      if ( Value < StartDomain.T0 )
        return EndDomain.T0;
      if ( StartDomain.IncludesParameter(Value) )
        return ((Value - StartDomain.T0) * (EndDomain.T1 - EndDomain.T0) / (StartDomain.T1 - StartDomain.T0)) +
               EndDomain.T0;
      return EndDomain.T1;
    }

    /// <summary>
    /// Same clamping and linear mapping as the double overload, with the result cast to float.
    /// </summary>
    public static float Map(float Value, Interval StartDomain, Interval EndDoamin)
    {
      if ( Value < StartDomain.T0 )
        return (float) EndDoamin.T0;
      if ( StartDomain.IncludesParameter(Value) )
        return
          (float)
          (((Value - StartDomain.T0) * (EndDoamin.T1 - EndDoamin.T0) / (StartDomain.T1 - StartDomain.T0)) +
           EndDoamin.T0);
      return (float) EndDoamin.T1;
    }

    /// <summary>
    /// Value weights the start colour: 1 returns StartColour and 0 returns EndColour. Example:
    /// Value 0.25 with start R 200 and end R 0 gives R 50, with each channel truncated by the byte
    /// cast.
    /// </summary>
    public static Color Map(double Value, Color StartColour, Color EndColour)
    {
      byte R = (byte) ((StartColour.R*Value) + (EndColour.R * (1 - Value)));
      byte G = (byte) ((StartColour.G*Value) + (EndColour.G * (1 - Value)));
      byte B = (byte) ((StartColour.B*Value) + (EndColour.B * (1 - Value)));
      return Color.FromArgb(R, G, B);
    }

    /// <summary>
    /// Value is doubled, so -0.5 or less returns StartColor, 0 returns MidColor and 0.5 or more
    /// returns EndColor. Example: -0.25 becomes a weight of 0.5, halfway between StartColor and
    /// MidColor.
    /// </summary>
    public static Color Map(double Value, Color StartColor, Color MidColor, Color EndColor)
    {
      Value *= 2;
      if ( Value <= -1 )
      {
        return StartColor;
      }
      if ( (Value > -1) && (Value < 0) )
      {
        Value *= -1;
        byte R = (byte) ((StartColor.R*Value) + (MidColor.R*(1 - Value)));
        byte G = (byte) ((StartColor.G*Value) + (MidColor.G*(1 - Value)));
        byte B = (byte) ((StartColor.B*Value) + (MidColor.B*(1 - Value)));
        return Color.FromArgb(R, G, B);
      }
      if ( (Value >= 0) && (Value < 1) )
      {
        byte R = (byte) ((EndColor.R*Value) + (MidColor.R*(1 - Value)));
        byte G = (byte) ((EndColor.G*Value) + (MidColor.G*(1 - Value)));
        byte B = (byte) ((EndColor.B*Value) + (MidColor.B*(1 - Value)));
        return Color.FromArgb(R, G, B);
      }
      return EndColor;
    }
    #endregion Mapping

    /// <summary>
    /// Each offset moves one step along a single axis, in the order Back, Front, Bottom, Right,
    /// Top, Left.
    /// </summary>
    public static Vector3i[] boxPattern = new[]
      {
        new Vector3i(0, 0, -1), // Back
        new Vector3i(0, 0, +1), // Front
        new Vector3i(0, -1, 0), // Bottom
        new Vector3i(+1, 0, 0), // Right
        new Vector3i(0, +1, 0), // Top
        new Vector3i(-1, 0, 0) // Left
      };

  }

}
