using System.Collections.Generic;
using System.Threading.Tasks;
using TGS.BaseData;
using TGS.BasePB;

namespace WellDataAssist
{
    public class WellTrackThinning
    {
        private const double Max_Dist = 1;
        private const uint Hole_Azi = 105;

        /// <summary>
        /// Thins a track by keeping only the points needed so that every dropped point lies within
        /// the distance threshold of the chord between kept points. Tracks with fewer than three
        /// points are returned unchanged.
        /// </summary>
        public static WellDataDeviation ThinningWellTrackPts(WellDataDeviation dev)
        {
            if (dev.Xs.Count < 3)
            {
                return dev;
            }
            WellDataDeviation newDev = new WellDataDeviation();
            // One output array per attribute key, so every key of the input also appears in the
            // result, even when it has no values.
            Dictionary<uint, FloatArray> lstData = new Dictionary<uint, FloatArray>();
            foreach (uint attribid in dev.Datas.Keys)
            {
                lstData.Add(attribid, new FloatArray());
            }
            AddNewData(newDev, dev, lstData, 0);

            // j is the start of the current chord, always the last point kept, and i its candidate
            // end; the scan starts at 2 because point 0 is already kept and point 1 can never be
            // dropped from a chord that only spans it.
            int i = 2;
            int j = 0;
            for (; i < dev.Xs.Count; i++)
            {
                // An exact 180 degree azimuth flip between neighbours forces both points to be
                // kept, i-1 only if it is not kept already, and restarts the chord at i.
                if (CheckPtAzzimAngle(dev, i))//The angle between i and i-1 equals 180;
                {
                    if (j != i - 1)
                    {
                        AddNewData(newDev, dev, lstData, i - 1);
                    }
                    j = i;
                    AddNewData(newDev, dev, lstData, i);
                    continue;
                }
                if (IsSelectedPt(dev, j, i))
                {
                    j = i - 1;
                    AddNewData(newDev, dev, lstData, j);
                }
            }
            // The last point is always kept, once, so the thinned track keeps both original
            // endpoints.
            if (j != dev.Xs.Count - 1)
            {
                AddNewData(newDev, dev, lstData, dev.Xs.Count - 1);
            }
            foreach (KeyValuePair<uint, FloatArray> pair in lstData)
            {
                if (pair.Value.Values.Count > 0)
                {
                    newDev.Datas.Add(pair.Key, pair.Value);
                }
                else
                {
                    newDev.Datas.Add(pair.Key, new FloatArray());
                }
            }
            return newDev;
        }

        /// <summary>
        /// Appends point posIndex to the output; attributes with no values are skipped so their
        /// arrays stay empty rather than misaligned.
        /// </summary>
        private static void AddNewData(WellDataDeviation newDev, WellDataDeviation dev, Dictionary<uint, FloatArray> lstData, int posIndex)
        {
            newDev.Xs.Add(dev.Xs[posIndex]);
            newDev.Ys.Add(dev.Ys[posIndex]);
            foreach (uint uid in dev.Datas.Keys)
            {
                var lstValue = dev.Datas[uid].Values;
                if (lstValue.Count > 0)
                {
                    lstData[uid].Values.Add(lstValue[posIndex]);
                }
            }
        }

        /// <summary>
        /// Returns true when any point from PosStart up to PosEnd-1 lies off the line through
        /// PosStart and PosEnd by more than the threshold. The comparison uses the squared
        /// distance, so Max_Dist is a squared limit.
        /// </summary>
        private static bool IsSelectedPt(WellDataDeviation dev, int PosStart, int PosEnd)
        {
            bool selected = false;
            double a = dev.Ys[PosEnd] - dev.Ys[PosStart];
            double b = dev.Xs[PosStart] - dev.Xs[PosEnd];
            Parallel.For(PosStart, PosEnd, (int index, ParallelLoopState state) =>
             {
                 double nx, ny;
                 double x = dev.Xs[index] - dev.Xs[PosStart];
                 double y = dev.Ys[index] - dev.Ys[PosStart];
                 // When the point already lies on the line its projection is the point itself,
                 // which also avoids dividing by zero when start and end coincide.
                 if (System.Math.Abs(a * x + b * y) < 1e-13)
                 {
                     nx = x;
                     ny = y;
                 }
                 else
                 {
                     nx = (b * (b * x - a * y)) / (a * a + b * b);
                     ny = (a * (-b * x + a * y)) / (a * a + b * b);
                 }
                 // The loop is stopped on the first far point; selected is only ever set to true, so
                 // concurrent writes from several iterations still agree.
                 if (System.Math.Pow(nx - x, 2) + System.Math.Pow(ny - y, 2) > Max_Dist)
                 {
                     state.Stop();
                     selected = true;
                 }
             });
            return selected;
        }

        private static bool CheckPtAzzimAngle(WellDataDeviation dev, int posEnd)
        {
            if (!dev.Datas.ContainsKey(Hole_Azi))
            {
                return false;
            }
            var lstValue = dev.Datas[Hole_Azi];
            if (lstValue.Values.Count == 0)
            {
                return false;
            }
            // Exact equality, so only a difference of exactly 180 counts, with no tolerance.
            if (System.Math.Abs(lstValue.Values[posEnd] - lstValue.Values[posEnd - 1]) == 180)
            {
                return true;
            }
            return false;
        }
    }
}
