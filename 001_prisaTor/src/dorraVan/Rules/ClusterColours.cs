using System;
using System.Drawing;
using Rhino.Display;

namespace dorraVan.Rules
{
    /// <summary>
    /// Colours that mark clusters split off by DisentangleClusters.
    /// </summary>
    internal static class ClusterColours
    {
        private static readonly Random random = new Random();

        /// <summary>
        /// A random fully saturated colour, one per batch of clusters.
        /// </summary>
        internal static Color RandomColour()
        {
            return new ColorHSV(random.NextDouble(), 1d, 1d).ToArgbColor();
        }

        /// <summary>
        /// A copy of the icon with every pixel blended half way to the colour, its transparency kept.
        /// </summary>
        internal static Bitmap Tint(Bitmap icon, Color color)
        {
            Bitmap tinted = new Bitmap(icon);
            for (int x = 0; x < tinted.Width; x++)
            {
                for (int y = 0; y < tinted.Height; y++)
                {
                    Color pixel = tinted.GetPixel(x, y);
                    tinted.SetPixel(x, y, Color.FromArgb(pixel.A, (pixel.R + color.R) / 2, (pixel.G + color.G) / 2, (pixel.B + color.B) / 2));
                }
            }
            return tinted;
        }
    }
}
