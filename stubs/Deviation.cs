// Stand-in for the host platform's deviation helpers (TGS.DataInterface.Deviation), which are
// absent here: interpolation along a well's stations, a station by minimum curvature, TVT and TST
// below dipping markers, and time-depth pairs from the well's log curves.
using System;
using System.Collections.Generic;
using System.Linq;
using TGS.BaseData;
using TGS.DataInterface.DataModel.Entity;
using TGS.DataInterface.DataModel.Wrapper;

namespace TGS.DataInterface.Deviation
{
    public class AdjustParam
    {
        public double Md { get; set; }
        public double Tvd { get; set; }
        public double InclineAngle { get; set; }
        public double Azimuth { get; set; }

        public void SetData(WellTrackData track)
        {
            Md = track.Md;
            Tvd = track.Tvd;
            InclineAngle = track.Angle;
            Azimuth = track.Azim;
        }
    }

    public static class DeviationAdjust
    {
        public static AdjustParam GetMdToTvdData(double md, List<AdjustParam> stations, WellBasic wellBasic) => Interpolate(stations, s => s.Md, md);

        public static AdjustParam GetTvdToMdData(double tvd, List<AdjustParam> stations, WellBasic wellBasic) => Interpolate(stations, s => s.Tvd, tvd);

        /// <summary>
        /// The station at value, between the two stations that bracket it by key; beyond the
        /// stations the end segment is extended. Azimuth turns the short way round.
        /// </summary>
        private static AdjustParam Interpolate(List<AdjustParam> stations, Func<AdjustParam, double> key, double value)
        {
            int i = 0;
            while (i < stations.Count - 2 && key(stations[i + 1]) < value)
            {
                i++;
            }
            AdjustParam a = stations[i], b = stations[i + 1];
            double t = (value - key(a)) / (key(b) - key(a));
            double turn = ((b.Azimuth - a.Azimuth) % 360 + 540) % 360 - 180;
            return new AdjustParam
            {
                Md = a.Md + t * (b.Md - a.Md),
                Tvd = a.Tvd + t * (b.Tvd - a.Tvd),
                InclineAngle = a.InclineAngle + t * (b.InclineAngle - a.InclineAngle),
                Azimuth = ((a.Azimuth + t * turn) % 360 + 360) % 360
            };
        }
    }

    /// <summary>A marker pick: its MD, TVD and position, and the dip of its surface.</summary>
    public class DipData
    {
        public double Md { get; set; }
        public double Tvd { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Dip { get; set; }
        public double DipAzimuth { get; set; }
    }

    public static class CalculateTrackData
    {
        /// <summary>
        /// Computes cur from prev and cur's MD, inclination and azimuth by minimum curvature, and
        /// writes TVD, TVDSS, the offsets from prev, X and Y, dogleg (degrees per 30 m) and THL,
        /// the horizontal length along the path, into cur's point.
        /// </summary>
        public static void GetCurrentTrackData(WellTrackData prev, WellTrackData cur, WellBasic wellBasic)
        {
            double cl = cur.Md - prev.Md;
            var step = MinimumCurvature.Step(cl, prev.Angle, prev.Azim, cur.Angle, cur.Azim);
            cur.Tvd = prev.Tvd + step.Tvd;
            cur.Tvdss = wellBasic.ElevKB - cur.Tvd;
            cur.XOffset = step.East;
            cur.YOffset = step.North;
            cur.X = prev.X + step.East;
            cur.Y = prev.Y + step.North;
            cur.Dogleg = cl > 0 ? step.Dogleg * 180 / Math.PI * 30 / cl : 0;
            cur.Thl = prev.Thl + Math.Sqrt(step.North * step.North + step.East * step.East);
        }

        /// <summary>Reads marker points with the columns TVD, X, Y, DIP and DIP_AZIM, by depth.</summary>
        public static List<DipData> GetDipList(List<IPoint> markers)
        {
            return markers.Select(m => new DipData
            {
                Md = m.getDepth(),
                Tvd = Number(m, "TVD"),
                X = Number(m, "X"),
                Y = Number(m, "Y"),
                Dip = Number(m, "DIP"),
                DipAzimuth = Number(m, "DIP_AZIM")
            }).OrderBy(d => d.Md).ToList();
        }

        /// <summary>
        /// Writes into each point, from the deepest marker at or above it, TVT, the vertical
        /// distance below the marker's plane, and TST = TVT × cos(dip). A point above every
        /// marker is left as it is.
        /// </summary>
        public static void CalculateTvtAndTst(List<DipData> dips, List<IPoint> points)
        {
            foreach (IPoint point in points)
            {
                var track = new WellTrackData(point);
                DipData marker = dips.LastOrDefault(d => d.Md <= track.Md);
                if (marker == null)
                {
                    continue;
                }
                double dip = marker.Dip * Math.PI / 180, dipAzimuth = marker.DipAzimuth * Math.PI / 180;
                double planeTvd = marker.Tvd + Math.Tan(dip) * ((track.X - marker.X) * Math.Sin(dipAzimuth) + (track.Y - marker.Y) * Math.Cos(dipAzimuth));
                track.Tvt = track.Tvd - planeTvd;
                track.Tst = track.Tvt * Math.Cos(dip);
            }
        }

        private static double Number(IPoint point, string field) => point.tryGetNumerical(field, out double value) ? value : 0;
    }

    /// <summary>A TVDSS and its two-way time; pairs without time carry NullValue.</summary>
    public class TwtAndTvdss
    {
        public const double NullValue = -999.25;

        public double Twt { get; set; }
        public double Tvdss { get; set; }

        /// <summary>Pairs the samples of the OWT and TVDSS curves: TWT is twice OWT.</summary>
        public static List<TwtAndTvdss> GetTwtAndTvdss(ICurve owt, ICurve tvdss)
        {
            return owt.Values.Zip(tvdss.Values, (o, z) => new TwtAndTvdss { Twt = 2 * o, Tvdss = z }).ToList();
        }

        public static List<TwtAndTvdss> GetTwtAndTvdss_nullTwt(ICurve tvdss)
        {
            return (tvdss?.Values ?? new double[0]).Select(z => new TwtAndTvdss { Twt = NullValue, Tvdss = z }).ToList();
        }
    }

    public static class TwtFormula
    {
        /// <summary>
        /// TWT at tvdss, interpolated between the two pairs with time that bracket it; NullValue
        /// where none do.
        /// </summary>
        public static double GetTwtByTvdss(double tvdss, List<TwtAndTvdss> pairs)
        {
            List<TwtAndTvdss> timed = pairs.Where(p => p.Twt != TwtAndTvdss.NullValue).OrderByDescending(p => p.Tvdss).ToList();
            for (int i = 0; i + 1 < timed.Count; i++)
            {
                TwtAndTvdss a = timed[i], b = timed[i + 1];
                if (tvdss <= a.Tvdss && tvdss >= b.Tvdss)
                {
                    return a.Twt + (tvdss - a.Tvdss) * (b.Twt - a.Twt) / (b.Tvdss - a.Tvdss);
                }
            }
            return TwtAndTvdss.NullValue;
        }
    }
}
