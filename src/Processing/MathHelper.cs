/*
 * Converts degrees to radians; for example, 90 becomes π/2.
 */
using System;
using System.Windows.Media.Media3D;

namespace ComplexAlloysVisualisation
{
    class MathHelper
    {
        internal static double DegToRad(double degrees)
        {
            return (degrees / 180) * Math.PI;
        }
    }
}
