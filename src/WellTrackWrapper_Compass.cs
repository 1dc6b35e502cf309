/*
 * Turns an ordered list of survey stations into well deviation data, either as raw stored values
 * or converted for display. The constructor keeps the station list and a start coordinate. Each
 * instance builder does the same steps: it returns null when fewer than two stations exist, calls
 * CheckTrackColumn to reset the optional-column flags, creates one float array per deviation tag,
 * and then walks the stations. For each station it appends one value per array and one X/Y pair,
 * taken from the station or summed from EW/NS offsets onto the start coordinate. The private
 * window helpers build clipped deviations from IPoint tracks: NewWellDeviation makes the empty
 * arrays, PushTrackData appends stations, and interpolation rewrites the end points to the window
 * bounds. The static vertical-section helper sends a serialized deviation to an external survey
 * algorithm and writes the returned values back per point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using TGS.DataInterface.DataModel.Entity;
using TGS.DataInterface.DataModel.Wrapper;
using TGS.DataInterface;

using TGS.BaseData;
using TGS.BasePB;

using TGS;
using TGS.ModuleInterface;
using TGSWellPB.Net;
using TGS.Config.UnitSystem;
using Google.Protobuf;
using TGS.Config;
using CPET.OST;

namespace WellDataAssist
{
    /// <summary>
    /// State set at construction (stations, start coordinate) is only read afterwards; the five
    /// optional-column flags are rewritten by CheckTrackColumn at the start of every builder call,
    /// so their values reflect the most recent call.
    /// </summary>
    public class WellTrackWrapper_Compass
    {
        private const string TvtSign = "Tvt";
        private const string TstSign = "Tst";
        private const string ThlSign = "thl";
        private static readonly string GROUP = "IWD";
        private static readonly string TABNAME = "TrackTableName";
        private bool _hasThl = false;
        private bool _hasOwt = false;
        private bool _hasTwt = false;
        private bool _hasTvt = false;
        private bool _hasTst = false;

        /// <summary>
        /// The constructor stores the caller's list itself rather than a copy, so any change the
        /// caller makes to that list shows up in later builder calls.
        /// </summary>
        List<SurveyStation> _trackList;
        /// <summary>
        /// Start point for summed coordinates: index 0 is the X origin and index 1 the Y origin, so
        /// the array needs at least two elements whenever a builder reaches its station loop.
        /// </summary>
        double[] _coord;
        bool _densify = true;
        /// <summary>
        /// Nothing is checked here; a null or one-station list is accepted and makes each instance
        /// builder return null later.
        /// </summary>
        public WellTrackWrapper_Compass(List<SurveyStation> trackList, double[] coord, bool densify = true)
        {
            _trackList = trackList;
            _densify = densify;
            _coord = coord;
        }

        /// <summary>
        /// Produces stored values with no unit or datum conversion, narrowed from double to float
        /// per station, one entry per station in list order. Returns null when IsValidTrack fails.
        /// </summary>
        public WellDataDeviation GetWellDevition()
        {
            WellDataDeviation dev = null;
            if (!IsValidTrack())
            {
                return dev;
            }
            // Must run before the Has* checks below, because those properties only report the
            // flags this method has just reset.
            CheckTrackColumn();
            dev = new WellDataDeviation();
            FloatArray mdDatas = new FloatArray(), tvdDatas = new FloatArray(), tvdssDatas = new FloatArray();
            FloatArray inclDatas = new FloatArray(), azimDatas = new FloatArray();
            FloatArray eDatas = new FloatArray(), nDatas = new FloatArray();
            FloatArray dlsDatas = new FloatArray(), gtfDatas = new FloatArray();
            FloatArray vDatas = new FloatArray();
            FloatArray thlDatas = null, twtDatas = null, halfTwtDatas = null, tvtDatas = null, tstDatas = null;
            // The arrays are registered in the map before they are filled; the loop appends
            // through the local references, so the map entries see every value.
            dev.Datas.Add((uint)TVDDTag.Meas, mdDatas);
            dev.Datas.Add((uint)TVDDTag.Tvd, tvdDatas);
            dev.Datas.Add((uint)TVDDTag.Tvdss, tvdssDatas);
            dev.Datas.Add((uint)TVDDTag.Incl, inclDatas);
            dev.Datas.Add((uint)TVDDTag.Azim, azimDatas);
            dev.Datas.Add((uint)TVDDTag.E, eDatas);
            dev.Datas.Add((uint)TVDDTag.N, nDatas);
            dev.Datas.Add((uint)TVDDTag.Dls, dlsDatas);
            dev.Datas.Add((uint)TVDDTag.Gtf, gtfDatas);
            dev.Datas.Add((uint)TVDDTag.VSection, vDatas);
            // Each optional array, and its map entry, exists only while the matching flag is set.
            // PushTrackData writes to these tags under the same flags, so the two stay in step.
            if (HasThl)
            {
                thlDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Thl, thlDatas);
            }
            if (HasTwt)
            {
                twtDatas = new FloatArray();
                halfTwtDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Twt, twtDatas);
                dev.Datas.Add((uint)TVDDTag.HalfTwt, halfTwtDatas);
            }
            if (HasTvt)
            {
                tvtDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Tvt, tvtDatas);
            }
            if (HasTst)
            {
                tstDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Tst, tstDatas);
            }
            // Running sums that start at the stored origin; they are used only when the stations
            // carry no X/Y of their own.
            double coordX = _coord[0];
            double coordY = _coord[1];
            foreach (SurveyStation ss in _trackList)
            {
                mdDatas.Values.Add((float)ss.MD);
                tvdDatas.Values.Add((float)ss.TVD);
                tvdssDatas.Values.Add((float)ss.Tvdss);
                inclDatas.Values.Add((float)ss.Incl);
                azimDatas.Values.Add((float)ss.Azim);
                eDatas.Values.Add((float)ss.EW);
                nDatas.Values.Add((float)ss.NS);
                dlsDatas.Values.Add((float)ss.DLS);
                gtfDatas.Values.Add((float)ss.GTF);
                vDatas.Values.Add((float)ss.vertical_sect);
                // With station X/Y available the stored values are copied straight through.
                // Otherwise each station's EW/NS is added to a running total. For example, origin
                // (1000, 2000) and EW values 5 then 8 give X values 1005 then 1013.
                if (HasXY)
                {
                    dev.Xs.Add(ss.X);
                    dev.Ys.Add(ss.Y);
                }
                else
                {
                    coordX += ss.EW;
                    coordY += ss.NS;
                    dev.Xs.Add(coordX);
                    dev.Ys.Add(coordY);
                }
            }

            return dev;
        }

        /// <summary>
        /// Same layout as GetWellDevition, but each station is first copied and converted to
        /// display values. The unit lookup for the station table is fetched once, before the loop,
        /// and reused for every station.
        /// </summary>
        public WellDataDeviation GetVisualWellDevition(UnitSystemManager unitSysMgr)
        {
            WellDataDeviation dev = null;
            if (!IsValidTrack())
            {
                return dev;
            }
            // Keyed by field name; a field with no entry is left at the raw value copied from the
            // station.
            Dictionary<string, FieldUnitInfo> infos = unitSysMgr.GetTableFieldUnit(SurveyStation.TableName);
            CheckTrackColumn();
            dev = new WellDataDeviation();
            FloatArray mdDatas = new FloatArray(), tvdDatas = new FloatArray(), tvdssDatas = new FloatArray();
            FloatArray inclDatas = new FloatArray(), azimDatas = new FloatArray();
            FloatArray eDatas = new FloatArray(), nDatas = new FloatArray();
            FloatArray dlsDatas = new FloatArray(), gtfDatas = new FloatArray();
            FloatArray vDatas = new FloatArray();
            FloatArray thlDatas = null, twtDatas = null, halfTwtDatas = null, tvtDatas = null, tstDatas = null;
            dev.Datas.Add((uint)TVDDTag.Meas, mdDatas);
            dev.Datas.Add((uint)TVDDTag.Tvd, tvdDatas);
            dev.Datas.Add((uint)TVDDTag.Tvdss, tvdssDatas);
            dev.Datas.Add((uint)TVDDTag.Incl, inclDatas);
            dev.Datas.Add((uint)TVDDTag.Azim, azimDatas);
            dev.Datas.Add((uint)TVDDTag.E, eDatas);
            dev.Datas.Add((uint)TVDDTag.N, nDatas);
            dev.Datas.Add((uint)TVDDTag.Dls, dlsDatas);
            dev.Datas.Add((uint)TVDDTag.Gtf, gtfDatas);
            dev.Datas.Add((uint)TVDDTag.VSection, vDatas);
            if (HasThl)
            {
                thlDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Thl, thlDatas);
            }
            if (HasTwt)
            {
                twtDatas = new FloatArray();
                halfTwtDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Twt, twtDatas);
                dev.Datas.Add((uint)TVDDTag.HalfTwt, halfTwtDatas);
            }
            if (HasTvt)
            {
                tvtDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Tvt, tvtDatas);
            }
            if (HasTst)
            {
                tstDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Tst, tstDatas);
            }
            double coordX = _coord[0];
            double coordY = _coord[1];
            foreach (SurveyStation ss in _trackList)
            {
                // A copy, so the conversions below leave the caller's station as stored.
                SurveyStation visualTrack = CopyStation(ss);
                // MD, TVD, TVDSS and azimuth go through the datum manager's ValueToQuery with a
                // per-quantity code. Inclination, DLS, GTF and vertical section instead go through
                // the unit manager's display measure for their field class.
                if (infos.ContainsKey(SurveyStation.MdField))
                {
                    visualTrack.MD = DatumReferenceManager.Instance.ValueToQuery(2, ss.MD);
                }
                if (infos.ContainsKey(SurveyStation.TvdField))
                {
                    visualTrack.TVD = DatumReferenceManager.Instance.ValueToQuery(3, ss.TVD);
                }
                if (infos.ContainsKey(SurveyStation.TvdssField))
                {
                    visualTrack.Tvdss = DatumReferenceManager.Instance.ValueToQuery(3, ss.Tvdss);
                }
                if (infos.ContainsKey(SurveyStation.InclField))
                {
                    // Finds the display measure for the field's unit class, then converts the
                    // stored base value into it.
                    UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.InclField].ClassID);

                    visualTrack.Incl = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.Incl);
                }
                if (infos.ContainsKey(SurveyStation.AzimField))
                {
                    visualTrack.Azim = DatumReferenceManager.Instance.ValueToQuery(4, ss.Azim);
                }
                // NS/EW are converted on every station whether or not the unit map lists them; the
                // out parameters come back as y (north) then x (east).
                double y, x;
                DatumReferenceManager.Instance.CoordVisualOffset(ss.NS, ss.EW, out y, out x);
                visualTrack.NS = y;
                visualTrack.EW = x;
                if (infos.ContainsKey(SurveyStation.DLSField))
                {
                    UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.DLSField].ClassID);

                    visualTrack.DLS = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.DLS);
                }

                if (infos.ContainsKey(SurveyStation.GTFField))
                {
                    UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.GTFField].ClassID);

                    visualTrack.GTF = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.GTF);
                }

                if (infos.ContainsKey(SurveyStation.VSectionField))
                {
                    UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.VSectionField].ClassID);

                    visualTrack.vertical_sect = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.vertical_sect);
                }
                mdDatas.Values.Add((float)visualTrack.MD);
                tvdDatas.Values.Add((float)visualTrack.TVD);
                tvdssDatas.Values.Add((float)visualTrack.Tvdss);
                inclDatas.Values.Add((float)visualTrack.Incl);
                azimDatas.Values.Add((float)visualTrack.Azim);
                eDatas.Values.Add((float)visualTrack.EW);
                nDatas.Values.Add((float)visualTrack.NS);
                dlsDatas.Values.Add((float)visualTrack.DLS);
                gtfDatas.Values.Add((float)visualTrack.GTF);
                vDatas.Values.Add((float)visualTrack.vertical_sect);
                // Unlike GetWellDevition, X/Y here are always summed from the converted offsets
                // onto the origin, and station X/Y are not used even when present.
                coordX += visualTrack.EW;
                coordY += visualTrack.NS;
                dev.Xs.Add(coordX);
                dev.Ys.Add(coordY);
            }
            return dev;
        }

        /// <summary>
        /// Fills in vertical section for an IPoint track. It builds a raw deviation through
        /// WellTrackWrapper, serializes it with protobuf, and hands it to
        /// SurveyAlgoRef.calcWellDevVertSection. It then parses the returned message and copies its
        /// VSection array back by index.
        /// </summary>
        public static void CalcWellDevitionVSection(List<IPoint> trackList)
        {
            // A zeroed origin; only the vertical-section values returned by the algorithm are
            // used, not the X/Y it was given.
            double[] coord = new double[3];
            WellTrackWrapper trackWrapper = new WellTrackWrapper(trackList, coord, true);
            WellDataDeviation dev = trackWrapper.GetWellDevition();
            SurveyAlgoRef algoRef = new SurveyAlgoRef();
            // The deviation crosses to the algorithm as bytes, and the result comes back as bytes
            // in the event argument's ResultData.
            TGS.InteropEventArgs eventArg = new TGS.InteropEventArgs(dev.ToByteArray());
            algoRef.calcWellDevVertSection(eventArg);
            WellDataDeviation newDev = WellDataDeviation.Parser.ParseFrom(eventArg.ResultData.DataArray);
            FloatArray vSections = newDev.Datas[(uint)TVDDTag.VSection];
            // Relies on the returned VSection array holding at least as many values as there are
            // points; the i-th value goes to the WellTrackData built over the i-th point.
            for (int i = 0; i < trackList.Count; i++)
            {
                WellTrackData wellTrack = new WellTrackData(trackList[i]);
                wellTrack.VSection = vSections.Values[i];
            }
        }

        /// <summary>
        /// Builds a display table with one row per station and twelve double columns. It uses the
        /// same per-field conversions as GetVisualWellDevition, but TVDSS and the X/Y columns are
        /// handled differently. Returns null when IsValidTrack fails.
        /// </summary>
        public DataTable GetVisualWellDataTable(UnitSystemManager unitSysMgr)
        {
            if (!IsValidTrack())
            {
                return null;
            }
            Dictionary<string, FieldUnitInfo> infos = unitSysMgr.GetTableFieldUnit(SurveyStation.TableName);
            CheckTrackColumn();

            // Columns are added in one order and filled by name below, so the order of the
            // assignments does not matter.
            DataTable dt = new DataTable();
            dt.Columns.Add(SurveyStation.MdField, typeof(double));
            dt.Columns.Add(SurveyStation.InclField, typeof(double));
            dt.Columns.Add(SurveyStation.AzimField, typeof(double));
            dt.Columns.Add(SurveyStation.DLSField, typeof(double));
            dt.Columns.Add(SurveyStation.GTFField, typeof(double));
            dt.Columns.Add(SurveyStation.TvdField, typeof(double));
            dt.Columns.Add(SurveyStation.TvdssField, typeof(double));
            dt.Columns.Add(SurveyStation.VSectionField, typeof(double));
            dt.Columns.Add(SurveyStation.EwField, typeof(double));
            dt.Columns.Add(SurveyStation.XField, typeof(double));
            dt.Columns.Add(SurveyStation.NsField, typeof(double));
            dt.Columns.Add(SurveyStation.YField, typeof(double));

            double coordX = _coord[0];
            double coordY = _coord[1];
            foreach (SurveyStation ss in _trackList)
            {
                // Each row starts from a copy of the station. A field with no unit entry therefore
                // keeps the raw stored value.
                SurveyStation visualTrack = CopyStation(ss);
                DataRow row = dt.NewRow();
                if (infos.ContainsKey(SurveyStation.MdField))
                {
                    visualTrack.MD = DatumReferenceManager.Instance.ValueToQuery(2, ss.MD);
                }
                if (infos.ContainsKey(SurveyStation.TvdField))
                {
                    visualTrack.TVD = DatumReferenceManager.Instance.ValueToQuery(3, ss.TVD);
                }

                // Here TVDSS is converted through the unit manager's display measure, whereas
                // GetVisualWellDevition passes it through the datum manager.
                if (infos.ContainsKey(SurveyStation.TvdssField))
                {
                    UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.TvdssField].ClassID);

                    visualTrack.Tvdss = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.Tvdss);
                }
                if (infos.ContainsKey(SurveyStation.InclField))
                {
                    UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.InclField].ClassID);

                    visualTrack.Incl = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.Incl);
                }
                if (infos.ContainsKey(SurveyStation.AzimField))
                {
                    visualTrack.Azim = DatumReferenceManager.Instance.ValueToQuery(4, ss.Azim);
                }
                // Converted on every row, as in GetVisualWellDevition; the row's EW and NS columns
                // receive these converted offsets.
                double y, x;
                DatumReferenceManager.Instance.CoordVisualOffset(ss.NS, ss.EW, out y, out x);
                visualTrack.NS = y;
                visualTrack.EW = x;
                if (infos.ContainsKey(SurveyStation.DLSField))
                {
                    UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.DLSField].ClassID);

                    visualTrack.DLS = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.DLS);
                }

                if (infos.ContainsKey(SurveyStation.GTFField))
                {
                    UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.GTFField].ClassID);

                    visualTrack.GTF = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.GTF);
                }

                if (infos.ContainsKey(SurveyStation.VSectionField))
                {
                    UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.VSectionField].ClassID);

                    visualTrack.vertical_sect = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.vertical_sect);
                }

                row[SurveyStation.MdField] = visualTrack.MD;
                row[SurveyStation.TvdField] = visualTrack.TVD;
                row[SurveyStation.TvdssField] = visualTrack.Tvdss;
                row[SurveyStation.InclField] = visualTrack.Incl;
                row[SurveyStation.AzimField] = visualTrack.Azim;
                row[SurveyStation.EwField] = visualTrack.EW;
                row[SurveyStation.NsField] = visualTrack.NS;
                row[SurveyStation.DLSField] = visualTrack.DLS;
                row[SurveyStation.GTFField] = visualTrack.GTF;
                row[SurveyStation.VSectionField] = visualTrack.vertical_sect;
                // With station X/Y available, each coordinate is converted only if the unit map
                // lists its field, otherwise the raw copied value is written.
                if (HasXY)
                {
                    if (infos.ContainsKey(SurveyStation.XField))
                    {
                        UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.XField].ClassID);

                        visualTrack.X = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.X);
                    }
                    if (infos.ContainsKey(SurveyStation.YField))
                    {
                        UnitMeasure unitMeasure = unitSysMgr.GetVisualMeasure(infos[SurveyStation.YField].ClassID);

                        visualTrack.Y = unitSysMgr.BaseValueToOtherMeausre(unitMeasure.MEASURE_ID, ss.Y);
                    }
                    row[SurveyStation.XField] = visualTrack.X;
                    row[SurveyStation.YField] = visualTrack.Y;
                }
                else
                {
                    // Without station X/Y, the running totals add the unconverted stored offsets
                    // (ss, not visualTrack). So the X/Y columns here can differ from the X/Y that
                    // GetVisualWellDevition sums from converted offsets.
                    coordX += ss.EW;
                    coordY += ss.NS;
                    row[SurveyStation.XField] = coordX;
                    row[SurveyStation.YField] = coordY;
                }
                dt.Rows.Add(row);
            }

            return dt;
        }

        /// <summary>
        /// Appends one track point to every array of an existing deviation, which must already hold
        /// entries for the ten base tags and for each optional tag whose flag is set. When
        /// isIncWell and cutRange are both true, a point outside the depth window is dropped and
        /// nothing is appended.
        /// </summary>
        private void PushTrackData(WellDataDeviation dev, WellTrackData curTrack, int depthType, double topDepth, double botDepth, bool isIncWell = true, bool cutRange = true)
        {
            // With either flag false the point is always appended. The window helpers pass false
            // for one of them and clip or interpolate the ends themselves.
            if (isIncWell && cutRange)
            {
                if (depthType == (int)TVDDTag.Meas)
                {
                    // MD and TVD windows are inclusive with topDepth as the smaller number; for
                    // example, top 1000 and bottom 2000 keep 1000, 1500 and 2000.
                    if (curTrack.Md < topDepth || curTrack.Md > botDepth)
                    {
                        return;
                    }
                }
                else if (depthType == (int)TVDDTag.Tvd)
                {
                    if (curTrack.Tvd < topDepth || curTrack.Tvd > botDepth)
                    {
                        return;
                    }

                }
                else if (depthType == (int)TVDDTag.Tvdss)
                {
                    // The TVDSS window is inverted: topDepth is the larger number. With top -1000
                    // and bottom -1500, the value -1200 is kept, while -900 and -1600 are dropped.
                    // Any other depthType skips filtering.
                    if (curTrack.Tvdss > topDepth || curTrack.Tvdss < botDepth)
                    {
                        return;
                    }
                }
            }
            // Inclination, azimuth, offsets, dogleg and tool face are read from the WellTrackData
            // members Angle, Azim, XOffset, YOffset, Dogleg and ToolDeg.
            dev.Datas[(uint)TVDDTag.Meas].Values.Add((float)curTrack.Md);
            dev.Datas[(uint)TVDDTag.Tvd].Values.Add((float)curTrack.Tvd);
            dev.Datas[(uint)TVDDTag.Tvdss].Values.Add((float)curTrack.Tvdss);
            dev.Datas[(uint)TVDDTag.Incl].Values.Add((float)curTrack.Angle);
            dev.Datas[(uint)TVDDTag.Azim].Values.Add((float)curTrack.Azim);
            dev.Datas[(uint)TVDDTag.E].Values.Add((float)curTrack.XOffset);
            dev.Datas[(uint)TVDDTag.N].Values.Add((float)curTrack.YOffset);
            dev.Datas[(uint)TVDDTag.Dls].Values.Add((float)curTrack.Dogleg);
            dev.Datas[(uint)TVDDTag.Gtf].Values.Add((float)curTrack.ToolDeg);
            dev.Datas[(uint)TVDDTag.VSection].Values.Add((float)curTrack.VSection);
            // HasXY depends on no state of this instance, so every push in one deviation follows
            // the same branch unless WellTrackData's answer changes between pushes.
            if (HasXY)
            {
                dev.Xs.Add(curTrack.X);
                dev.Ys.Add(curTrack.Y);

            }
            else
            {
                // Without station X/Y the new point is the previous point plus this point's
                // offset; for example, last X 500 and XOffset 12 give 512. Last() throws on an
                // empty sequence, so Xs and Ys need a start entry before the first push takes this
                // branch.
                dev.Xs.Add(dev.Xs.Last() + curTrack.XOffset);
                dev.Ys.Add(dev.Ys.Last() + curTrack.YOffset);
            }
            if (HasThl)
            {
                dev.Datas[(uint)TVDDTag.Thl].Values.Add((float)curTrack.Thl);
            }
            if (HasTwt)
            {
                dev.Datas[(uint)TVDDTag.Twt].Values.Add((float)curTrack.Twt);
                // Half of the two-way time is stored alongside it; for example, Twt 1.2 gives
                // HalfTwt 0.6.
                dev.Datas[(uint)TVDDTag.HalfTwt].Values.Add((float)(curTrack.Twt * 0.5));
            }
            if (HasTvt)
            {
                dev.Datas[(uint)TVDDTag.Tvt].Values.Add((float)curTrack.Tvt);
            }
            if (HasTst)
            {
                dev.Datas[(uint)TVDDTag.Tst].Values.Add((float)curTrack.Tst);
            }
        }

        /// <summary>
        /// Collects the in-window points plus one bracketing point on each side, appended without
        /// filtering, then interpolates the first and last entries onto the window bounds. For
        /// example, with an MD window of 1000–2000 and points at 900, 1100, 1500, 2100 and 2300, it
        /// appends 900, 1100, 1500 and 2100.
        /// </summary>
        private void ConstructIncWellDeviation(List<IPoint> tracks, WellDataDeviation dev, double minDepth, double maxDepth, int depthType)
        {
            WellTrackData track, first = null, last = null;
            int find = -1;
            for (int i = 0; i < tracks.Count; i++)
            {
                track = new WellTrackData(tracks[i]);
                if (isDepthInRange(depthType, minDepth, maxDepth, track))
                {
                    // On the first in-window point, the point just before it is appended too, so
                    // the head segment straddles the top bound. This is skipped when the first
                    // in-window point is the first track point.
                    if (find == -1 && i > 0)
                    {
                        first = new WellTrackData(tracks[i - 1]);
                        PushTrackData(dev, first, depthType, minDepth, maxDepth, true, false);
                    }
                    PushTrackData(dev, track, depthType, minDepth, maxDepth, true, false);
                    // find ends as the index of the last in-window point; it stays -1 when no
                    // point falls in the window, and then nothing is appended.
                    find = i;
                }
            }
            // Appends the point after the last in-window point so the tail segment straddles the
            // bottom bound, unless that point is the last track point.
            if (find >= 0 && find < tracks.Count - 1)
            {
                last = new WellTrackData(tracks[find + 1]);
                PushTrackData(dev, last, depthType, minDepth, maxDepth, true, false);
            }
            // Runs even when few points were appended; it leaves deviations with fewer than three
            // entries unchanged.
            reviseTrackHeadTail(dev, minDepth, maxDepth, depthType);
        }

        /// <summary>
        /// Moves the first and last entries onto the window bounds by linear interpolation along
        /// the first and last segments. X, Y, MD, TVD and TVDSS are rewritten. Inclination, azimuth
        /// and the other arrays keep the bracketing station values. Only the MD and TVDSS depth
        /// types are handled; any other type leaves the deviation as it is.
        /// </summary>
        private void reviseTrackHeadTail(WellDataDeviation dev, double depthTop, double depthBot, int depthType)
        {
            FloatArray tvdssArray = dev.Datas[(uint)TVDDTag.Tvdss];
            FloatArray mdArray = dev.Datas[(uint)TVDDTag.Meas];
            FloatArray tvdArray = dev.Datas[(uint)TVDDTag.Tvd];
            int VecLength = tvdssArray.Values.Count;
            // Three entries are required so that the head segment (0–1) and the tail segment (n-2
            // – n-1) are both present.
            if (VecLength < 3)
            {
                return;
            }
            if (depthType == (int)TVDDTag.Meas)
            {
                float md1 = mdArray.Values[0];
                float md2 = mdArray.Values[1];
                // Fraction of the head segment at which the top bound falls; for example, MD 900
                // to 1100 with top 1000 gives 0.5. The tail uses the same formula on the last
                // segment, so 1500 to 2100 with bottom 2000 gives 0.833. Each segment needs
                // distinct end depths for the ratio to be finite.
                double ratio = (depthTop - md1) / (md2 - md1);
                float md3 = mdArray.Values[VecLength - 2];
                float md4 = mdArray.Values[VecLength - 1];
                double ratio2 = (depthBot - md3) / (md4 - md3);

                // Each quantity is interpolated as start + (end - start) * ratio. A ratio of 0.5
                // on X 10 → 30 gives 20, which replaces the head X.
                double coordTopX = (dev.Xs[1] - dev.Xs[0]) * ratio + dev.Xs[0];
                double coordBotX = (dev.Xs[VecLength - 1] - dev.Xs[VecLength - 2]) * ratio2 + dev.Xs[VecLength - 2];
                double coordTopY = (dev.Ys[1] - dev.Ys[0]) * ratio + dev.Ys[0];
                double coordBotY = (dev.Ys[VecLength - 1] - dev.Ys[VecLength - 2]) * ratio2 + dev.Ys[VecLength - 2];
                double tvdssTop = (tvdssArray.Values[1] - tvdssArray.Values[0]) * ratio + tvdssArray.Values[0];
                double tvdssBot = (tvdssArray.Values[VecLength - 1] - tvdssArray.Values[VecLength - 2]) * ratio2 + tvdssArray.Values[VecLength - 2];
                double tvdTop = (tvdArray.Values[1] - tvdArray.Values[0]) * ratio + tvdArray.Values[0];
                double tvdBot = (tvdArray.Values[VecLength - 1] - tvdArray.Values[VecLength - 2]) * ratio2 + tvdArray.Values[VecLength - 2];

                dev.Xs[0] = coordTopX;
                dev.Xs[VecLength - 1] = coordBotX;
                dev.Ys[0] = coordTopY;
                dev.Ys[VecLength - 1] = coordBotY;

                dev.Datas[(uint)TVDDTag.Meas].Values[0] = (float)depthTop;
                dev.Datas[(uint)TVDDTag.Meas].Values[VecLength - 1] = (float)depthBot;
                dev.Datas[(uint)TVDDTag.Tvdss].Values[0] = (float)tvdssTop;
                dev.Datas[(uint)TVDDTag.Tvdss].Values[VecLength - 1] = (float)tvdssBot;
                dev.Datas[(uint)TVDDTag.Tvd].Values[0] = (float)tvdTop;
                dev.Datas[(uint)TVDDTag.Tvd].Values[VecLength - 1] = (float)tvdBot;
            }
            else if (depthType == (int)TVDDTag.Tvdss)
            {
                // Same interpolation keyed on TVDSS; for example, -950 to -1050 with top -1000
                // gives a ratio of 0.5.
                float tvdss1 = tvdssArray.Values[0];
                float tvdss2 = tvdssArray.Values[1];
                double ratio = (depthTop - tvdss1) / (tvdss2 - tvdss1);
                float tvdss3 = tvdssArray.Values[VecLength - 2];
                float tvdss4 = tvdssArray.Values[VecLength - 1];
                // TVDSS decreases downward here, so a bottom bound below the last point is raised
                // to the last point's TVDSS. For example, bottom -1600 with last TVDSS -1500
                // becomes -1500, so the tail stays on the last station.
                depthBot = depthBot < tvdss4 ? tvdss4 : depthBot;
                double ratio2 = (depthBot - tvdss3) / (tvdss4 - tvdss3);
                // Caps the tail fraction at 1.0, so the interpolated tail never goes past the last
                // point.
                ratio2 = ratio2 > 1.0 ? 1.0 : ratio2;

                double mdTop = (mdArray.Values[1] - mdArray.Values[0]) * ratio + mdArray.Values[0];
                double mdBot = (mdArray.Values[VecLength - 1] - mdArray.Values[VecLength - 2]) * ratio2 + mdArray.Values[VecLength - 2];
                double tvdTop = (tvdArray.Values[1] - tvdArray.Values[0]) * ratio + tvdArray.Values[0];
                double tvdBot = (tvdArray.Values[VecLength - 1] - tvdArray.Values[VecLength - 2]) * ratio2 + tvdArray.Values[VecLength - 2];

                double coordTopX = (dev.Xs[1] - dev.Xs[0]) * ratio + dev.Xs[0];
                double coordBotX = (dev.Xs[VecLength - 1] - dev.Xs[VecLength - 2]) * ratio2 + dev.Xs[VecLength - 2];
                double coordTopY = (dev.Ys[1] - dev.Ys[0]) * ratio + dev.Ys[0];
                double coordBotY = (dev.Ys[VecLength - 1] - dev.Ys[VecLength - 2]) * ratio2 + dev.Ys[VecLength - 2];
                dev.Xs[0] = coordTopX;
                dev.Xs[VecLength - 1] = coordBotX;
                dev.Ys[0] = coordTopY;
                dev.Ys[VecLength - 1] = coordBotY;

                dev.Datas[(uint)TVDDTag.Tvdss].Values[0] = (float)depthTop;
                dev.Datas[(uint)TVDDTag.Tvdss].Values[VecLength - 1] = (float)depthBot;
                dev.Datas[(uint)TVDDTag.Meas].Values[0] = (float)mdTop;
                dev.Datas[(uint)TVDDTag.Meas].Values[VecLength - 1] = (float)mdBot;
                dev.Datas[(uint)TVDDTag.Tvd].Values[0] = (float)tvdTop;
                dev.Datas[(uint)TVDDTag.Tvd].Values[VecLength - 1] = (float)tvdBot;
            }
        }

        /// <summary>
        /// Builds a deviation from just the first two track points and keeps their TVDSS-window
        /// crossings. When the top or bottom bound falls inside that segment, the MD, TVD and TVDSS
        /// arrays are replaced by the interpolated crossing points. The deviation must start with
        /// empty arrays, as NewWellDeviation gives.
        /// </summary>
        private void ConstructWellDeviation(List<IPoint> tracks, WellDataDeviation dev, double tvdssTop, double tvdssBot, int depthType)
        {
            // TVDSS top is the larger number, so raising the top and lowering the bottom by 5
            // widens the window by 5 on each side; for example, -995 and -1505 become -990 and
            // -1510.
            tvdssTop += 5.0;
            tvdssBot -= 5.0;
            WellTrackData firstTrack = new WellTrackData(tracks[0]);
            WellTrackData secondTrack = new WellTrackData(tracks[1]);
            // isIncWell false disables the range filter, so both points are always appended and
            // indexes 0 and 1 below exist.
            PushTrackData(dev, firstTrack, depthType, tvdssTop, tvdssBot, false, true);
            PushTrackData(dev, secondTrack, depthType, tvdssTop, tvdssBot, false, true);
            FloatArray mdDatas = new FloatArray();
            FloatArray tvdDatas = new FloatArray();
            FloatArray tvdssDatas = new FloatArray();
            double md1 = dev.Datas[(uint)TVDDTag.Meas].Values[0];
            double md2 = dev.Datas[(uint)TVDDTag.Meas].Values[1];
            double tvd1 = dev.Datas[(uint)TVDDTag.Tvd].Values[0];
            double tvd2 = dev.Datas[(uint)TVDDTag.Tvd].Values[1];
            double tvdss1 = dev.Datas[(uint)TVDDTag.Tvdss].Values[0];
            double tvdss2 = dev.Datas[(uint)TVDDTag.Tvdss].Values[1];
            // The top bound is crossed when the first point lies above it and the second at or
            // below it. For example, TVDSS -900 → -1100 with top -990 gives a fraction of 0.45,
            // and MD 1000 → 1250 then gives an MD top of 1112.5.
            if (firstTrack.Tvdss > tvdssTop && secondTrack.Tvdss <= tvdssTop)
            {
                double mdTop = (tvdssTop - tvdss1) * (md2 - md1) / (tvdss2 - tvdss1) + md1;
                mdDatas.Values.Add((float)mdTop);

                double tvdTop = (tvdssTop - tvdss1) * (tvd2 - tvd1) / (tvdss2 - tvdss1) + tvd1;
                tvdDatas.Values.Add((float)tvdTop);

                tvdssDatas.Values.Add((float)tvdssTop);
            }
            // The bottom crossing uses the same interpolation. When both bounds fall in the
            // segment, the new arrays hold two entries, top then bottom.
            if (firstTrack.Tvdss >= tvdssBot && secondTrack.Tvdss < tvdssBot)
            {
                double mdBot = (tvdssBot - tvdss1) * (md2 - md1) / (tvdss2 - tvdss1) + md1;
                mdDatas.Values.Add((float)mdBot);

                double tvdBot = (tvdssBot - tvdss1) * (tvd2 - tvd1) / (tvdss2 - tvdss1) + tvd1;
                tvdDatas.Values.Add((float)tvdBot);

                tvdssDatas.Values.Add((float)tvdssBot);
            }
            // Each crossing adds to all three arrays together, so the three are replaced together.
            // The replaced arrays then hold one or two crossing entries, while the other arrays, X
            // and Y keep both points.
            if (mdDatas.Values.Count > 0)
            {
                dev.Datas.Remove((uint)TVDDTag.Meas);
                dev.Datas.Add((uint)TVDDTag.Meas, mdDatas);
            }
            if (tvdDatas.Values.Count > 0)
            {
                dev.Datas.Remove((uint)TVDDTag.Tvd);
                dev.Datas.Add((uint)TVDDTag.Tvd, tvdDatas);
            }
            if (tvdssDatas.Values.Count > 0)
            {
                dev.Datas.Remove((uint)TVDDTag.Tvdss);
                dev.Datas.Add((uint)TVDDTag.Tvdss, tvdssDatas);
            }
        }

        /// <summary>
        /// The MD counterpart of the TVDSS overload. It uses no widening margin and keeps the
        /// segment's crossings of the MD window, with MD increasing from the first to the second
        /// point.
        /// </summary>
        private void ConstructWellDeviation(List<IPoint> tracks, WellDataDeviation dev, double mdTop, double mdBot)
        {
            WellTrackData firstTrack = new WellTrackData(tracks[0]);
            WellTrackData secondTrack = new WellTrackData(tracks[1]);
            PushTrackData(dev, firstTrack, (int)TVDDTag.Meas, mdTop, mdBot, false, true);
            PushTrackData(dev, secondTrack, (int)TVDDTag.Meas, mdTop, mdBot, false, true);
            FloatArray mdDatas = new FloatArray();
            FloatArray tvdDatas = new FloatArray();
            FloatArray tvdssDatas = new FloatArray();
            double md1 = dev.Datas[(uint)TVDDTag.Meas].Values[0];
            double md2 = dev.Datas[(uint)TVDDTag.Meas].Values[1];
            double tvd1 = dev.Datas[(uint)TVDDTag.Tvd].Values[0];
            double tvd2 = dev.Datas[(uint)TVDDTag.Tvd].Values[1];
            double tvdss1 = dev.Datas[(uint)TVDDTag.Tvdss].Values[0];
            double tvdss2 = dev.Datas[(uint)TVDDTag.Tvdss].Values[1];
            // A bound crosses when it lies above the first point's MD and at or below the
            // second's. For example, MD 1000 → 1250 with top 1112.5 gives a fraction of 0.45,
            // applied to TVD and TVDSS.
            if (mdTop > firstTrack.Md && mdTop <= secondTrack.Md)
            {
                double tvdssTop = (mdTop - md1) * (tvdss2 - tvdss1) / (md2 - md1) + tvdss1;
                tvdssDatas.Values.Add((float)tvdssTop);

                double tvdTop = (mdTop - md1) * (tvd2 - tvd1) / (md2 - md1) + tvd1;
                tvdDatas.Values.Add((float)tvdTop);

                mdDatas.Values.Add((float)mdTop);
            }
            if (mdBot > firstTrack.Md && mdBot <= secondTrack.Md)
            {
                double tvdssBot = (mdBot - md1) * (tvdss2 - tvdss1) / (md2 - md1) + tvdss1;
                tvdssDatas.Values.Add((float)tvdssBot);

                double tvdBot = (mdBot - md1) * (tvd2 - tvd1) / (md2 - md1) + tvd1;
                tvdDatas.Values.Add((float)tvdBot);

                mdDatas.Values.Add((float)mdBot);
            }
            if (mdDatas.Values.Count > 0)
            {
                dev.Datas.Remove((uint)TVDDTag.Meas);
                dev.Datas.Add((uint)TVDDTag.Meas, mdDatas);
            }
            if (tvdDatas.Values.Count > 0)
            {
                dev.Datas.Remove((uint)TVDDTag.Tvd);
                dev.Datas.Add((uint)TVDDTag.Tvd, tvdDatas);
            }
            if (tvdssDatas.Values.Count > 0)
            {
                dev.Datas.Remove((uint)TVDDTag.Tvdss);
                dev.Datas.Add((uint)TVDDTag.Tvdss, tvdssDatas);
            }
        }

        /// <summary>
        /// Makes an empty deviation whose arrays match the tags PushTrackData writes, including
        /// optional ones under the current flags. It leaves X and Y empty and returns null when
        /// IsValidTrack fails. It also calls CheckTrackColumn, which resets the flags.
        /// </summary>
        private WellDataDeviation NewWellDeviation()
        {
            WellDataDeviation dev = null;
            if (!IsValidTrack())
            {
                return dev;
            }
            CheckTrackColumn();
            dev = new WellDataDeviation();
            FloatArray mdDatas = new FloatArray(), tvdDatas = new FloatArray(), tvdssDatas = new FloatArray();
            FloatArray inclDatas = new FloatArray(), azimDatas = new FloatArray();
            FloatArray eDatas = new FloatArray(), nDatas = new FloatArray();
            FloatArray dlsDatas = new FloatArray(), gtfDatas = new FloatArray();
            FloatArray vDatas = new FloatArray();
            FloatArray thlDatas = null, twtDatas = null, halfTwtDatas = null, tvtDatas = null, tstDatas = null;
            dev.Datas.Add((uint)TVDDTag.Meas, mdDatas);
            dev.Datas.Add((uint)TVDDTag.Tvd, tvdDatas);
            dev.Datas.Add((uint)TVDDTag.Tvdss, tvdssDatas);
            dev.Datas.Add((uint)TVDDTag.Incl, inclDatas);
            dev.Datas.Add((uint)TVDDTag.Azim, azimDatas);
            dev.Datas.Add((uint)TVDDTag.VSection, vDatas);
            dev.Datas.Add((uint)TVDDTag.E, eDatas);
            dev.Datas.Add((uint)TVDDTag.N, nDatas);
            dev.Datas.Add((uint)TVDDTag.Dls, dlsDatas);
            dev.Datas.Add((uint)TVDDTag.Gtf, gtfDatas);
            if (HasThl)
            {
                thlDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Thl, thlDatas);
            }
            if (HasTwt)
            {
                twtDatas = new FloatArray();
                halfTwtDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Twt, twtDatas);
                dev.Datas.Add((uint)TVDDTag.HalfTwt, halfTwtDatas);
            }
            if (HasTvt)
            {
                tvtDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Tvt, tvtDatas);
            }
            if (HasTst)
            {
                tstDatas = new FloatArray();
                dev.Datas.Add((uint)TVDDTag.Tst, tstDatas);
            }
            return dev;
        }

        /// <summary>
        /// Same window rule as PushTrackData's filter: MD and TVD are inclusive with top ≤ bottom,
        /// and TVDSS is inclusive with top ≥ bottom. Any other depth type counts as in range.
        /// </summary>
        private bool isDepthInRange(int depthType, double topDepth, double botDepth, WellTrackData track)
        {
            if (depthType == (int)TVDDTag.Meas)
            {
                if (track.Md < topDepth || track.Md > botDepth)
                {
                    return false;
                }
            }
            else if (depthType == (int)TVDDTag.Tvd)
            {
                if (track.Tvd < topDepth || track.Tvd > botDepth)
                {
                    return false;
                }

            }
            else if (depthType == (int)TVDDTag.Tvdss)
            {
                if (track.Tvdss > topDepth || track.Tvdss < botDepth)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A track needs a list and at least two stations; the builders and FirstTrack depend on
        /// this check.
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
        /// <summary>A copy of the station, field by field.</summary>
        private static SurveyStation CopyStation(SurveyStation ss)
        {
            // Only these twelve members carry over; any other member of the new station keeps the
            // value its initializer gives.
            return new SurveyStation { MD = ss.MD, TVD = ss.TVD, Tvdss = ss.Tvdss, Incl = ss.Incl, Azim = ss.Azim, NS = ss.NS, EW = ss.EW, DLS = ss.DLS, GTF = ss.GTF, vertical_sect = ss.vertical_sect, X = ss.X, Y = ss.Y };
        }
        /// <summary>
        /// Returns null under the same conditions as IsValidTrack, so a non-null result means the
        /// list has at least two stations.
        /// </summary>
        private SurveyStation FirstTrack()
        {
            if (!IsValidTrack())
            {
                return null;
            }
            return _trackList.First();
        }

        /// <summary>
        /// These flags report what the most recent CheckTrackColumn call left, so they hold
        /// meaningful values only after a builder has run.
        /// </summary>
        public bool HasThl
        {
            get { return _hasThl; }
        }
        public bool HasTwt
        {
            get { return _hasTwt; }
        }
        public bool HasOwt
        {
            get { return _hasOwt; }
        }
        public bool HasTst
        {
            get { return _hasTst; }
        }
        public bool HasTvt
        {
            get { return _hasTvt; }
        }
        /// <summary>
        /// Delegates to a static WellTrackData check rather than to this instance's stations, so
        /// every wrapper gets the same answer at a given moment.
        /// </summary>
        public bool HasXY
        {
            get
            {
                return WellTrackData.HasXY();
            }
        }

        /// <summary>
        /// Resets all five optional-column flags to false. Each builder calls it before reading
        /// HasThl, HasTwt, HasTvt or HasTst, so flags from an earlier call never carry over.
        /// </summary>
        private void CheckTrackColumn()
        { 
            // Returns null when the track is invalid; every builder checks validity before calling
            // this method.
            SurveyStation fTrack = FirstTrack();
            _hasThl = false;
            _hasOwt = false;
            _hasTwt = false;
            _hasTvt = false;
            _hasTst = false;
        }
    }
}
