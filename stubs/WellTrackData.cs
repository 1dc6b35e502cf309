// Stand-in for the host platform's track wrapper and table helper, which are absent here.
// WellTrackData serves the two uses the library makes of it: a live view over one track point,
// whose values are read from and written into the point's row, and the well path that
// WellDataLoader hands back (WellCode, Wellname, NormalSegs).
using System.Collections.Generic;
using TGS.BaseData;
using TGS.BasePB;

namespace TGS.DataInterface.DataModel.Wrapper
{
    public class WellTrackData
    {
        private const string RemarkField = "REMARK";
        private readonly IPoint _point;

        public WellTrackData()
        {
        }

        public WellTrackData(IPoint point)
        {
            _point = point;
        }

        /// <summary>
        /// Whether the track tables hold absolute X and Y. Without them a station carries only
        /// its offsets from the station before.
        /// </summary>
        public static bool AbsoluteXY { get; set; }

        public static bool HasXY() => AbsoluteXY;

        public string WellCode { get; set; }
        public string Wellname { get; set; }
        public List<TrackData> NormalSegs { get; } = new List<TrackData>();

        public string DepthField => "MD";
        public string TvdField => "TVD";
        public string TvdssField => "TVDSS";
        public string IncField => "INC";
        public string AzimField => "AZIM";
        public string XField => "X";
        public string YField => "Y";
        public string XDeltField => "XOFFSET";
        public string YDeltField => "YOFFSET";
        public string DogLegField => "DOGLEG";
        public string GTFField => "GTF";
        public string VSectionField => "VS";
        public string ThlField => "THL";
        public string TwtField => "TWT";
        public string TvTField => "TVT";
        public string TstField => "TST";

        public double Md { get => Get(DepthField); set => _point.setValue(DepthField, value); }
        public double Tvd { get => Get(TvdField); set => _point.setValue(TvdField, value); }
        public double Tvdss { get => Get(TvdssField); set => _point.setValue(TvdssField, value); }
        public double Angle { get => Get(IncField); set => _point.setValue(IncField, value); }
        public double Azim { get => Get(AzimField); set => _point.setValue(AzimField, value); }
        public double X { get => Get(XField); set => _point.setValue(XField, value); }
        public double Y { get => Get(YField); set => _point.setValue(YField, value); }
        public double XOffset { get => Get(XDeltField); set => _point.setValue(XDeltField, value); }
        public double YOffset { get => Get(YDeltField); set => _point.setValue(YDeltField, value); }
        public double Dogleg { get => Get(DogLegField); set => _point.setValue(DogLegField, value); }
        public double ToolDeg { get => Get(GTFField); set => _point.setValue(GTFField, value); }
        public double VSection { get => Get(VSectionField); set => _point.setValue(VSectionField, value); }
        public double Thl { get => Get(ThlField); set => _point.setValue(ThlField, value); }
        public double Twt { get => Get(TwtField); set => _point.setValue(TwtField, value); }
        public double Tvt { get => Get(TvTField); set => _point.setValue(TvTField, value); }
        public double Tst { get => Get(TstField); set => _point.setValue(TstField, value); }
        public string Remark => _point.getValue(RemarkField)?.ToString();

        /// <summary>A field the point lacks, or holds no number in, reads as 0.</summary>
        private double Get(string field) => _point.tryGetNumerical(field, out double value) ? value : 0;
    }
}

namespace TGS.DataInterface.DataModel.Interface.VarCollection
{
    public class TableHelper
    {
        public static TableHelper Instance { get; } = new TableHelper();

        /// <summary>
        /// The stand-in's track tables have one layout, which names each column by its sign in
        /// upper case: thl is THL, the column WellTrackData.ThlField names.
        /// </summary>
        public string GetFieldName(string tabType, string fieldSign) => fieldSign.ToUpperInvariant();
    }
}
