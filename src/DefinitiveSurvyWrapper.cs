/*
 * Turns a list of definitive survey stations into deviation data in three forms: raw stored values
 * as float arrays keyed by deviation type, the same arrays after display-unit and datum
 * conversion, and a DataTable of display values. Every public method first runs IsValidTrack and
 * returns null when the list is null or has fewer than two stations. The converting methods copy
 * each station before changing it, so the held list keeps its stored values across calls.
 * North/east offsets in the visual deviation path go through ConvertNorthEast, which for an offset
 * well reads the location from SetOffsetLocation, so that call must come first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TGS.DataInterface.DataModel.Entity;
using TGS.BasePB;
using TGS.BaseData;
using System.Data;
using TGS.Config.UnitSystem;
using TGS.Config;


namespace WellDataAssist
{
    /// <summary>
    /// 组织Definitive数据,TrueVerticalDepth值为负
    /// </summary>
    public class DefinitiveSurvyWrapper
    {
        /// <summary>
        /// The caller's list, held by reference and not copied, so later changes to that list show
        /// up in the next call.
        /// </summary>
        List<DefinitiveSurveyStation> _trackList;
        /// <summary>
        /// Elements 0 and 1 are read after the validity check, so the array must hold at least two
        /// values or those reads throw.
        /// </summary>
        double[] _coord;

        // 偏井
        bool _isOffsetWell;
        /// <summary>
        /// Both stay 0 until SetOffsetLocation runs, and only ConvertNorthEast reads them, and only
        /// when _isOffsetWell is true.
        /// </summary>
        double _locX; // 总坐标
        double _locY;

        /// <summary>
        /// Only stores its arguments; no validation happens here, so a null or short station list
        /// is reported later as a null result from the public methods.
        /// </summary>
        public DefinitiveSurvyWrapper(List<DefinitiveSurveyStation> defSurvyStation, double[] coord, bool isOffsetWell = false)
        {           
            _trackList = defSurvyStation;
            _coord = coord;

            _isOffsetWell = isOffsetWell;
        }

        /// <summary>
        /// 设置偏井的总坐标
        /// </summary>
        public void SetOffsetLocation(double locX, double locY)
        {
            // Has no effect on output unless the wrapper was built with isOffsetWell true; call it
            // before GetVisualWellDevition, or the offset conversion uses the location (0, 0).
            _locX = locX;
            _locY = locY;
        }

        /// <summary>
        ///  获得完整的数据，数据存储为原始存储单位，未经转换
        /// </summary>
        /// <returns></returns>
        public WellDataDeviation GetWellDevition()
        {
            WellDataDeviation wellDev = null;
            // An invalid track yields null rather than an empty deviation, so callers must check
            // for null.
            if (!IsValidTrack())
            {
                return wellDev;
            }

            wellDev = new WellDataDeviation();

            // The nine arrays are filled in step, one value per station each, so index i in every
            // array describes the same station i.
            FloatArray md = new FloatArray();
            FloatArray tvd = new FloatArray();
            FloatArray trueTvd = new FloatArray();
            FloatArray inclination = new FloatArray();
            FloatArray azimuth = new FloatArray();
            FloatArray offsetE = new FloatArray();
            FloatArray offsetN = new FloatArray();
            FloatArray DLS = new FloatArray();
            FloatArray VS = new FloatArray();
            

            // Each array is registered before filling, so the values appended in the loop land in
            // wellDev. The kHS slot receives vertical section values, and kDLS10030M the stored
            // dogleg severity unchanged.
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kMd, md);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kTvd, tvd);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kTrueTvd, trueTvd);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kInclination, inclination);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kAzimuth, azimuth);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kOffsetE, offsetE);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kOffsetN, offsetN);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kDLS10030M, DLS);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kHS, VS);

            double locX = this._coord[0];
            double locY = this._coord[1];

            foreach (var st in _trackList)
            {
                // Each double is narrowed to float, keeping about seven significant digits; a
                // depth of 3456.789123 is stored as roughly 3456.789.
                md.Values.Add((float)st.md);
                tvd.Values.Add((float)st.tvd);
                // The true TVD array is the negated TVD: a stored tvd of 1500 becomes -1500.
                trueTvd.Values.Add((float)(-st.tvd));
                inclination.Values.Add((float)st.inclination);
                azimuth.Values.Add((float)st.azimuth);
                offsetE.Values.Add((float)st.offset_east);
                offsetN.Values.Add((float)st.offset_north);
                DLS.Values.Add((float)st.dogleg_severity);
                VS.Values.Add((float)st.vertical_sect);

                // 计算Extend
                wellDev.Xs.Add(st.offset_east);
                // Xs and Ys receive the offsets as doubles, without the float narrowing applied to
                // the arrays above.
                wellDev.Ys.Add(st.offset_north);
            }

            return wellDev;
        }

        /// <summary>
        /// 获得按照显示单位转换之后的数据
        /// </summary>
        public WellDataDeviation GetVisualWellDevition(UnitSystemManager unitSysMgr)
        {
            WellDataDeviation wellDev = null;
            if (!IsValidTrack())
            {
                return wellDev;
            }

            // 获得当前的单位系统
            Dictionary<string, FieldUnitInfo> dic = unitSysMgr.GetTableFieldUnit(DefinitiveSurveyStation.TableName);

            wellDev = new WellDataDeviation();

            FloatArray md = new FloatArray();
            FloatArray tvd = new FloatArray();
            FloatArray trueTvd = new FloatArray();
            FloatArray inclination = new FloatArray();
            FloatArray azimuth = new FloatArray();
            FloatArray offsetE = new FloatArray();
            FloatArray offsetN = new FloatArray();
            FloatArray DLS = new FloatArray();
            FloatArray VS = new FloatArray();


            wellDev.Datas.Add((uint)WellDataDeviation.Type.kMd, md);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kTvd, tvd);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kTrueTvd, trueTvd);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kInclination, inclination);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kAzimuth, azimuth);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kOffsetE, offsetE);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kOffsetN, offsetN);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kDLS10030M, DLS);
            wellDev.Datas.Add((uint)WellDataDeviation.Type.kHS, VS);

            double locX = this._coord[0];
            double locY = this._coord[1];

            foreach (var st in _trackList)
            {
                // A copy, so the conversions below leave the caller's station in _trackList as
                // stored, and a second call converts the stored values again.
                DefinitiveSurveyStation ds = CopyStation(st);

                // Md
                if (dic.ContainsKey(DefinitiveSurveyStation.MdField))
                {
                    // Md and tvd go through the datum reference manager with different integer
                    // codes, not through the unit system's measure conversion.
                    ds.md = DatumReferenceManager.Instance.ValueToQuery(2, st.md);
                }

                if (dic.ContainsKey(DefinitiveSurveyStation.TvdField))
                {
                    ds.tvd = DatumReferenceManager.Instance.ValueToQuery(3, st.tvd);
                }

                // inclination
                if (dic.ContainsKey(DefinitiveSurveyStation.InclField))
                {
                    // Inclination takes the visual measure for the field's unit class and converts
                    // the stored base value into it.
                    UnitMeasure m = unitSysMgr.GetVisualMeasure(dic[DefinitiveSurveyStation.InclField].ClassID);
                    ds.inclination = unitSysMgr.BaseValueToOtherMeausre(m.MEASURE_ID, st.inclination);
                }

                // Azimuth
                if (dic.ContainsKey(DefinitiveSurveyStation.AzimField))
                {
                    // Azimuth is also routed through the datum reference manager rather than the
                    // unit system.
                    ds.azimuth = DatumReferenceManager.Instance.ValueToQuery(4, st.azimuth);
                }

                // North , east
                ConvertNorthEast(ref ds);

                // DLS
                if (dic.ContainsKey(DefinitiveSurveyStation.DLSField))
                {
                    UnitMeasure m = unitSysMgr.GetVisualMeasure(dic[DefinitiveSurveyStation.DLSField].ClassID);
                    // Dogleg severity is converted the same way as inclination, via its own
                    // field's unit class.
                    ds.dogleg_severity = unitSysMgr.BaseValueToOtherMeausre(m.MEASURE_ID, st.dogleg_severity);
                }

                // VS
                if (dic.ContainsKey(DefinitiveSurveyStation.VSField))
                {
                    UnitMeasure m = unitSysMgr.GetVisualMeasure(dic[DefinitiveSurveyStation.VSField].ClassID);
                    // Vertical section follows the same measure lookup and conversion as dogleg
                    // severity.
                    ds.vertical_sect = unitSysMgr.BaseValueToOtherMeausre(m.MEASURE_ID, st.vertical_sect);
                }

                // 设置数据
                md.Values.Add((float)ds.md);
                tvd.Values.Add((float)ds.tvd);

                // Negation happens after conversion, so the true TVD array is the negative of the
                // displayed tvd, not of the stored one.
                trueTvd.Values.Add((float)(-ds.tvd));
                inclination.Values.Add((float)ds.inclination);
                azimuth.Values.Add((float)ds.azimuth);
                offsetE.Values.Add((float)ds.offset_east);
                offsetN.Values.Add((float)ds.offset_north);
                DLS.Values.Add((float)ds.dogleg_severity);
                VS.Values.Add((float)ds.vertical_sect);

                // 计算Extend
                wellDev.Xs.Add(ds.offset_east);
                // Extents here use converted offsets, so they match the displayed east/north
                // values rather than the stored ones.
                wellDev.Ys.Add(ds.offset_north);
            }

            return wellDev;
        }

        /// <summary>
        /// 返回定向数据，以数据表的形式呈现
        /// </summary>
        /// <param name="unitSysMgr"></param>
        /// <returns></returns>
        public DataTable GetDefinitiveWellDataTable(UnitSystemManager unitSysMgr)
        {
            if (!IsValidTrack())
            {
                return null;
            }

            // 获得当前的单位系统
            Dictionary<string, FieldUnitInfo> dic = unitSysMgr.GetTableFieldUnit(DefinitiveSurveyStation.TableName);

            // Columns are typed double and named by the station's field names, which the row
            // assignments below use as keys.
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add(DefinitiveSurveyStation.MdField,typeof(double));
            dataTable.Columns.Add(DefinitiveSurveyStation.TvdField,typeof(double));
            dataTable.Columns.Add(DefinitiveSurveyStation.InclField,typeof(double));
            dataTable.Columns.Add(DefinitiveSurveyStation.AzimField,typeof(double));
            dataTable.Columns.Add(DefinitiveSurveyStation.OffsetEWField,typeof(double));
            dataTable.Columns.Add(DefinitiveSurveyStation.OffsetNSField,typeof(double));
            dataTable.Columns.Add(DefinitiveSurveyStation.DLSField,typeof(double));
            dataTable.Columns.Add(DefinitiveSurveyStation.VSField,typeof(double));           

            double locX = this._coord[0];
            double locY = this._coord[1];

            foreach (var st in _trackList)
            {
                // As in the visual deviation method, ds is a copy of the station, so a field whose
                // unit entry is missing from the table's unit dictionary keeps the stored value.
                DefinitiveSurveyStation ds = CopyStation(st);
                // A new row gets this table's schema but is not part of the table until Rows.Add.
                DataRow row = dataTable.NewRow();

                //md
                if (dic.ContainsKey(DefinitiveSurveyStation.MdField))
                {
                    ds.md = DatumReferenceManager.Instance.ValueToQuery(2, st.md);
                }

                //tvd
                if (dic.ContainsKey(DefinitiveSurveyStation.TvdField))
                {
                    ds.tvd = DatumReferenceManager.Instance.ValueToQuery(3, st.tvd);
                }

                // inclination
                if (dic.ContainsKey(DefinitiveSurveyStation.InclField))
                {
                    UnitMeasure m = unitSysMgr.GetVisualMeasure(dic[DefinitiveSurveyStation.InclField].ClassID);
                    ds.inclination = unitSysMgr.BaseValueToOtherMeausre(m.MEASURE_ID, st.inclination);
                }

                // Azimuth
                if (dic.ContainsKey(DefinitiveSurveyStation.AzimField))
                {
                    ds.azimuth = DatumReferenceManager.Instance.ValueToQuery(4, st.azimuth);
                }

                // North , east
                double tempNorth, tempEast;
                // Offsets here always use CoordVisualOffset, even for an offset well, and are
                // converted whether or not the unit dictionary lists them, unlike the other
                // fields.
                DatumReferenceManager.Instance.CoordVisualOffset(st.offset_north, st.offset_east, out tempNorth, out tempEast);
                ds.offset_east = tempEast;
                ds.offset_north = tempNorth;               

                // DLS
                if (dic.ContainsKey(DefinitiveSurveyStation.DLSField))
                {
                    UnitMeasure m = unitSysMgr.GetVisualMeasure(dic[DefinitiveSurveyStation.DLSField].ClassID);
                    ds.dogleg_severity = unitSysMgr.BaseValueToOtherMeausre(m.MEASURE_ID, st.dogleg_severity);
                }

                // VS
                if (dic.ContainsKey(DefinitiveSurveyStation.VSField))
                {
                    UnitMeasure m = unitSysMgr.GetVisualMeasure(dic[DefinitiveSurveyStation.VSField].ClassID);
                    ds.vertical_sect = unitSysMgr.BaseValueToOtherMeausre(m.MEASURE_ID, st.vertical_sect);
                }


                // 设置数据
                row[DefinitiveSurveyStation.MdField] = ds.md;
                // Values are set by column name, so the assignment order need not match the column
                // order.
                row[DefinitiveSurveyStation.TvdField] = ds.tvd;
                row[DefinitiveSurveyStation.InclField] = ds.inclination;
                row[DefinitiveSurveyStation.AzimField] = ds.azimuth;
                row[DefinitiveSurveyStation.DLSField] = ds.dogleg_severity;
                row[DefinitiveSurveyStation.VSField] = ds.vertical_sect;
                row[DefinitiveSurveyStation.OffsetEWField] = ds.offset_east;
                row[DefinitiveSurveyStation.OffsetNSField] = ds.offset_north;

                // Rows are appended in list order, so row i corresponds to station i.
                dataTable.Rows.Add(row);
            }

            return dataTable;
        }
    

        #region  Utils
        /// <summary>
        /// 判断当前Track是否可以设置到图形窗口中
        /// </summary>
        private bool IsValidTrack()
        {
            // A null list counts as invalid, so all three public methods return null instead of
            // throwing.
            if (_trackList == null)
            {
                return false;
            }

            // At least two stations are needed; a list with one station gives a null result from
            // every public method.
            if (_trackList.Count < 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>A copy of the station, field by field.</summary>
        private static DefinitiveSurveyStation CopyStation(DefinitiveSurveyStation st)
        {
            // Only these eight fields are copied; any other member of the new station keeps its
            // default value.
            return new DefinitiveSurveyStation { md = st.md, tvd = st.tvd, inclination = st.inclination, azimuth = st.azimuth, offset_east = st.offset_east, offset_north = st.offset_north, dogleg_severity = st.dogleg_severity, vertical_sect = st.vertical_sect };
        }

        /// <summary>
        /// 根据坐标偏移情况，设置不同的Definitive Survey数据
        /// </summary>
        private void ConvertNorthEast(ref DefinitiveSurveyStation surveyPt)
        {
            double tempEast;
            double tempNorth;
            
            // The offset-well flag set at construction picks the conversion; the stored location
            // is used only on this branch.
            if (_isOffsetWell)
            {                           
                // For an offset well the conversion takes the stored total location together with
                // the station's north and east offsets.
                DatumReferenceManager.Instance.ConvertOffsetWellCoord(_locX, _locY, surveyPt.offset_north, surveyPt.offset_east, out tempNorth, out tempEast);
            }
            else
            {
                DatumReferenceManager.Instance.CoordVisualOffset(surveyPt.offset_north, surveyPt.offset_east, out tempNorth, out tempEast);
            }
            
            // The converted values are written back through the ref parameter, replacing the
            // station's offsets for the caller.
            surveyPt.offset_east = tempEast;
            surveyPt.offset_north = tempNorth;
        }
        #endregion
       
    }
}
