// Part of the stand-ins for the host's deviation helpers and the native survey engine, which are
// absent here: one step of the minimum-curvature method, which both use.
using System;

namespace TGS.DataInterface.Deviation
{
    internal static class MinimumCurvature
    {
        /// <summary>
        /// The step from station 1 to station 2 over the course length cl, with angles in degrees:
        /// the change in TVD, north and east, and the dogleg in radians.
        /// </summary>
        public static (double Tvd, double North, double East, double Dogleg) Step(double cl, double inc1, double azi1, double inc2, double azi2)
        {
            double i1 = inc1 * Math.PI / 180, i2 = inc2 * Math.PI / 180;
            double a1 = azi1 * Math.PI / 180, a2 = azi2 * Math.PI / 180;
            double dogleg = Math.Acos(Math.Clamp(Math.Cos(i2 - i1) - Math.Sin(i1) * Math.Sin(i2) * (1 - Math.Cos(a2 - a1)), -1, 1));
            double factor = dogleg > 1e-9 ? 2 / dogleg * Math.Tan(dogleg / 2) : 1;
            double half = cl / 2 * factor;
            return (half * (Math.Cos(i1) + Math.Cos(i2)),
                    half * (Math.Sin(i1) * Math.Cos(a1) + Math.Sin(i2) * Math.Cos(a2)),
                    half * (Math.Sin(i1) * Math.Sin(a1) + Math.Sin(i2) * Math.Sin(a2)),
                    dogleg);
        }
    }
}
