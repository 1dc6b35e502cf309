// Stand-in for the native survey engine wrapper (OSTWrapper), which is absent here. It keeps the
// imported stations by index and computes them by survey type, in the engine's own units: feet,
// degrees, and degrees per 100 ft for dogleg, build and turn. The curvature and spline types are
// computed with straight chords between the given positions, not with curved or spline paths.
using System;
using System.Collections.Generic;
using System.Linq;
using TGS.DataInterface.Deviation;

namespace OSTWrapper
{
    /// <summary>The survey types, in the order the calculators take them.</summary>
    public enum OSTSryType
    {
        MdIncAzi,
        Inertial,
        IncOnly,
        Curvature,
        Spline
    }

    public class WRParam
    {
    }

    public class OSTInterp
    {
    }

    public class SurveyCalcParam
    {
        public int SvyType { get; set; }
        public bool RawMagnetic { get; set; }
        public double MD { get; set; }
        public double INC { get; set; }
        /// <summary>Also the azimuth that an inclination-only survey holds.</summary>
        public double AZI { get; set; }
        public double TVD { get; set; }
        public double NS { get; set; }
        public double EW { get; set; }
    }

    public class SurveyCalcData
    {
        public double MD { get; set; }
        public double INC { get; set; }
        public double AZI { get; set; }
        public double TVD { get; set; }
        public double NS { get; set; }
        public double EW { get; set; }
        public double CL { get; set; }
        public double DogLeg { get; set; }
        public double Build { get; set; }
        public double Turn { get; set; }
        public double TFace { get; set; }
        public double VSEC { get; set; }
    }

    public class PlanResult
    {
        public double PlanMD { get; set; }
        public double PlanINC { get; set; }
        public double PlanAZI { get; set; }
        public double PlanTVD { get; set; }
        public double PlanNS { get; set; }
        public double PlanEW { get; set; }
        public double PlanCL { get; set; }
        public double PlanDogleg { get; set; }
        public double PlanBuild { get; set; }
        public double PlanTurn { get; set; }
        public double PlanTFace { get; set; }
        public double PlanVSec { get; set; }
        public short Flag { get; set; }
    }

    public class OSTSurvey
    {
        private readonly List<SurveyCalcData> _stations = new List<SurveyCalcData>();
        private SurveyCalcParam _param = new SurveyCalcParam();
        private bool _overwrite;

        /// <summary>Mode 1: an import at an index already held replaces that station; else it is inserted there.</summary>
        public void SvyDataOverWriteAppendProc(int mode) => _overwrite = mode == 1;

        public void ClearSurveyData() => _stations.Clear();

        public void SetSurveyCalcParm(SurveyCalcParam param, WRParam wrParam) => _param = param;

        public void ImportOneSvyData(SurveyCalcData data, int index)
        {
            if (_overwrite && index < _stations.Count)
            {
                _stations[index] = data;
            }
            else
            {
                _stations.Insert(index, data);
            }
        }

        public int GetSurveyNum() => _stations.Count;

        public SurveyCalcData GetOneSvyData(int index) => _stations[index];

        /// <summary>
        /// From the first station on: MD/INC/AZI and inclination-only surveys give TVD, NS and EW
        /// by minimum curvature; inertial surveys keep their positions; curvature and spline
        /// surveys give MD, INC and AZI from the chords between positions. Every type then gets
        /// course length, dogleg, build, turn, toolface and the vertical section along the
        /// closure from the first station to the last.
        /// </summary>
        public void ComputeSurvey(int svyType)
        {
            var type = (OSTSryType)svyType;
            bool fromPositions = type == OSTSryType.Curvature || type == OSTSryType.Spline;
            for (int i = 0; i < _stations.Count; i++)
            {
                SurveyCalcData cur = _stations[i];
                if (type == OSTSryType.IncOnly)
                {
                    cur.AZI = _param.AZI;
                }
                if (i == 0)
                {
                    continue;
                }
                SurveyCalcData prev = _stations[i - 1];
                if (fromPositions)
                {
                    double north = cur.NS - prev.NS, east = cur.EW - prev.EW, down = cur.TVD - prev.TVD;
                    double across = Math.Sqrt(north * north + east * east);
                    cur.MD = prev.MD + Math.Sqrt(across * across + down * down);
                    cur.INC = Degrees(Math.Atan2(across, down));
                    cur.AZI = across > 0 ? (Degrees(Math.Atan2(east, north)) + 360) % 360 : prev.AZI;
                    if (i == 1)
                    {
                        prev.INC = cur.INC;
                        prev.AZI = cur.AZI;
                    }
                }
                cur.CL = cur.MD - prev.MD;
                var step = MinimumCurvature.Step(cur.CL, prev.INC, prev.AZI, cur.INC, cur.AZI);
                if (type == OSTSryType.MdIncAzi || type == OSTSryType.IncOnly)
                {
                    cur.TVD = prev.TVD + step.Tvd;
                    cur.NS = prev.NS + step.North;
                    cur.EW = prev.EW + step.East;
                }
                cur.DogLeg = Per100Ft(Degrees(step.Dogleg), cur.CL);
                cur.Build = Per100Ft(cur.INC - prev.INC, cur.CL);
                cur.Turn = Per100Ft(((cur.AZI - prev.AZI) % 360 + 540) % 360 - 180, cur.CL);
                cur.TFace = ToolFace(prev, cur);
            }
            if (_stations.Count == 0)
            {
                return;
            }
            SurveyCalcData first = _stations[0], last = _stations[_stations.Count - 1];
            double closure = Math.Atan2(last.EW - first.EW, last.NS - first.NS);
            foreach (SurveyCalcData station in _stations)
            {
                station.VSEC = (station.NS - first.NS) * Math.Cos(closure) + (station.EW - first.EW) * Math.Sin(closure);
            }
        }

        /// <summary>The total dogleg below start over the MD span from start, in degrees per 100 ft.</summary>
        public double CalcTorture(double start)
        {
            return Per100Ft(TotalDogleg(start), _stations[_stations.Count - 1].MD - start);
        }

        /// <summary>
        /// log10(MD × along-hole departure × tortuosity / TVD) at the last station: the departure
        /// is the horizontal length along the path, the tortuosity the total dogleg in degrees.
        /// Plans and actual surveys are computed alike.
        /// </summary>
        public double DDI(bool plan)
        {
            double departure = 0;
            for (int i = 1; i < _stations.Count; i++)
            {
                double north = _stations[i].NS - _stations[i - 1].NS, east = _stations[i].EW - _stations[i - 1].EW;
                departure += Math.Sqrt(north * north + east * east);
            }
            SurveyCalcData last = _stations[_stations.Count - 1];
            return Math.Log10(last.MD * departure * TotalDogleg(double.NegativeInfinity) / last.TVD);
        }

        private double TotalDogleg(double start) => _stations.Skip(1).Where(s => s.MD > start).Sum(s => s.DogLeg * s.CL / 100);

        private static double ToolFace(SurveyCalcData prev, SurveyCalcData cur)
        {
            double i1 = Radians(prev.INC), i2 = Radians(cur.INC), turn = Radians(cur.AZI - prev.AZI);
            double right = Math.Sin(i2) * Math.Sin(turn);
            double up = Math.Sin(i2) * Math.Cos(i1) * Math.Cos(turn) - Math.Cos(i2) * Math.Sin(i1);
            return (Degrees(Math.Atan2(right, up)) + 360) % 360;
        }

        private static double Per100Ft(double value, double length) => length > 0 ? value * 100 / length : 0;

        private static double Degrees(double radians) => radians * 180 / Math.PI;

        private static double Radians(double degrees) => degrees * Math.PI / 180;
    }
}
