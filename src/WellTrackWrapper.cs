/*
 * Turns a well's list of track points into deviation data. The output is either parallel float
 * series keyed by the TrackWrapper numbers plus X and Y positions in a WellDataDeviation, or a
 * DataTable whose values are converted to the display units of a UnitSystemManager. Each builder
 * first checks that there are at least two points and, if so, calls CheckTrackColumn, which probes
 * the first point for the optional THL, TWT, TVT and TST fields and sets the Has flags that decide
 * which optional series exist. Positions come from each point's absolute X and Y when
 * WellTrackData.HasXY() is true, otherwise from _coord plus a running sum of offsets. The range
 * queries cut the track to an MD or TVDSS window through PushTrackData and then interpolate the
 * end points onto the window bounds, while CalcWellDevitionVSection sends a full deviation to an
 * external survey algorithm and writes the returned vertical-section values back onto the points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TGS.DataInterface.DataModel.Wrapper;
using TGS.BasePB;
using TGS.BaseData;
using TGS.Config;
using TGS.Config.UnitSystem;
using System.Data;
using TGS.DataInterface.DataModel.Interface;
using TGS.DataInterface.DataModel;
using Google.Protobuf;

namespace WellDataAssist
{
    /// <summary>
    /// One instance wraps one track list and one start coordinate. The Has flags are instance state
    /// that every CheckTrackColumn call rewrites, so they describe the track only after a builder
    /// method has run on this instance.
    /// </summary>
    public class WellTrackWrapper
    {
        /// <summary>
        /// Numeric keys of the series in WellDataDeviation.Datas. The same keys are used for
        /// writing and for reading, including the VS series read back from the survey algorithm's
        /// result, so changing a value here changes where that series is stored and looked up
        /// everywhere.
        /// </summary>
        private static class TrackWrapper
        {
            public const uint MD = 0;
            public const uint TVD = 1;
            public const uint TVDSS = 2;
            public const uint OWT = 3;
            public const uint TWT = 4;
            public const uint TVT = 5;
            public const uint TST = 6;
            public const uint THL = 7;
            public const uint XOFF = 102;
            public const uint YOFF = 103;
            public const uint INC = 104;
            public const uint AZIM = 105;
            public const uint DOGLEG = 106;
            public const uint TOOLDEG = 107;
            public const uint VS = 111;
        }

        /// <summary>
        /// Group and item names looked up in the WELLADMIN system configuration; the item's value
        /// becomes _tabType.
        /// </summary>
        private static readonly string GROUP = "IWD";
        private static readonly string TABNAME = "TrackTableName";
        /// <summary>
        /// Track table type from configuration, or null when the configuration item is missing. It
        /// selects the field names returned by GetFieldName and the unit table passed to
        /// GetTableFieldUnit.
        /// </summary>
        private readonly string _tabType = null;
        /// <summary>
        /// Field signs that GetFieldName turns into the column names probed on the first point; the
        /// TWT sign is passed inline in CheckTrackColumn.
        /// </summary>
        private const string TvtSign = "Tvt";
        private const string TstSign = "Tst";
        private const string ThlSign = "thl";
        /// <summary>
        /// Optional-column flags. Only CheckTrackColumn sets them, from the first point, and they
        /// stay false until it runs.
        /// </summary>
        private bool _hasThl;
        private bool _hasOwt;
        private bool _hasTwt;
        private bool _hasTvt;
        private bool _hasTst;
        /// <summary>
        /// Track points in order; null when the first constructor receives a null IPointList.
        /// IsValidTrack guards the builders against null and against fewer than two points.
        /// </summary>
        private List<IPoint> _trackList = null;
        /// <summary>
        /// Start position: index 0 is X and index 1 is Y. It is the base of the running offset sum
        /// when absolute coordinates are absent, and the builders read both elements, so it needs
        /// at least two.
        /// </summary>
        private double[] _coord = null;
        /// <summary>
        /// When false, points whose Remark equals "True" are left out of GetWellDevition,
        /// GetVisualWellDataTable and GetVisualWellDevition; the range queries do not look at it.
        /// </summary>
        private bool _densify = true;
        #region 构造器

        /// <summary>
        /// Takes all points of the IPointList through getAllPoint. The track table type is read
        /// from configuration here, once, so this instance keeps the value it found at
        /// construction.
        /// </summary>
        public WellTrackWrapper(IPointList trackList, double[] coord, bool densify = true)
        {
            SCItem trackTableItem = BaseSysConfig.getInstance(SysConfigType.WELLADMIN).getConfigItem(GROUP, TABNAME);
            if (trackTableItem != null)
            {
                _tabType = trackTableItem.value.ToString();
            }
            // A null IPointList leaves _trackList null, which IsValidTrack later reports as an
            // unusable track.
            _trackList = trackList?.getAllPoint();
            _densify = densify;
            _coord = coord;
        }

        /// <summary>
        /// Stores the caller's list reference itself, so later changes the caller makes to that
        /// list are seen by every builder of this instance.
        /// </summary>
        public WellTrackWrapper(List<IPoint> trackList, double[] coord, bool densify = true)
        {
            SCItem trackTableItem = BaseSysConfig.getInstance(SysConfigType.WELLADMIN).getConfigItem(GROUP, TABNAME);
            if (trackTableItem != null)
            {
                _tabType = trackTableItem.value.ToString();
            }
            _trackList = trackList;
            _densify = densify;
            _coord = coord;
        }
        #endregion

        /// <summary>
        /// 获取井眼轨迹,以及斜井的辅助信息(X, Y, Tvd, Twt, Owt, Tst, Tvt, HGS...)
        /// </summary>
        /// <returns>井眼轨迹的管理类:WellDataDeviation</returns>
        public WellDataDeviation GetWellDevition()
        {
            // Builds the whole track in base units and returns null for a null or one-point track.
            // Each kept point adds one value to every created series and one entry to Xs and Ys,
            // so all of them stay the same length.
            WellDataDeviation wellDev = null;
            if (!IsValidTrack())
            {
                return wellDev;
            }
            // Must run before the Has checks below, since it sets the flags that decide which
            // optional series are created and filled.
            CheckTrackColumn();
            wellDev = new WellDataDeviation();
            FloatArray MdArray = new FloatArray();
            FloatArray TvdArray = new FloatArray();
            FloatArray TvdssArray = new FloatArray();
            FloatArray AngleArray = new FloatArray();
            FloatArray AzimArray = new FloatArray();
            FloatArray XArray = new FloatArray();
            FloatArray YArray = new FloatArray();
            FloatArray DogLegArray = new FloatArray();
            FloatArray ToolDegArray = new FloatArray();
            FloatArray VSectionArray = new FloatArray();
            FloatArray ThlArray = null;
            FloatArray TwtArray = null;
            FloatArray OwtArray = null;
            FloatArray TvtArray = null;
            FloatArray TstArray = null;
            wellDev.Datas.Add(TrackWrapper.MD, MdArray);
            wellDev.Datas.Add(TrackWrapper.TVD, TvdArray);
            wellDev.Datas.Add(TrackWrapper.TVDSS, TvdssArray);
            wellDev.Datas.Add(TrackWrapper.INC, AngleArray);
            wellDev.Datas.Add(TrackWrapper.AZIM, AzimArray);
            wellDev.Datas.Add(TrackWrapper.XOFF, XArray);
            wellDev.Datas.Add(TrackWrapper.YOFF, YArray);
            wellDev.Datas.Add(TrackWrapper.DOGLEG, DogLegArray);
            wellDev.Datas.Add(TrackWrapper.TOOLDEG, ToolDegArray);
            wellDev.Datas.Add(TrackWrapper.VS, VSectionArray);
            if (HasThl)
            {
                ThlArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.THL, ThlArray);
            }
            // OWT has no field of its own: its series exists only together with TWT and is filled
            // with half of each TWT value.
            if (HasTwt)
            {
                TwtArray = new FloatArray();
                OwtArray = new FloatArray();
               wellDev.Datas.Add(TrackWrapper.TWT, TwtArray);
               wellDev.Datas.Add(TrackWrapper.OWT, OwtArray);
            }
            if (HasTvt)
            {
                TvtArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.TVT, TvtArray);
            }
            if (HasTst)
            {
                TstArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.TST, TstArray);
            }
            WellTrackData wellTrack = null;
            // Running position for the case without absolute coordinates, starting at _coord.
            double defaultX = _coord[0];
            double defaultY = _coord[1];
            
            foreach (IPoint track in _trackList)
            {
                wellTrack = new WellTrackData(track);
                // Remark is compared with true.ToString(), which is "True"; any other text, null
                // included, counts as not remarked.
                bool remark = wellTrack.Remark == true.ToString();
                if (!_densify && remark)
                {
                    continue;
                }
                // Values are narrowed to float because every series is a FloatArray; Xs and Ys
                // take the values without that cast.
                MdArray.Values.Add((float)wellTrack.Md);
                TvdArray.Values.Add((float)wellTrack.Tvd);
                TvdssArray.Values.Add((float)wellTrack.Tvdss);
                AngleArray.Values.Add((float)wellTrack.Angle);
                AzimArray.Values.Add((float)wellTrack.Azim);
                XArray.Values.Add((float)wellTrack.XOffset);
                YArray.Values.Add((float)wellTrack.YOffset);
                DogLegArray.Values.Add((float)wellTrack.Dogleg);
                ToolDegArray.Values.Add((float)wellTrack.ToolDeg);
                VSectionArray.Values.Add((float)wellTrack.VSection);
                // HasXY is asked of WellTrackData without a point argument, not read from the
                // individual points, so one branch serves the whole loop.
                if (HasXY)
                {
                    wellDev.Xs.Add(wellTrack.X);
                    wellDev.Ys.Add(wellTrack.Y);
                }
                else
                {
                    // Each position is the previous one plus this point's offset. Example: _coord
                    // (1000, 2000) and offsets (0, 0), (3, 4), (5, -1) give X 1000, 1003, 1008 and
                    // Y 2000, 2004, 2003. Offsets of skipped remark points are never added.
                    defaultX += wellTrack.XOffset;
                    defaultY += wellTrack.YOffset;
                    wellDev.Xs.Add(defaultX);
                    wellDev.Ys.Add(defaultY);
                }
                if (HasThl)
                {
                    ThlArray.Values.Add((float)wellTrack.Thl);
                }
                if (HasTwt)
                {
                    TwtArray.Values.Add((float)wellTrack.Twt);
                    // Example: a TWT of 1200 gives an OWT of 600.
                    OwtArray.Values.Add((float)(wellTrack.Twt * 0.5f));
                }
                if (HasTvt)
                {
                    TvtArray.Values.Add((float)wellTrack.Tvt);
                }
                if (HasTst)
                {
                    TstArray.Values.Add((float)wellTrack.Tst);
                }
            }
            return wellDev;
        }

        /// <summary>
        /// 获取根据当前的单位系统显示的轨迹数据: 包含depth, tvd, tvdss, inc, azim, thl, twt, gtf, x, y...
        /// </summary>
        /// <param name="unitSysMgr"></param>
        /// <returns></returns>
        public DataTable GetVisualWellDataTable(UnitSystemManager unitSysMgr)
        {
            // Builds a display table with one row per kept point and values converted to the units
            // the unit system shows; returns null for a null or one-point track.
            if (!IsValidTrack())
            {
                return null;
            }
            // Maps field names of this track table type to unit information; fields with no entry
            // here stay in base units.
            Dictionary<string, FieldUnitInfo> fieldUnitDic = unitSysMgr.GetTableFieldUnit(_tabType);
            CheckTrackColumn();
            DataTable ret = new DataTable();
            // The conversions below are written onto these copyData results rather than onto the
            // points held in _trackList.
            List<IPoint> copiedList = new List<IPoint>();
            foreach (IPoint track in _trackList)
            {
                copiedList.Add(track.copyData() as IPoint);
            }
            // Column names come from the first point, while each row indexes columns by its own
            // point's field names, so all points have to report the same names for the row writes
            // to find their columns.
            WellTrackData firstTrack = new WellTrackData(copiedList[0]);
            // All sixteen columns are added whatever the Has flags say; when a flag is false its
            // column is never written and its cells stay DBNull.
            ret.Columns.Add(firstTrack.DepthField, typeof(double));
            ret.Columns.Add(firstTrack.IncField, typeof(double));
            ret.Columns.Add(firstTrack.AzimField, typeof(double));
            ret.Columns.Add(firstTrack.DogLegField, typeof(double));
            ret.Columns.Add(firstTrack.GTFField, typeof(double));
            ret.Columns.Add(firstTrack.ThlField, typeof(double));
            ret.Columns.Add(firstTrack.TstField, typeof(double));
            ret.Columns.Add(firstTrack.TvdField, typeof(double));
            ret.Columns.Add(firstTrack.TvdssField, typeof(double));
            ret.Columns.Add(firstTrack.TvTField, typeof(double));
            ret.Columns.Add(firstTrack.TwtField, typeof(double));
            ret.Columns.Add(firstTrack.VSectionField, typeof(double));
            ret.Columns.Add(firstTrack.XDeltField, typeof(double));
            ret.Columns.Add(firstTrack.XField, typeof(double));
            ret.Columns.Add(firstTrack.YDeltField, typeof(double));
            ret.Columns.Add(firstTrack.YField, typeof(double));
            double defaultX = _coord[0];
            double defaultY = _coord[1];
            foreach (IPoint track in copiedList)
            {
                var wellTrack = new WellTrackData(track);
                bool remark = wellTrack.Remark == true.ToString();
                if (!_densify && remark)
                {
                    continue;
                }
                DataRow row = ret.NewRow();
                #region 用户单位
                // Each converted field follows the same steps: look up the field's unit class, ask
                // the unit system which measure it displays for that class, and convert the base
                // value into that measure.
                if (fieldUnitDic.ContainsKey(wellTrack.DepthField))
                {
                    UnitMeasure depUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.DepthField].ClassID);
                    wellTrack.Md = unitSysMgr.BaseValueToOtherMeausre(depUnitMeasure.MEASURE_ID, wellTrack.Md);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.TvdField))
                {
                    UnitMeasure tvdUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.TvdField].ClassID);
                    wellTrack.Tvd = unitSysMgr.BaseValueToOtherMeausre(tvdUnitMeasure.MEASURE_ID, wellTrack.Tvd);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.TvdssField))
                {
                    UnitMeasure tvdssUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.TvdssField].ClassID);
                    wellTrack.Tvdss = unitSysMgr.BaseValueToOtherMeausre(tvdssUnitMeasure.MEASURE_ID, wellTrack.Tvdss);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.IncField))
                {
                    UnitMeasure incUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.IncField].ClassID);
                    wellTrack.Angle = unitSysMgr.BaseValueToOtherMeausre(incUnitMeasure.MEASURE_ID, wellTrack.Angle);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.AzimField))
                {
                    UnitMeasure azimUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.AzimField].ClassID);
                    wellTrack.Azim = unitSysMgr.BaseValueToOtherMeausre(azimUnitMeasure.MEASURE_ID, wellTrack.Azim);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.XDeltField))
                {
                    UnitMeasure dxUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.XDeltField].ClassID);
                    wellTrack.XOffset = unitSysMgr.BaseValueToOtherMeausre(dxUnitMeasure.MEASURE_ID, wellTrack.XOffset);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.YDeltField))
                {
                    UnitMeasure dyUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.YDeltField].ClassID);
                    wellTrack.YOffset = unitSysMgr.BaseValueToOtherMeausre(dyUnitMeasure.MEASURE_ID, wellTrack.YOffset);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.DogLegField))
                {
                    UnitMeasure doglegUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.DogLegField].ClassID);
                    wellTrack.Dogleg = unitSysMgr.BaseValueToOtherMeausre(doglegUnitMeasure.MEASURE_ID, wellTrack.Dogleg);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.GTFField))
                {
                    UnitMeasure dogdegUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.GTFField].ClassID);
                    wellTrack.ToolDeg = unitSysMgr.BaseValueToOtherMeausre(dogdegUnitMeasure.MEASURE_ID, wellTrack.ToolDeg);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.VSectionField))
                {
                    UnitMeasure vsUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.VSectionField].ClassID);
                    wellTrack.VSection = unitSysMgr.BaseValueToOtherMeausre(vsUnitMeasure.MEASURE_ID, wellTrack.VSection);
                }
                #endregion 用户单位
                // Written after conversion, so each value here is in display units whenever its
                // field has a unit entry.
                row[wellTrack.DepthField] = wellTrack.Md;
                row[wellTrack.TvdField] = wellTrack.Tvd;
                row[wellTrack.TvdssField] = wellTrack.Tvdss;
                row[wellTrack.IncField] = wellTrack.Angle;
                row[wellTrack.AzimField] = wellTrack.Azim;
                row[wellTrack.XDeltField] = wellTrack.XOffset;
                row[wellTrack.YDeltField] = wellTrack.YOffset;
                row[wellTrack.DogLegField] = wellTrack.Dogleg;
                row[wellTrack.GTFField] = wellTrack.ToolDeg;
                row[wellTrack.VSectionField] = wellTrack.VSection;
                // Absolute X and Y are converted with their own unit entries before being written.
                if (HasXY)
                {
                    #region Abs Location
                    if (fieldUnitDic.ContainsKey(wellTrack.XField))
                    {
                        UnitMeasure xUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.XField].ClassID);
                        wellTrack.X = unitSysMgr.BaseValueToOtherMeausre(xUnitMeasure.MEASURE_ID, wellTrack.X);
                    }
                    if (fieldUnitDic.ContainsKey(wellTrack.YField))
                    {
                        UnitMeasure yUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.YField].ClassID);
                        wellTrack.Y = unitSysMgr.BaseValueToOtherMeausre(yUnitMeasure.MEASURE_ID, wellTrack.Y);
                    }
                    row[wellTrack.XField] = wellTrack.X;
                    row[wellTrack.YField] = wellTrack.Y;
                    #endregion
                }
                else
                {
                    // The running sum adds offsets that were already converted to display units
                    // onto the _coord values as given.
                    defaultX += wellTrack.XOffset;
                    defaultY += wellTrack.YOffset;

                    row[wellTrack.XField] = defaultX;
                    row[wellTrack.YField] = defaultY;
                }
                // THL, TWT, TVT and TST are written as read, with no unit conversion, and only
                // when the first point has the matching field.
                if (HasThl)
                {
                    row[wellTrack.ThlField] = wellTrack.Thl;
                }
                if (HasTwt)
                {
                    row[wellTrack.TwtField] = wellTrack.Twt;
                }
                if (HasTvt)
                {
                    row[wellTrack.TvTField] = wellTrack.Tvt;
                }
                if (HasTst)
                {
                    row[wellTrack.TstField] = wellTrack.Tst;
                }
                ret.Rows.Add(row);
            }
            return ret;
        }

        /// <summary>
        /// 获取当前单位系统下的井眼轨迹
        /// </summary>
        /// <param name="unitSysMgr">单位管理系统</param>
        /// <returns></returns>
        public WellDataDeviation GetVisualWellDevition(UnitSystemManager unitSysMgr)
        {
            // Same output shape as GetWellDevition, but depths, angles, offsets, dogleg, tool
            // degree, vertical section and absolute X and Y are first converted to display units;
            // returns null for a null or one-point track.
            WellDataDeviation wellDev = null;
            if (!IsValidTrack())
            {
                return wellDev;
            }
            // Looked up before CheckTrackColumn because the unit dictionary does not depend on the
            // Has flags.
            Dictionary<string, FieldUnitInfo> fieldUnitDic = unitSysMgr.GetTableFieldUnit(_tabType);
            CheckTrackColumn();
            wellDev = new WellDataDeviation();
            FloatArray MdArray = new FloatArray();
            FloatArray TvdArray = new FloatArray();
            FloatArray TvdssArray = new FloatArray();
            FloatArray AngleArray = new FloatArray();
            FloatArray AzimArray = new FloatArray();
            FloatArray XArray = new FloatArray();
            FloatArray YArray = new FloatArray();
            FloatArray DogLegArray = new FloatArray();
            FloatArray ToolDegArray = new FloatArray();
            FloatArray VSectionArray = new FloatArray();
            FloatArray ThlArray = null;
            FloatArray TwtArray = null;
            FloatArray OwtArray = null;
            FloatArray TvtArray = null;
            FloatArray TstArray = null;
            wellDev.Datas.Add(TrackWrapper.MD, MdArray);
            wellDev.Datas.Add(TrackWrapper.TVD, TvdArray);
            wellDev.Datas.Add(TrackWrapper.TVDSS, TvdssArray);
            wellDev.Datas.Add(TrackWrapper.INC, AngleArray);
            wellDev.Datas.Add(TrackWrapper.AZIM, AzimArray);
            wellDev.Datas.Add(TrackWrapper.XOFF, XArray);
            wellDev.Datas.Add(TrackWrapper.YOFF, YArray);
            wellDev.Datas.Add(TrackWrapper.DOGLEG, DogLegArray);
            wellDev.Datas.Add(TrackWrapper.TOOLDEG, ToolDegArray);
            wellDev.Datas.Add(TrackWrapper.VS, VSectionArray);
            if (HasThl)
            {
                ThlArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.THL, ThlArray);
            }
            if (HasTwt)
            {
                TwtArray = new FloatArray();
                OwtArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.TWT, TwtArray);
                wellDev.Datas.Add(TrackWrapper.OWT, OwtArray);
            }
            if (HasTvt)
            {
                TvtArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.TVT, TvtArray);
            }
            if (HasTst)
            {
                TstArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.TST, TstArray);
            }
            WellTrackData wellTrack = null;
            double defaultX = _coord[0];
            double defaultY = _coord[1];
            // Copies are taken so that the unit conversions are set on them rather than on the
            // points in _trackList.
            List<IPoint> copiedList = new List<IPoint>();
            foreach(IPoint track in _trackList)
            {
                copiedList.Add(track.copyData() as IPoint);
            }
            foreach (IPoint track in copiedList)
            {
                wellTrack = new WellTrackData(track);
                bool remark = wellTrack.Remark == true.ToString();
                if (!_densify && remark)
                {
                    continue;
                }
                #region 用户单位
                if (fieldUnitDic.ContainsKey(wellTrack.DepthField))
                {
                    UnitMeasure depUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.DepthField].ClassID);
                    wellTrack.Md = unitSysMgr.BaseValueToOtherMeausre(depUnitMeasure.MEASURE_ID, wellTrack.Md);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.TvdField))
                {
                    UnitMeasure tvdUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.TvdField].ClassID);
                    wellTrack.Tvd = unitSysMgr.BaseValueToOtherMeausre(tvdUnitMeasure.MEASURE_ID, wellTrack.Tvd);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.TvdssField))
                {
                    UnitMeasure tvdssUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.TvdssField].ClassID);
                    wellTrack.Tvdss = unitSysMgr.BaseValueToOtherMeausre(tvdssUnitMeasure.MEASURE_ID, wellTrack.Tvdss);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.IncField))
                {
                    UnitMeasure incUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.IncField].ClassID);
                    wellTrack.Angle = unitSysMgr.BaseValueToOtherMeausre(incUnitMeasure.MEASURE_ID, wellTrack.Angle);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.AzimField))
                {
                    UnitMeasure azimUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.AzimField].ClassID);
                    wellTrack.Azim = unitSysMgr.BaseValueToOtherMeausre(azimUnitMeasure.MEASURE_ID, wellTrack.Azim);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.XDeltField))
                {
                    UnitMeasure dxUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.XDeltField].ClassID);
                    wellTrack.XOffset = unitSysMgr.BaseValueToOtherMeausre(dxUnitMeasure.MEASURE_ID, wellTrack.XOffset);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.YDeltField))
                {
                    UnitMeasure dyUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.YDeltField].ClassID);
                    wellTrack.YOffset = unitSysMgr.BaseValueToOtherMeausre(dyUnitMeasure.MEASURE_ID, wellTrack.YOffset);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.DogLegField))
                {
                    UnitMeasure doglegUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.DogLegField].ClassID);
                    wellTrack.Dogleg = unitSysMgr.BaseValueToOtherMeausre(doglegUnitMeasure.MEASURE_ID, wellTrack.Dogleg);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.GTFField))
                {
                    UnitMeasure dogdegUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.GTFField].ClassID);
                    wellTrack.ToolDeg = unitSysMgr.BaseValueToOtherMeausre(dogdegUnitMeasure.MEASURE_ID, wellTrack.ToolDeg);
                }
                if (fieldUnitDic.ContainsKey(wellTrack.VSectionField))
                {
                    UnitMeasure vsUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.VSectionField].ClassID);
                    wellTrack.VSection = unitSysMgr.BaseValueToOtherMeausre(vsUnitMeasure.MEASURE_ID, wellTrack.VSection);
                }
                #endregion 用户单位
                MdArray.Values.Add((float)wellTrack.Md);
                TvdArray.Values.Add((float)wellTrack.Tvd);
                TvdssArray.Values.Add((float)wellTrack.Tvdss);
                AngleArray.Values.Add((float)wellTrack.Angle);
                AzimArray.Values.Add((float)wellTrack.Azim);
                XArray.Values.Add((float)wellTrack.XOffset);
                YArray.Values.Add((float)wellTrack.YOffset);
                DogLegArray.Values.Add((float)wellTrack.Dogleg);
                ToolDegArray.Values.Add((float)wellTrack.ToolDeg);
                VSectionArray.Values.Add((float)wellTrack.VSection);
                if (HasXY)
                {
                    #region Abs Location
                    if (fieldUnitDic.ContainsKey(wellTrack.XField))
                    {
                        UnitMeasure xUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.XField].ClassID);
                        wellTrack.X = unitSysMgr.BaseValueToOtherMeausre(xUnitMeasure.MEASURE_ID, wellTrack.X);
                    }
                    if (fieldUnitDic.ContainsKey(wellTrack.YField))
                    {
                        UnitMeasure yUnitMeasure = unitSysMgr.GetVisualMeasure(fieldUnitDic[wellTrack.YField].ClassID);
                        wellTrack.Y = unitSysMgr.BaseValueToOtherMeausre(yUnitMeasure.MEASURE_ID, wellTrack.Y);
                    }

                    wellDev.Xs.Add(wellTrack.X);
                    wellDev.Ys.Add(wellTrack.Y);
                    #endregion
                }
                else
                {
                    defaultX += wellTrack.XOffset;
                    defaultY += wellTrack.YOffset;

                    wellDev.Xs.Add(defaultX);
                    wellDev.Ys.Add(defaultY);
                }
                if (HasThl)
                {
                    ThlArray.Values.Add((float)wellTrack.Thl);
                }
                if (HasTwt)
                {
                    TwtArray.Values.Add((float)wellTrack.Twt);
                    // As in GetWellDevition, OWT is half of TWT, and both are stored without unit
                    // conversion.
                    OwtArray.Values.Add((float)(wellTrack.Twt * 0.5f));
                }
                if (HasTvt)
                {
                    TvtArray.Values.Add((float)wellTrack.Tvt);
                }
                if (HasTst)
                {
                    TstArray.Values.Add((float)wellTrack.Tst);
                }
            }
            return wellDev;
        }

        /// <summary>
        /// Computes the vertical section of every point in trackList through the external survey
        /// algorithm and stores it back on each point. The list needs at least two points, because
        /// GetWellDevition returns null otherwise and that result is serialized on the next steps.
        /// </summary>
        public static void CalcWellDevitionVSection(List<IPoint> trackList)
        {
            // Only the first two elements are read as start X and Y, so without absolute
            // coordinates the positions sent are offset sums starting from zero.
            double[] defaultXY = new double[3];
            // densify is true, so points whose Remark is "True" are sent to the algorithm too and
            // the result stays index-aligned with trackList.
            WellTrackWrapper trackWrapper = new WellTrackWrapper(trackList, defaultXY, true);
            WellDataDeviation wellDev = trackWrapper.GetWellDevition();
            CPET.OST.SurveyAlgoRef surveyAlgo = new CPET.OST.SurveyAlgoRef();
            // The deviation is passed to the algorithm as protobuf bytes, and its result is parsed
            // back as the same message type.
            TGS.InteropEventArgs eventArg = new TGS.InteropEventArgs(wellDev.ToByteArray());
            surveyAlgo.calcWellDevVertSection(eventArg);
            WellDataDeviation newWellDev = WellDataDeviation.Parser.ParseFrom(eventArg.ResultData.DataArray);
            // Only the VS series of the result is used; every other returned series is ignored.
            FloatArray newVsArray = newWellDev.Datas[TrackWrapper.VS];
            // The loop runs to trackList.Count, so the returned VS series must hold at least that
            // many values.
            for (int i = 0; i < trackList.Count; i++)
            {
                WellTrackData wellTrack = new WellTrackData(trackList[i]);
                // The value is set through a WellTrackData wrapper around the point from trackList
                // itself.
                wellTrack.VSection = newVsArray.Values[i];
            }
        }

        /// <summary>
        /// Appends one point to every base series of dev, VS included, and to each optional series
        /// the track has.
        /// </summary>
        private void PushTrackData(WellDataDeviation dev, WellTrackData curTrack, int depthType, double topDepth, double botDepth, bool isIncWell = true, bool cutRange = true)
        {
            // Filtering runs only when both isIncWell and cutRange are true; with either one false
            // the point is appended whatever its depth.
            if (isIncWell && cutRange)
            {
                // 增斜井必须过滤掉深度范围以外的点,1.限制轨迹插值时候,一定在深度范围内,2,减少工作量
                if (depthType == 0)
                {
                    if (curTrack.Md < topDepth || curTrack.Md > botDepth)
                    {
                        return;
                    }
                }
                else if (depthType == 1)
                {
                    if (curTrack.Tvd < topDepth || curTrack.Tvd > botDepth)
                    {
                        return;
                    }
                }
                else if (depthType == 2)
                {
                    // TVDSS bounds are reversed: topDepth is the larger value and botDepth the
                    // smaller, so a point is kept when botDepth <= Tvdss <= topDepth. Any other
                    // depthType keeps every point.
                    if (curTrack.Tvdss > topDepth || curTrack.Tvdss < botDepth)
                    {
                        return;
                    }
                }
            }
            // Indexing Datas by key needs each series to exist, so dev must come from
            // NewWellDeviation built after the same CheckTrackColumn whose Has flags are read
            // below.
            dev.Datas[TrackWrapper.MD].Values.Add((float)curTrack.Md);
            dev.Datas[TrackWrapper.TVD].Values.Add((float)curTrack.Tvd);
            dev.Datas[TrackWrapper.TVDSS].Values.Add((float)curTrack.Tvdss);
            dev.Datas[TrackWrapper.INC].Values.Add((float)curTrack.Angle);
            dev.Datas[TrackWrapper.AZIM].Values.Add((float)curTrack.Azim);
            dev.Datas[TrackWrapper.XOFF].Values.Add((float)curTrack.XOffset);
            dev.Datas[TrackWrapper.YOFF].Values.Add((float)curTrack.YOffset);
            dev.Datas[TrackWrapper.DOGLEG].Values.Add((float)curTrack.Dogleg);
            dev.Datas[TrackWrapper.TOOLDEG].Values.Add((float)curTrack.ToolDeg);
            dev.Datas[TrackWrapper.VS].Values.Add((float)curTrack.VSection);
            // In relative mode the first pushed point cannot take a previous entry, so its base is
            // rebuilt from _coord and the offsets of the points lying above it in the full track.
            if (HasXY)
            {
                dev.Xs.Add(curTrack.X);
                dev.Ys.Add(curTrack.Y);
            }
            else
            {
                // When no absolute X/Y exist, each position is the previous pushed position plus
                // this point's offset. The first pushed point starts from _coord plus the offsets
                // of the points above it.
                dev.Xs.Add((dev.Xs.Count > 0 ? dev.Xs.Last() : _coord[0] + _trackList.Where(p => p.getDepth() < curTrack.Md).Sum(p => new WellTrackData(p).XOffset)) + curTrack.XOffset);
                dev.Ys.Add((dev.Ys.Count > 0 ? dev.Ys.Last() : _coord[1] + _trackList.Where(p => p.getDepth() < curTrack.Md).Sum(p => new WellTrackData(p).YOffset)) + curTrack.YOffset);
            }
            if(HasThl)
            {
                dev.Datas[TrackWrapper.THL].Values.Add((float)curTrack.Thl);
            }
            if(HasTwt)
            {
                dev.Datas[TrackWrapper.TWT].Values.Add((float)curTrack.Twt);
                // OWT again is half of TWT, matching the full-track builders.
                dev.Datas[TrackWrapper.OWT].Values.Add((float)(curTrack.Twt*0.5));
               
            }
            if(HasTvt)
            {
                dev.Datas[TrackWrapper.TVT].Values.Add((float)curTrack.Tvt);
            }
            if(HasTst)
            {
                dev.Datas[TrackWrapper.TST].Values.Add((float)curTrack.Tst);
            }
        }

        /// <summary>
        /// 返回井眼轨迹的子轨迹,TVD模式下的范围查询
        /// </summary>
        /// <param name="tvdssTop">TVDSS范围的最小边界</param>
        /// <param name="tvdssBot">TVDSS范围的最大边界</param>
        /// <returns>子井眼轨迹</returns>
        public WellDataDeviation GetWellDevitionByTvdssRange(double tvdssTop, double tvdssBot, ref double mdTop, ref double mdBot)
        {
            // Returns null when no point falls in the TVDSS window; otherwise mdTop and mdBot
            // receive the MD of the first and last stored entries, after any end interpolation.
            // Expects a track of at least two points, since NewWellDeviation returns null
            // otherwise.
            WellDataDeviation dev = NewWellDeviation();
            double defaultX = _coord[0];
            double defaultY = _coord[1];
            int depthType = 2;// 1, TVD 2,TVDSS
            // Exactly two points are handled as one straight segment and interpolated directly;
            // longer tracks take the per-point path with end interpolation.
            if (_trackList.Count == 2)
            {
                ConstructWellDeviation(_trackList, dev, tvdssTop, tvdssBot, depthType);
            }
            else
            {
                ConstructIncWellDeviation(_trackList, dev, tvdssTop, tvdssBot, depthType);
            }
            // Xs gets one entry per pushed point, so a non-empty Xs means at least one point was
            // pushed.
            if (dev.Xs.Count > 0)
            {
                // On the two-point path the MD series may have been replaced by one or two
                // interpolated values, and those are what mdTop and mdBot receive.
                mdTop = dev.Datas[TrackWrapper.MD].Values.First();
                mdBot = dev.Datas[TrackWrapper.MD].Values.Last();
                return dev;
            }
            return null;
        }

        /// <summary>
        /// Keeps the points inside the window plus one outside point on each side of it, so that
        /// reviseTrackHeadTail can interpolate the ends onto the bounds. When no point lies inside
        /// the window, even if the window falls between two points, nothing is pushed and the
        /// callers return null.
        /// </summary>
        private void ConstructIncWellDeviation(List<IPoint> tracks, WellDataDeviation dev, double minDepth, double maxDepth, int depthType)
        {
            WellTrackData track, prev;
            WellTrackData next;
            // Index of the last in-range point seen so far; -1 until the first one is found.
            int lastRangeMid = -1;
            // 1,左边截断,其他完全纳入,右边到数组末尾
            for (int i = 0; i < tracks.Count; i++)
            {
                track = new WellTrackData(tracks[i]);
                if (isDepthInRange(depthType, minDepth, maxDepth, track))
                {
                    // 首次截断,判断左节点
                    if (lastRangeMid == -1 && i > 0)
                    {
                        // Only at the first in-range point is the point just before it pushed as
                        // the head neighbour; when that first in-range point is the track's first
                        // point there is no neighbour to push.
                        prev = new WellTrackData(tracks[i - 1]);
                        // 不属于截断的情况下进行数据纳入,右边到数组末尾.截断后面才进行数据纳入
                        PushTrackData(dev, prev, depthType, minDepth, maxDepth, true, false);
                    }
                    // Passing cutRange false appends the point without a second range test, which
                    // is what lets the outside neighbours be kept.
                    PushTrackData(dev, track, depthType, minDepth, maxDepth, true, false);
                    lastRangeMid = i;
                }
            }
            // 2,尾巴截断
            if (lastRangeMid >= 0 && lastRangeMid < tracks.Count - 1)
            {
                // The point after the last in-range one becomes the tail neighbour; none is added
                // when the last in-range point is also the track's last point.
                next = new WellTrackData(tracks[lastRangeMid + 1]);
                PushTrackData(dev, next, depthType, minDepth, maxDepth, true, false);
            }
            // 3, 首尾截断调整
            reviseTrackHeadTail(dev, minDepth, maxDepth, depthType);
        }

        /// <summary>
        /// Moves the first and last pushed points onto the window bounds by linear interpolation
        /// between each end point and its inner neighbour. Only MD, TVD, TVDSS, X and Y are
        /// adjusted, so inclination, azimuth and the other series keep the values of the outside
        /// points. For depthType 1 nothing changes.
        /// </summary>
        private void reviseTrackHeadTail(WellDataDeviation dev, double depthTop, double depthBot, int depthType)
        {
            // 轨迹首尾都要经过截断
            FloatArray tvdssArray = dev.Datas[TrackWrapper.TVDSS];
            FloatArray mdArray = dev.Datas[TrackWrapper.MD];
            FloatArray tvdArray = dev.Datas[TrackWrapper.TVD];
            int count = tvdssArray.Values.Count;
            // With fewer than three points the head pair (0, 1) and the tail pair (count-2,
            // count-1) would share an index, so the head change would feed into the tail
            // calculation; such short results are left unadjusted.
            if (count < 3)
            {
                return;
            }
            // 0节段补偿
            if (depthType == 0)
            {
                float prevMd = mdArray.Values[0];
                float nextMd = mdArray.Values[1];
                // head is the fraction of the first segment at which the top bound lies. Example:
                // MD 1000 and 1100 with depthTop 1050 give head 0.5, so TVD values 990 and 1080
                // give a new first TVD of 1035.
                double head = (depthTop - prevMd) / (nextMd - prevMd);
                float prevMdLast = mdArray.Values[count - 2];
                float lastMd = mdArray.Values[count - 1];
                // As in TVDSS mode, a bottom bound below the last point is raised to the last
                // point's MD, so the last point is not moved beyond the end of the track.
                depthBot = depthBot > lastMd ? lastMd : depthBot;
                double tail = (depthBot - prevMdLast) / (lastMd - prevMdLast);
                double adjustTvdss = (tvdssArray.Values[1] - tvdssArray.Values[0]) * head + tvdssArray.Values[0];
                double adjustTvdssLast = (tvdssArray.Values[count - 1] - tvdssArray.Values[count - 2]) * tail + tvdssArray.Values[count - 2];
                double adjustTvd = (tvdArray.Values[1] - tvdArray.Values[0]) * head + tvdArray.Values[0];
                double adjustTvdLast = (tvdArray.Values[count - 1] - tvdArray.Values[count - 2]) * tail + tvdArray.Values[count - 2];
                // X and Y are interpolated with the same head and tail fractions as the depths.
                dev.Xs[0] = (dev.Xs[1] - dev.Xs[0]) * head + dev.Xs[0];
                dev.Xs[count - 1] = (dev.Xs[count - 1] - dev.Xs[count - 2]) * tail + dev.Xs[count - 2];
                dev.Ys[0] = (dev.Ys[1] - dev.Ys[0]) * head + dev.Ys[0];
                dev.Ys[count - 1] = (dev.Ys[count - 1] - dev.Ys[count - 2]) * tail + dev.Ys[count - 2];
                dev.Datas[TrackWrapper.MD].Values[0] = (float)depthTop;
                dev.Datas[TrackWrapper.MD].Values[count - 1] = (float)depthBot;
                dev.Datas[TrackWrapper.TVDSS].Values[0] = (float)adjustTvdss;
                dev.Datas[TrackWrapper.TVDSS].Values[count - 1] = (float)adjustTvdssLast;
                dev.Datas[TrackWrapper.TVD].Values[0] = (float)adjustTvd;
                dev.Datas[TrackWrapper.TVD].Values[count - 1] = (float)adjustTvdLast;
            }
            else if (depthType == 2)
            {
                float prevDepth = tvdssArray.Values[0];
                float nextDepth = tvdssArray.Values[1];
                // In TVDSS mode depths decrease downward. Example: TVDSS -900 and -1000 with
                // depthTop -950 give head (-950 + 900) / (-1000 + 900) = 0.5, and MD 1200 and 1310
                // then give a first MD of 1255.
                double head = (depthTop - prevDepth) / (nextDepth - prevDepth);
                float prevDepthLast = tvdssArray.Values[count - 2];
                float lastDepth = tvdssArray.Values[count - 1];
                // A bottom bound deeper than the last point (a smaller TVDSS) is replaced by the
                // last point's TVDSS; together with the cap on tail this keeps the last point from
                // moving past the last pushed point.
                depthBot = depthBot < lastDepth ? lastDepth : depthBot;
                double tail = (depthBot - prevDepthLast) / (lastDepth - prevDepthLast);
                tail = tail > 1 ? 1 : tail;
                double adjustTd = (mdArray.Values[1] - mdArray.Values[0]) * head + mdArray.Values[0];
                double adjustTdLast = (mdArray.Values[count - 1] - mdArray.Values[count - 2]) * tail + mdArray.Values[count - 2];
                double adjustTvd = (tvdArray.Values[1] - tvdArray.Values[0]) * head + tvdArray.Values[0];
                double adjustTvdLast = (tvdArray.Values[count - 1] - tvdArray.Values[count - 2]) * tail + tvdArray.Values[count - 2];
                dev.Xs[0] = (dev.Xs[1] - dev.Xs[0]) * head + dev.Xs[0];
                dev.Xs[count - 1] = (dev.Xs[count - 1] - dev.Xs[count - 2]) * tail + dev.Xs[count - 2];
                dev.Ys[0] = (dev.Ys[1] - dev.Ys[0]) * head + dev.Ys[0];
                dev.Ys[count - 1] = (dev.Ys[count - 1] - dev.Ys[count - 2]) * tail + dev.Ys[count - 2];
                dev.Datas[TrackWrapper.TVDSS].Values[0] = (float)depthTop;
                dev.Datas[TrackWrapper.TVDSS].Values[count - 1] = (float)depthBot;
                dev.Datas[TrackWrapper.MD].Values[0] = (float)adjustTd;
                dev.Datas[TrackWrapper.MD].Values[count - 1] = (float)adjustTdLast;
                dev.Datas[TrackWrapper.TVD].Values[0] = (float)adjustTvd;
                dev.Datas[TrackWrapper.TVD].Values[count - 1] = (float)adjustTvdLast;
            }
        }

        /// <summary>
        /// Two-point version for TVDSS windows. Both points are pushed unfiltered, and when a bound
        /// lies between them the MD, TVD and TVDSS series are replaced by values interpolated at
        /// the crossed bounds, top first. With one crossing those three series hold one value while
        /// the others keep two; with none the two original points stay.
        /// </summary>
        private void ConstructWellDeviation(List<IPoint> tracks, WellDataDeviation dev, double tvdssTop, double tvdssBot, int depthType)
        {
            // 垂直井不必过滤掉深度范围以外的点,1.不影响轨迹插值
            tvdssTop = tvdssTop + 5; // 5 误差筛查
            // Top is raised by 5 and bottom lowered by 5 in TVDSS, widening the window on both
            // sides before the crossing tests.
            tvdssBot = tvdssBot - 5;
            WellTrackData prevTrack = new WellTrackData(tracks[0]);
            WellTrackData lastTrack = new WellTrackData(tracks[1]);
            PushTrackData(dev, prevTrack, depthType, tvdssTop, tvdssBot, false);
            PushTrackData(dev, lastTrack, depthType, tvdssTop, tvdssBot, false);
            FloatArray interMdArray = new FloatArray();
            FloatArray interTvdArray = new FloatArray();
            FloatArray interTvdssArray = new FloatArray();
            double prevMd = dev.Datas[TrackWrapper.MD].Values[0];
            double lastMd = dev.Datas[TrackWrapper.MD].Values[1];
            double prevTvd = dev.Datas[TrackWrapper.TVD].Values[0];
            double lastTvd = dev.Datas[TrackWrapper.TVD].Values[1];
            double prevTvdss = dev.Datas[TrackWrapper.TVDSS].Values[0];
            double lastTvdss = dev.Datas[TrackWrapper.TVDSS].Values[1];
            // Example: TVDSS -100 and -2100 at MD 200 and 2200 with tvdssTop -500, widened to
            // -495, give interMd (-495 + 100) * 2000 / -2000 + 200 = 595.
            if (prevTrack.Tvdss > tvdssTop && lastTrack.Tvdss <= tvdssTop)  // 被截断的井眼轨迹
            {
                double interMd = (tvdssTop - prevTvdss) * (lastMd - prevMd) / (lastTvdss - prevTvdss) + prevMd;
                interMdArray.Values.Add((float)interMd);
                double interTvd = (tvdssTop - prevTvdss) * (lastTvd - prevTvd) / (lastTvdss - prevTvdss) + prevTvd;
                interTvdArray.Values.Add((float)interTvd);
                interTvdssArray.Values.Add((float)tvdssTop);
            }
            // The bottom test includes a first point lying exactly on the bound, while the top
            // test includes a second point lying exactly on it.
            if (prevTrack.Tvdss >= tvdssBot && lastTrack.Tvdss < tvdssBot)  // 被截断的井眼轨迹
            {
                double interMd = (tvdssBot - prevTvdss) * (lastMd - prevMd) / (lastTvdss - prevTvdss) + prevMd;
                interMdArray.Values.Add((float)interMd);
                double interTvd = (tvdssBot - prevTvdss) * (lastTvd - prevTvd) / (lastTvdss - prevTvdss) + prevTvd;
                interTvdArray.Values.Add((float)interTvd);
                interTvdssArray.Values.Add((float)tvdssBot);
            }
            // Add rejects a key that is already present, so each old series is removed before its
            // interpolated replacement is put in.
            if (interMdArray.Values.Count > 0)
            {
                dev.Datas.Remove(TrackWrapper.MD);
                dev.Datas.Add(TrackWrapper.MD, interMdArray);
            }
            if (interTvdArray.Values.Count > 0)
            {
                dev.Datas.Remove(TrackWrapper.TVD);
                dev.Datas.Add(TrackWrapper.TVD, interTvdArray);
            }
            if (interTvdssArray.Values.Count > 0)
            {
                dev.Datas.Remove(TrackWrapper.TVDSS);
                dev.Datas.Add(TrackWrapper.TVDSS, interTvdssArray);
            }
        }

        /// <summary>
        /// 返回井眼轨迹的子轨迹,MD模式下的范围查询
        /// </summary>
        /// <param name="mdTop">MD范围的最小边界</param>
        /// <param name="mdBot">MD范围的最大边界</param>
        /// <returns>子井眼轨迹</returns>
        public WellDataDeviation GetWellDevitionByMdRange(double mdTop, double mdBot)
        {
            // Returns null when nothing lands in the MD window; unlike the TVDSS query it hands
            // back no MD bounds. Expects a track of at least two points, since NewWellDeviation
            // returns null otherwise.
            WellDataDeviation dev = NewWellDeviation();
            double defaultX = _coord[0];
            double defaultY = _coord[1];
            int depthType = 0; // 1, TVD 2,TVDSS
            // The two-point path uses the four-argument overload, which applies no widening margin
            // to the bounds.
            if (_trackList.Count == 2)
            {
                ConstructWellDeviation(_trackList, dev, mdTop, mdBot);
            }
            else
            {
                ConstructIncWellDeviation(_trackList, dev, mdTop, mdBot, depthType);
            }
            if (dev.Xs.Count > 0)
            {
                return dev;
            }
            return null;
        }

        /// <summary>
        /// Two-point version for MD windows, without the 5-unit widening of the TVDSS overload. A
        /// bound greater than the first point's MD and not above the second's is interpolated, and
        /// the three depth series are replaced as in that overload.
        /// </summary>
        private void ConstructWellDeviation(List<IPoint> tracks, WellDataDeviation dev, double mdTop, double mdBot)
        {
            // 垂直井不必过滤掉深度范围以外的点,不影响轨迹插值
            WellTrackData prevTrack = new WellTrackData(tracks[0]);
            WellTrackData lastTrack = new WellTrackData(tracks[1]);
            PushTrackData(dev, prevTrack, 0, mdTop, mdBot, false);
            PushTrackData(dev, lastTrack, 0, mdTop, mdBot, false);
            FloatArray interMdArray = new FloatArray();
            FloatArray interTvdArray = new FloatArray();
            FloatArray interTvdssArray = new FloatArray();
            double prevMd = dev.Datas[TrackWrapper.MD].Values[0];
            double lastMd = dev.Datas[TrackWrapper.MD].Values[1];
            double prevTvd = dev.Datas[TrackWrapper.TVD].Values[0];
            double lastTvd = dev.Datas[TrackWrapper.TVD].Values[1];
            double prevTvdss = dev.Datas[TrackWrapper.TVDSS].Values[0];
            double lastTvdss = dev.Datas[TrackWrapper.TVDSS].Values[1];
            // Example: MD 0 and 2000 with TVDSS 50 and -1950 and mdTop 500 give interTvdss 500 *
            // (-2000) / 2000 + 50 = -450.
            if (mdTop > prevTrack.Md && mdTop <= lastTrack.Md)  // 被截断的井眼轨迹
            {
                double interTvdss = (mdTop - prevMd) * (lastTvdss - prevTvdss) / (lastMd - prevMd) + prevTvdss;
                interTvdssArray.Values.Add((float)interTvdss);
                double interTvd = (mdTop - prevMd) * (lastTvd - prevTvd) / (lastMd - prevMd) + prevTvd;
                interTvdArray.Values.Add((float)interTvd);
                interMdArray.Values.Add((float)mdTop);
            }
            if (mdBot > prevTrack.Md && mdBot <= lastTrack.Md)  // 被截断的井眼轨迹
            {
                double interTvdss = (mdBot - prevMd) * (lastTvdss - prevTvdss) / (lastMd - prevMd) + prevTvdss;
                interTvdssArray.Values.Add((float)interTvdss);
                double interTvd = (mdBot - prevMd) * (lastTvd - prevTvd) / (lastMd - prevMd) + prevTvd;
                interTvdArray.Values.Add((float)interTvd);
                interMdArray.Values.Add((float)mdBot);
            }
            if (interMdArray.Values.Count > 0)
            {
                dev.Datas.Remove(TrackWrapper.MD);
                dev.Datas.Add(TrackWrapper.MD, interMdArray);
            }
            if (interTvdArray.Values.Count > 0)
            {
                dev.Datas.Remove(TrackWrapper.TVD);
                dev.Datas.Add(TrackWrapper.TVD, interTvdArray);
            }
            if (interTvdssArray.Values.Count > 0)
            {
                dev.Datas.Remove(TrackWrapper.TVDSS);
                dev.Datas.Add(TrackWrapper.TVDSS, interTvdssArray);
            }
        }
        /// <summary>
        /// 返回一个以WellDataDeviation为装载数据的初始化(0长度)对象
        /// </summary>
        /// <returns></returns>
        private WellDataDeviation NewWellDeviation()
        {
            // Creates empty series under the same keys as GetWellDevition, refreshing the Has
            // flags first so that the optional series match the track; returns null for a null or
            // one-point track.
            WellDataDeviation wellDev = null;
            if (!IsValidTrack())
            {
                return wellDev;
            }
            CheckTrackColumn();
            wellDev = new WellDataDeviation();
            FloatArray MdArray = new FloatArray();
            FloatArray TvdArray = new FloatArray();
            FloatArray TvdssArray = new FloatArray();
            FloatArray AngleArray = new FloatArray();
            FloatArray AzimArray = new FloatArray();
            FloatArray XArray = new FloatArray();
            FloatArray YArray = new FloatArray();
            FloatArray DogLegArray = new FloatArray();
            FloatArray ToolDegArray = new FloatArray();
            FloatArray VSectionArray = new FloatArray();
            FloatArray ThlArray = null;
            FloatArray TwtArray = null;
            FloatArray OwtArray = null;
            FloatArray TvtArray = null;
            FloatArray TstArray = null;
            wellDev.Datas.Add(TrackWrapper.MD, MdArray);
            wellDev.Datas.Add(TrackWrapper.TVD, TvdArray);
            wellDev.Datas.Add(TrackWrapper.TVDSS, TvdssArray);
            wellDev.Datas.Add(TrackWrapper.INC, AngleArray);
            wellDev.Datas.Add(TrackWrapper.AZIM, AzimArray);
            wellDev.Datas.Add(TrackWrapper.VS, VSectionArray);
            wellDev.Datas.Add(TrackWrapper.XOFF, XArray);
            wellDev.Datas.Add(TrackWrapper.YOFF, YArray);
            wellDev.Datas.Add(TrackWrapper.DOGLEG, DogLegArray);
            wellDev.Datas.Add(TrackWrapper.TOOLDEG, ToolDegArray);
            if (HasThl)
            {
                ThlArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.THL, ThlArray);
            }
            if (HasTwt)
            {
                TwtArray = new FloatArray();
                OwtArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.TWT, TwtArray);
                wellDev.Datas.Add(TrackWrapper.OWT, OwtArray);
            }
            if (HasTvt)
            {
                TvtArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.TVT, TvtArray);
            }
            if (HasTst)
            {
                TstArray = new FloatArray();
                wellDev.Datas.Add(TrackWrapper.TST, TstArray);
            }
            return wellDev;
        }
        /// <summary>
        /// Inclusive range test by depth kind: 0 tests MD, 1 tests TVD, and 2 tests TVDSS with
        /// reversed bounds, topDepth being the larger value. Any other depthType counts as in
        /// range.
        /// </summary>
        private bool isDepthInRange(int depthType, double topDepth, double botDepth, WellTrackData track)
        {
            if (depthType == 0)
            {
                if (track.Md < topDepth || track.Md > botDepth)
                {
                    return false;
                }
            }
            else if (depthType == 1)
            {
                if (track.Tvd < topDepth || track.Tvd > botDepth)
                {
                    return false;
                }
            }
            else if (depthType == 2)
            {
                if (track.Tvdss > topDepth || track.Tvdss < botDepth)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// A usable track needs a non-null list with at least two points; the full-track builders
        /// and NewWellDeviation return null otherwise.
        /// </summary>
        private bool IsValidTrack()
        {
            if (_trackList == null)
            {
                return false;
            }
            if (_trackList.Count < 2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// First point of a valid track, or null; CheckTrackColumn probes only this point.
        /// </summary>
        private IPoint FirstTrack()
        {
            if (!IsValidTrack())
            {
                return null;
            }
           return _trackList.First();
        }

        /// <summary>
        /// Valid only after CheckTrackColumn has run on this instance, and false before that; the
        /// same holds for the other optional-column flags below.
        /// </summary>
        public bool HasThl { get { return _hasThl; } }

        /// <summary> 探测是否有双程时</summary>
        public bool HasTwt { get { return _hasTwt; } }

        /// <summary> 探测是否有单程时 </summary>
        public bool HasOwt { get { return _hasOwt; } }

        public bool HasTst { get { return _hasTst; } }

        public bool HasTvt { get { return _hasTvt; } }

        /// <summary> 探测是否有绝对坐标支持 </summary>
        public bool HasXY { get { return WellTrackData.HasXY(); } }


        /// <summary>
        /// Resets every flag, then probes the first point for the THL, TVT, TST and TWT fields
        /// named for this table type. A field carried only by later points is not detected, and
        /// HasOwt simply follows HasTwt.
        /// </summary>
        private void CheckTrackColumn()
        {
            IPoint track = FirstTrack();
            _hasThl = false;
            _hasOwt = false;
            _hasTwt = false;
            _hasTvt = false;
            _hasTst = false;
            // With an invalid track the flags stay reset to false, so no optional series is
            // created.
            if (track == null)
            {
                return;
            }
            double value;
            _hasThl = track.tryGetNumerical(GetFieldName(ThlSign), out value);
            _hasTvt = track.tryGetNumerical(GetFieldName(TvtSign), out value);
            _hasTst = track.tryGetNumerical(GetFieldName(TstSign), out value);
            _hasTwt = track.tryGetNumerical(GetFieldName("TWT"), out value);
            _hasOwt = _hasTwt;
        }

        /// <summary>
        /// Resolves a field sign to the column name used by this track table type through the
        /// shared TableHelper instance.
        /// </summary>
        private string GetFieldName(string fieldSign)
        {
             return TGS.DataInterface.DataModel.Interface.VarCollection.TableHelper.Instance.GetFieldName(_tabType, fieldSign);
        }
    }
}
