/*
 * Reads well header and survey (track) data from a TGSProject and turns it into deviation arrays,
 * plan-view XY lookups at given depths and conversions between depth domains. The track table is
 * the activated track table from the project's property info, falling back to the project's
 * default track table; its points are wrapped in WellTrackData to read MD, angles, positions and
 * offsets. Plan-view tracks built by GetWellTrackData are cached per well code in a static
 * dictionary shared by every loader instance, so RemoveWellTrack must be called after a well's
 * track changes or the old track keeps being returned. CalculateTrackData and DepthConvert build
 * new points on detached rows of a copied track table and complete each through the deviation
 * library. Time conversions read the OWT and TVDSS curves from the project's log table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Google.Protobuf.Collections;
using TGSProjectManage;
using TGS.DataInterface.Deviation;
using TGS.BaseData;
using TGS.DataInterface.DataModel.Entity;
using TGS.BasePB;
using TGS.DataInterface.DataModel;
using TGS.DataInterface.DataModel.Wrapper;
using TGS.ModuleInterface.PropertyManager.Property;
using TGS.ModuleInterface.PropertyManager;
using TGS.WellData;


namespace WellDataAssist
{
    public class WellDataLoader
    {
        public TGSProject project { get; private set; }
        /// <summary>
        /// Keyed only by well code, not by project, because the dictionary is static. Filled by
        /// GetWellTrackData and emptied one well at a time by RemoveWellTrack.
        /// </summary>
        static Dictionary<string, TrackData> dictWellTracks = new Dictionary<string, TrackData>();

        /// <summary>
        /// Curve names looked up in the log table by GetTwtAndTvdss.
        /// </summary>
        public const string OWTLOG = "OWT";
        public const string TVDSSLOG = "TVDSS";
        /// <summary>
        /// Used both as slack on the end of the MD resampling loop and as the match distance when
        /// DepthConvert reuses an existing survey station.
        /// </summary>
        double TOLERANCE = 0.0001;

        public WellDataLoader(TGSProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// wellSign holds the well code at index 0 and an alias at index 1, so an array shorter
        /// than two throws. Returns null when the project has no header for the code. Coords gets X
        /// then Y, and GetWellTopCoord and GetWellTrackData read them back by those indices; depth
        /// and KB are narrowed to float.
        /// </summary>
        public WellDataBasic GetWellBasicData(string[] wellSign)
        {
            var wellbasic = project.getWellBasicByCode(wellSign[0]);
            if (wellbasic == null)
            {
                return null;
            }

            WellDataBasic wellDataBasic = new WellDataBasic();
            wellDataBasic.WellCode = wellSign[0];
            wellDataBasic.AliasName = wellSign[1];
            wellDataBasic.TotalMdDepth = (float)wellbasic.DrilledDepth;
            wellDataBasic.Kb = (float)wellbasic.ElevKB;
            wellDataBasic.Welltype = wellbasic.WellType;
            wellDataBasic.Coords.Add(wellbasic.ActualX);
            wellDataBasic.Coords.Add(wellbasic.ActualY);
            wellDataBasic.Welltype = wellbasic.WellStyle;

            return wellDataBasic;
        }

        /// <summary>
        /// Unknown codes are ignored; the next GetWellTrackData call for a removed code rebuilds
        /// the track from the track table.
        /// </summary>
        public static void RemoveWellTrack(string wellCode)
        {
            if (dictWellTracks.ContainsKey(wellCode))
            {
                dictWellTracks.Remove(wellCode);
            }
        }

        /// <summary>
        /// Resamples the activated track at regular MD steps. Returns null when the interval is not
        /// positive, no activated track property exists, or the track table gives no data. A
        /// negative start is raised to 0 before the end is checked, and an end above the start is
        /// replaced by start plus one interval. Example: start -5, end -10, interval 10 becomes
        /// start 0, end 10, giving samples at 0 and 10.
        /// </summary>
        public List<WellTrackData> CalculateTrackData(string wellCode, double startMd, double endMd, double interval)
        {
            if (interval <= 0)
            {
                //错误
                return null;
            }

            if (startMd < 0)
            {
                startMd = 0;
            }

            if (endMd < startMd)
            {
                endMd = startMd + interval;
            }
            WellBasic wellbasic = project.getWellBasicByCode(wellCode);
            TrackProperty curTrackProperty;
            if (!GetPropertyInfo().GetActivationTrack(wellCode, out curTrackProperty))
            {
                return null;
            }
            List<WellTrackData> list = new List<WellTrackData>();
            string tabName = curTrackProperty.TableName;
            // The copied data list serves only as a source of the table schema for new points; the
            // resampled points are returned, not written back.
            IPointList pList = project.getWellDataPoint(wellCode, tabName);
            IDataList pntData = pList?.copyData();
            if (pntData == null)
            {
                return null;
            }
            DataTable table = pntData.getTable();

            string guidColName = project.getGUIDName();
            // Built from this same point list so the MD lookup interpolates over exactly the
            // stations used below.
            List<AdjustParam> dipList = GetTrackDataList(wellCode, pList);
            // md is built by repeated addition, so endMd is allowed TOLERANCE of rounding error.
            // For example, 0 to 1 in steps of 0.1 still ends at 1.
            for (double md = startMd; md <= endMd + TOLERANCE; md += interval)
            {
                // NewRow gives a row with the table's schema that is not added to the table.
                DataRow dr = table.NewRow();
                SqlPointData pnt = new SqlPointData(pList.getDepthCol(), dr, pntData, StructType.well);
                // Every generated point gets a fresh GUID in the project's GUID column.
                pnt.setValue(guidColName, Guid.NewGuid());
                // Only inclination and azimuth are taken from the adjustment; TVD, position and
                // the rest are filled by GetCurrentTrackData.
                AdjustParam p = DeviationAdjust.GetMdToTvdData(md, dipList, wellbasic);
                WellTrackData trackData = new WellTrackData(pnt) { Md = md, Angle = p.InclineAngle, Azim = p.Azimuth };
                // The point is computed from the deepest survey point strictly shallower than md,
                // or from the first station at md equal to or above it.
                TGS.DataInterface.Deviation.CalculateTrackData.GetCurrentTrackData(new WellTrackData(pList.getAllPoint().Where(d => d.getDepth() < md).OrderBy(d => d.getDepth()).LastOrDefault() ?? pList.getAllPoint().MinBy(d => d.getDepth())), trackData, wellbasic);
                list.Add(trackData);
            }
            return list;
        }

        /// <summary>
        /// Turns each point of the track into an AdjustParam, in the point list's own order. With
        /// no list given, the activated track table is loaded, and null is returned if it cannot be
        /// read; an empty track gives an empty list.
        /// </summary>
        public List<AdjustParam> GetTrackDataList(string wellCode, IPointList pointList = null)
        {
            List<AdjustParam> list = new List<AdjustParam>();
            if (pointList == null)
            {
                string tabName = GetPropertyInfo().GetActivationTrackTabName(wellCode);
                pointList = project.getWellDataPoint(wellCode, tabName);
                if (pointList == null)
                {
                    return null;
                }
            }
            foreach (var point in pointList.getAllPoint())
            {
                AdjustParam param = GetAdjustParam(new WellTrackData(point));
                list.Add(param);
            }
            return list;
        }

        /// <summary>
        /// Copies the track point's values into a new AdjustParam through SetData.
        /// </summary>
        public static AdjustParam GetAdjustParam(WellTrackData trackData)
        {
            AdjustParam param = new AdjustParam();
            param.SetData(trackData);
            return param;
        }

        /// <summary>
        /// Looked up by project path on each call; nothing is cached on the loader.
        /// </summary>
        private PropertyInfo GetPropertyInfo()
        {
            return PropertyHelper.Instance.GetPropertyInfo(project.getProjectPath());
        }

        /// <summary>
        /// A null or empty activated table name falls back to the project's default track table.
        /// </summary>
        private string GetWellTrackTableName(string wellCode)
        {
            string tabName = GetPropertyInfo().GetActivationTrackTabName(wellCode);
            if (!string.IsNullOrEmpty(tabName))
            {
                return tabName;
            }
            return project.getWellTrackName();
        }

        /// <summary>
        /// Resolves the track table for the well code, then delegates to the overload taking an
        /// explicit table.
        /// </summary>
        public WellDataDeviation GetWellDeviation(string[] wellSign,bool densify = true)
        {
            string trackName = GetWellTrackTableName(wellSign[0]);
            return GetWellDeviation(wellSign, trackName, densify);
        }

        /// <summary>
        /// mdTop and mdBot are passed on by reference, so whatever the wrapper writes to them
        /// reaches the caller.
        /// </summary>
        public WellDataDeviation GetWellDeviationByTvdssRange(string[] wellSign, double tvdssTop, double tvdssBot, ref double mdTop, ref double mdBot, bool densify = true)
        {
            string trackName = GetWellTrackTableName(wellSign[0]);
            return GetWellDeviationByTvdssRange(wellSign, trackName,tvdssTop,tvdssBot,ref mdTop,ref mdBot, densify);
        }

        /// <summary>
        /// Takes only the well code; the overload it calls looks up the well name itself.
        /// </summary>
        public WellDataDeviation GetWellDeviationByMdRange(string wellCode, double mdTop, double mdBot, bool densify = true)
        {
            string trackName = GetWellTrackTableName(wellCode);
            return GetWellDeviationByMdRange(wellCode, trackName, mdTop, mdBot, densify);
        }

        /// <summary>
        /// Builds the wrapper from the track points and the wellhead X, Y and KB. When the header
        /// is missing, GetWellTopCoord leaves coordTop at zeros and the wrapper is still built.
        /// </summary>
        public WellDataDeviation GetWellDeviation(string[] wellSign, string trackTable, bool densify = true)
        {
            IPointList pointList = project.getWellDataPoint(wellSign[0], trackTable);
            double[] coordTop = new double[3];
            GetWellTopCoord(wellSign, ref coordTop);
            WellTrackWrapper wrapper = new WellTrackWrapper(pointList, coordTop, densify);
            return wrapper.GetWellDevition();
        }

        /// <summary>
        /// Same setup as GetWellDeviation; the wrapper then limits the result to the TVDSS window.
        /// </summary>
        public WellDataDeviation GetWellDeviationByTvdssRange(string[] wellSign, string trackTable, double tvdssTop, double tvdssBot, ref double mdTop, ref double mdBot, bool densify = true)
        {
            IPointList pointList = project.getWellDataPoint(wellSign[0], trackTable);
            double[] coordTop = new double[3];
            GetWellTopCoord(wellSign, ref coordTop);
            WellTrackWrapper wrapper = new WellTrackWrapper(pointList, coordTop, densify);
            return wrapper.GetWellDevitionByTvdssRange(tvdssTop, tvdssBot,ref mdTop,ref mdBot);
        }

        public WellDataDeviation GetWellDeviationByMdRange(string wellCode, string trackTable, double mdTop, double mdBot, bool densify = true)
        {
            IPointList pointList = project.getWellDataPoint(wellCode, trackTable);
            double[] coordTop = new double[3];
            // The well name fills index 1 so GetWellTopCoord gets the two-element array it
            // indexes.
            string wellname = project.getWellNameByCode(wellCode);
            GetWellTopCoord(new string[] { wellCode, wellname }, ref coordTop);
            WellTrackWrapper wrapper = new WellTrackWrapper(pointList, coordTop, densify);
            return wrapper.GetWellDevitionByMdRange(mdTop, mdBot);
        }

        /// <summary>
        /// Builds deviation arrays straight from the stored track points in MD order, without
        /// WellTrackWrapper. Returns null when the table cannot be read or has fewer than two
        /// points. For every kept point one value goes into Xs, Ys and each of the five depth
        /// arrays, so index i refers to the same station in all of them.
        /// </summary>
        public WellDataDeviation GetSZWellDeviation(string[] wellSign, bool densify = true)
        {
            string tabName = GetWellTrackTableName(wellSign[0]);
            IPointList pList = project.getWellDataPoint(wellSign[0], tabName);
            if(pList==null){
                return null;
            }
            List<IPoint> pnts = pList.getAllPoint();
            if(pnts.Count<2){
                return null;
            }

            WellDataDeviation wellData = new WellDataDeviation();
            WellTrackData point;
            //Array
            FloatArray mdCol = new FloatArray();
            FloatArray tvdCol = new FloatArray();
            FloatArray tvdssCol = new FloatArray();
            FloatArray inclinationCol = new FloatArray();
            FloatArray azimuthCol = new FloatArray();
            FloatArray twdCol = new FloatArray();
            FloatArray twdssCol = new FloatArray();

            // Arrays are keyed by the DepthType value cast to uint, the same key GetDepthCoord's
            // float overload looks up in a deviation.
            wellData.Datas.Add((uint)DepthType.MD, mdCol);
            wellData.Datas.Add((uint)DepthType.TVD, tvdCol);
            wellData.Datas.Add((uint)DepthType.TVDSS, tvdssCol);
            wellData.Datas.Add((uint)DepthType.INCLINATION, inclinationCol);
            wellData.Datas.Add((uint)DepthType.AZIMUTH, azimuthCol);

            // Sorting matters for the offset branch, where positions are built by summing offsets
            // point after point.
            pnts = pnts.OrderBy(d => d.getDepth()).ToList();
            if (WellTrackData.HasXY())
            {
                foreach (var pnt in pnts)
                {
                    point = new WellTrackData(pnt);

                    // A Remark equal to "True" marks an inserted densify point; such points are
                    // skipped when densify is false.
                    bool isMid = point.Remark == true.ToString();
                    if (!densify && isMid)
                    {
                        continue;
                    }
                    wellData.Xs.Add(point.X);
                    wellData.Ys.Add(point.Y);

                    mdCol.Values.Add((float)point.Md);
                    tvdCol.Values.Add((float)point.Tvd);
                    tvdssCol.Values.Add((float)point.Tvdss);
                    inclinationCol.Values.Add((float)point.Angle);
                    azimuthCol.Values.Add((float)point.Azim);
                }
            }
              else
            {
                // Without stored XY, positions are rebuilt by adding each kept point's XOffset and
                // YOffset onto the wellhead in MD order. Example: wellhead (1000, 2000) with
                // offsets (5, 0) then (3, 4) gives (1005, 2000) and then (1008, 2004).
                double[] coordTop = new double[3];
                GetWellTopCoord(wellSign, ref coordTop);
                double Xtop = coordTop[0];
                double Ytop = coordTop[1];
                double Kb = coordTop[2];
                float tvdDep=0;
                float tvdssDep=0;
                foreach (var pnt in pnts)
                {
                    point = new WellTrackData(pnt);

                    bool isMid = point.Remark == true.ToString();
                    if (!densify && isMid)
                    {
                        continue;
                    }
                    Xtop += point.XOffset;
                    Ytop += point.YOffset;
                    wellData.Xs.Add(Xtop);
                    wellData.Ys.Add(Ytop);
    

                    mdCol.Values.Add((float)point.Md);
                    tvdDep =(float)point.Tvd;
                    // TVDSS here is KB minus TVD instead of the point's own Tvdss. Example: KB 30
                    // and TVD 1000 give -970.
                    tvdssDep = (float)(Kb - tvdDep);
                    tvdCol.Values.Add(tvdDep);
                    tvdssCol.Values.Add(tvdssDep);
                    inclinationCol.Values.Add((float)point.Angle);
                    azimuthCol.Values.Add((float)point.Azim);
                }
            }

            return wellData;
        }

        //轨迹数据
        public WellTrackData GetWellTrackData(string[] wellSign)
        {
            #region 读缓存
            // A cached track is returned straight away in a new WellTrackData. The wrapper holds
            // the cached TrackData object itself, so a caller changing its lists changes the cache
            // too.
            TrackData curTrack = null;
            if (dictWellTracks.ContainsKey(wellSign[0]))
            {
                curTrack = dictWellTracks[wellSign[0]];
                return new WellTrackData {WellCode = wellSign[0], Wellname=wellSign[1], NormalSegs = { curTrack } };
            }
            #endregion

            #region track
            // Null when the track table cannot be read or has fewer than two points.
            curTrack = GetWellTrackFromTrack(wellSign);
            #endregion


            // With no usable track, a vertical two-station track is made from the header: the same
            // X and Y at MD 0 and at the drilled depth. Null when there is no header either, and
            // nothing is cached then.
            if (curTrack == null)
            {
                WellDataBasic wellBasic = GetWellBasicData(wellSign);
                if (wellBasic == null)
                {
                    return null;
                }
                //没有轨迹数据，暂时用坐标代替
                curTrack = new TrackData();
                curTrack.Xs.Add(wellBasic.Coords[0]);
                curTrack.Ys.Add(wellBasic.Coords[1]);
                curTrack.Ds.Add(0);

                curTrack.Xs.Add(wellBasic.Coords[0]);
                curTrack.Ys.Add(wellBasic.Coords[1]);
                curTrack.Ds.Add(wellBasic.TotalMdDepth);
            }
            // Both real and header-built tracks are cached, so a header-built track stays until
            // RemoveWellTrack is called for the well.
            dictWellTracks.Add(wellSign[0], curTrack); //缓存
            WellTrackData wellTrack = new WellTrackData { WellCode = wellSign[0], Wellname=wellSign[1], NormalSegs = { curTrack } };
            return wellTrack;
        }

        /// <summary>
        /// Fills coord with wellhead X, Y and KB elevation; coord needs at least three elements. On
        /// a missing header returns false and leaves coord unchanged.
        /// </summary>
        public bool GetWellTopCoord(string[] wellSign, ref double[] coord)
        {
            WellDataBasic wellBasic = GetWellBasicData(wellSign);
            if (wellBasic == null)
            {
                return false;
            }
            coord[0] = wellBasic.Coords[0];
            coord[1] = wellBasic.Coords[1];
            coord[2] = wellBasic.Kb;
            return true;
        }

        /// <summary>
        /// The third value is the last station's MD, since Ds holds MD values, not TVD or
        /// elevation.
        /// </summary>
        public bool GetWellBotCoord(string[] wellSign, ref double[] coord)
        {

            var wellTrack = GetWellTrackData(wellSign);
            if (wellTrack == null)
            {
                return false;
            }
            coord[0] = wellTrack.NormalSegs[0].Xs.Last();
            coord[1] = wellTrack.NormalSegs[0].Ys.Last();
            coord[2] = wellTrack.NormalSegs[0].Ds.Last();
            return true;
        }

        /// <summary>
        /// double.MinValue signals that no track and no header exist; otherwise the last station's
        /// MD, which for a header-built track is the drilled depth.
        /// </summary>
        public double GetWellMDDepth(string[] wellSign)
        {
            var wellTrack = GetWellTrackData(wellSign);
            if (wellTrack == null)
            {
                return double.MinValue;
            }

            return wellTrack.NormalSegs[0].Ds.Last();
        }

        /// <summary>
        /// Maps MD values to plan-view XY along the cached track, interpolating linearly between
        /// stations; depths at or above the first station or at or below the last take that end
        /// station's X and Y. idxBeg only moves forward, so depths are expected in ascending order:
        /// a shallower depth after a deeper one takes the X and Y of the current start station.
        /// </summary>
        public bool GetDepthCoord(string[] wellSign, double[] depths, ref List<double[]> coords)
        {
            coords.Clear();
            var track = GetWellTrackData(wellSign);
            if (track == null)
            {
                return false;
            }
            var wellTrack = track.NormalSegs[0];

            int idxBeg = 0;
            int idxEnd = wellTrack.Ds.Count - 1;
            int i;
            bool isEqual = false;
            foreach (var depth in depths)
            {
                if (depth <= wellTrack.Ds[idxBeg])
                {
                    coords.Add(new double[] { wellTrack.Xs[idxBeg], wellTrack.Ys[idxBeg], depth});
                    continue;
                }
                else if (depth >= wellTrack.Ds[idxEnd])
                {
                    coords.Add(new double[] { wellTrack.Xs[idxEnd], wellTrack.Ys[idxEnd], depth });
                    continue;
                }
                else
                {
                    // The bounds checks above ensure Ds[idxBeg] < depth < Ds[idxEnd], which GetPos
                    // needs.
                    i = GetPos(wellTrack.Ds, idxBeg, idxEnd, depth, ref isEqual);
                    idxBeg = i;
                    if (isEqual)
                    {
                        coords.Add(new double[] { wellTrack.Xs[i], wellTrack.Ys[i], depth });
                        continue;
                    }

                    // Example: stations at MD 100 and 200 with X 10 and 30, depth 150 gives weight
                    // 0.5 and X 20.
                    double weight = (depth - wellTrack.Ds[i]) / (wellTrack.Ds[i + 1] - wellTrack.Ds[i]);
                    double xC = wellTrack.Xs[i] + weight * (wellTrack.Xs[i + 1] - wellTrack.Xs[i]);
                    double yC = wellTrack.Ys[i] + weight * (wellTrack.Ys[i + 1] - wellTrack.Ys[i]);
                    coords.Add(new double[] { xC, yC, depth });
                }
            }
            return true;
        }

        /// <summary>
        /// Same lookup but over the deviation from GetWellDeviation, in the depth domain picked by
        /// depthType. Returns false when there is no deviation or no array for that type. Each
        /// depth is searched from the first station, so depths need no particular order.
        /// </summary>
        public bool GetDepthCoord(string[] wellSign, float[] depths, ref List<double[]> coords, DepthType depthType, bool densify = true)
        {
            coords.Clear();
            var wellDevi = GetWellDeviation(wellSign, densify);
            if (wellDevi == null)
            {
                return false;
            }

            FloatArray depthArr;
            if (!wellDevi.Datas.TryGetValue((uint)depthType, out depthArr))
            {
                return false;
            }

            var xs = wellDevi.Xs;
            var ys = wellDevi.Ys;
            var depthList = depthArr.Values;

            int idx;
            for (int i = 0; i < depths.Length; i++)
            {
                // IndexOf only matches a float exactly equal to a stored station value. Any other
                // depth is interpolated between the two stations that bracket it, in either depth
                // order; beyond the ends the end station's X and Y are used.
                idx = depthList.IndexOf(depths[i]);
                if (idx < 0)
                {
                    int k = 1;
                    // Advances k while the depth still lies past depthList[k] in the direction the
                    // list runs from its first value, which works for rising MD and for falling
                    // TVDSS. Example: list 30, -70, -170 and depth -100 stops at k 2, weight (-100
                    // + 70) / (-170 + 70) = 0.3.
                    while (k < depthList.Count - 1 && (depthList[k] - depthList[0]) * (depths[i] - depthList[k]) > 0)
                    {
                        k++;
                    }
                    // Clamping keeps depths beyond either end at the end station instead of
                    // extrapolating.
                    double weight = Math.Clamp((depths[i] - depthList[k - 1]) / (double)(depthList[k] - depthList[k - 1]), 0, 1);
                    coords.Add(new double[] { xs[k - 1] + weight * (xs[k] - xs[k - 1]), ys[k - 1] + weight * (ys[k] - ys[k - 1]), depths[i] });
                }
                else
                {
                    coords.Add(new double[] { xs[idx], ys[idx], depths[i] });
                }
            }
            return true;
        }

        /// <summary>
        /// Builds X, Y and MD lists from the track table sorted by MD; null when the table is
        /// missing or has fewer than two points.
        /// </summary>
        TrackData GetWellTrackFromTrack(string[] wellSign)
        {
            string tabName = GetWellTrackTableName(wellSign[0]);
            IPointList pList = project.getWellDataPoint(wellSign[0], tabName);
            if (pList == null)
            {
                return null;
            }
            List<IPoint> pnts = pList.getAllPoint();
            if (pnts.Count < 2)
            {
                return null;
            }

            pnts = pnts.OrderBy(d => d.getDepth()).ToList();
            TrackData data = new TrackData();
            if (WellTrackData.HasXY())
            {
                foreach (var pnt in pnts)
                {
                    WellTrackData wt = new WellTrackData(pnt);
                    data.Xs.Add(wt.X);
                    data.Ys.Add(wt.Y);
                    data.Ds.Add(wt.Md);
                }
            }
            else
            {
                // Offsets are summed from the wellhead; if the header is missing, coordTop stays
                // zero and sums start at the origin.
                double[] coordTop = new double[3];
                GetWellTopCoord(wellSign, ref coordTop);
                double Xtop = coordTop[0];
                double Ytop = coordTop[1];
                foreach (var pnt in pnts)
                {
                    WellTrackData wt = new WellTrackData(pnt);
                    Xtop += wt.XOffset;
                    Ytop += wt.YOffset;
                    data.Xs.Add(Xtop);
                    data.Ys.Add(Ytop);
                    data.Ds.Add(wt.Md);
                }
            }

            return data;
        }


        /// <summary>
        /// Binary search between idxBeg and idxEnd over ascending depths, with depths[idxBeg] &lt;
        /// value &lt; depths[idxEnd]. Returns the start index of the bracketing segment, or the
        /// exact match's index with isEqual set. Example: depths 0, 100, 200, 300 and value 250:
        /// idx 1 sets start 1, idx 2 sets start 2, then start + 1 equals end and 2 is returned.
        /// </summary>
        int GetPos(RepeatedField<double> depths, int idxBeg, int idxEnd, double value, ref bool isEqual)
        {
            isEqual = false;
            int idx = (idxEnd - idxBeg) / 2 + idxBeg;
            double depth = 0;
            while (idxBeg + 1 != idxEnd)
            {
                depth = depths[idx];
                if (depth < value)
                {
                    idxBeg = idx;
                }
                else if (depth > value)
                {
                    idxEnd = idx;
                }
                else
                {
                    isEqual = true;
                    break;
                }
                idx = (idxEnd - idxBeg) / 2 + idxBeg;
            }

            if (isEqual)
            {
                return idx;
            }
            return idxBeg;
        }

        #region 深度转化

        /// <summary>
        /// TVT and TST destinations are the ones needing dip data from a mark folder.
        /// </summary>
        private bool IsTvtOrTst(DepthConvertDataList dataList)
        {
            return dataList.DstType == ASG_DEPTH_TYPE.TST || dataList.DstType == ASG_DEPTH_TYPE.TVT;
        }

        /// <summary>
        /// Converts every value in dataList.Depths from SrcType to DstType, appending one result
        /// per input in order to Convertdepths, which is cleared first. Returns false only when the
        /// activated track table cannot be read. Same-type pairs are copied unchanged, and TVD and
        /// TVDSS convert into each other through KB alone. Other pairs go through a track point
        /// computed at the source depth.
        /// </summary>
        public bool DepthConvert(ref DepthConvertDataList dataList)
        {
            string tabName = GetPropertyInfo().GetActivationTrackTabName(dataList.WellCode);
            IPointList pointList = project.getWellDataPoint(dataList.WellCode, tabName);
            if (pointList == null)
            {
                return false;
            }

            List<AdjustParam> dipList = GetTrackDataList(dataList.WellCode, pointList);
            WellBasic wellBasic = project.getWellBasicByCode(dataList.WellCode);
            WellProperty curWellProperty = GetPropertyInfo().GetWellPropertyByWellCode(dataList.WellCode);

            IDataList pntData = pointList.copyData();
            DataTable table = pntData.getTable();
            // Any previous results are dropped, so each input keeps its position in the output.
            dataList.ClearConvertdepths();

            List<DipData> dipDataList = null;
            // Dip data is loaded only for a TVT or TST destination and only when the well property
            // names a mark folder. Otherwise dipDataList stays null and CalculateTvtAndTst is not
            // run.
            if (IsTvtOrTst(dataList)  && !string.IsNullOrEmpty(curWellProperty.CalculateTvtMarkGuid))
            {
                MarkFolderProperty curMarkFolder = GetPropertyInfo().GetMarkFolderProperty(curWellProperty.CalculateTvtMarkGuid);
                if (curMarkFolder != null)
                {
                    dipDataList = TGS.DataInterface.Deviation.CalculateTrackData.GetDipList(project.getWellDataPoint(dataList.WellCode,curMarkFolder.TableName).getAllPoint());
                }
            }

            foreach (double depth in dataList.Depths)
            {
                //src = dst
                if (dataList.SrcType == dataList.DstType)
                {   
                    dataList.Convertdepths.Add(depth);
                    continue;
                }

                // Remains the result when SrcType is none of MD, TVD or TVDSS.
                double convertDepth = -999.25;
                WellTrackData trackData = null;
                AdjustParam param = null;
                // A detached row, as in CalculateTrackData, to hold the computed point's values.
                DataRow dr = table.NewRow();
                IPoint pnt = new SqlPointData(pointList.getDepthCol(), dr, pntData, StructType.well);
                switch (dataList.SrcType)
                {
                    case ASG_DEPTH_TYPE.MD:
                        // A depth within TOLERANCE of an existing survey station reuses that
                        // station instead of recomputing it through the deviation adjustment; TVT
                        // and TST are then computed on that station too.
                        if (pointList.getAllPoint().Any(d => Math.Abs(d.getDepth() - depth) < TOLERANCE))
                        {
                            pnt = pointList.getAllPoint().First(d => Math.Abs(d.getDepth() - depth) < TOLERANCE);
                            trackData = new WellTrackData(pnt);
                        }
                        else
                        {
                            param = DeviationAdjust.GetMdToTvdData(depth, dipList, wellBasic);
                            trackData = new WellTrackData(pnt) { Md = depth, Angle = param.InclineAngle, Azim = param.Azimuth };
                        }
                        break;
                    case ASG_DEPTH_TYPE.TVD:
                        if (dataList.DstType == ASG_DEPTH_TYPE.TVDSS)
                        {
                            // Example: KB 25 and TVD 1500 give TVDSS -1475.
                            double tvdss = wellBasic.ElevKB - depth;
                            dataList.Convertdepths.Add((float)tvdss);
                            continue;
                        }
                        // MD is found from TVD over the survey stations; the given TVD is kept on
                        // the point.
                        param = DeviationAdjust.GetTvdToMdData(depth, dipList, wellBasic);
                        trackData = new WellTrackData(pnt) { Md = param.Md, Tvd = depth, Angle = param.InclineAngle, Azim = param.Azimuth };
                        break;
                    case ASG_DEPTH_TYPE.TVDSS:
                        // Inverse of the TVD case: KB 25 and TVDSS -1475 give TVD 1500.
                        double tvd = wellBasic.ElevKB - depth;
                        if (dataList.DstType == ASG_DEPTH_TYPE.TVD)
                        {
                            dataList.Convertdepths.Add((float)tvd);
                            continue;
                        }
                        param = DeviationAdjust.GetTvdToMdData(tvd, dipList, wellBasic);
                        trackData = new WellTrackData(pnt) { Md = param.Md, Tvd = tvd, Angle = param.InclineAngle, Azim = param.Azimuth };
                        break;
                }
                // trackData is null only when the source type matched no case.
                if (trackData == null)
                {
                    dataList.Convertdepths.Add(convertDepth);
                }
                else
                {
                    // Computed from the deepest survey point strictly shallower than the converted
                    // MD, or from the first station at or above it.
                    TGS.DataInterface.Deviation.CalculateTrackData.GetCurrentTrackData(new WellTrackData(pointList.getAllPoint().Where(d => d.getDepth() < trackData.Md).OrderBy(d => d.getDepth()).LastOrDefault() ?? pointList.getAllPoint().MinBy(d => d.getDepth())), trackData, wellBasic);
                    bool isTwtNull = false;
                    if (dataList.DstType == ASG_DEPTH_TYPE.TWT || dataList.DstType == ASG_DEPTH_TYPE.OWT)
                    {
                        // Loaded only for time destinations, since each call reads the OWT and
                        // TVDSS curves again.
                        trackData.Twt = GetTwtByTvdss(dataList.WellCode, trackData.Tvdss,ref isTwtNull);
                    }

                    if (dipDataList != null)
                    {
                        // Run on pnt, the point trackData was built from, before the TVT or TST
                        // value is read below.
                        TGS.DataInterface.Deviation.CalculateTrackData.CalculateTvtAndTst(dipDataList, new List<IPoint>() { pnt });
                    }

                    switch (dataList.DstType)
                    {
                        case ASG_DEPTH_TYPE.MD:
                            convertDepth = trackData.Md;
                            break;
                        case ASG_DEPTH_TYPE.TVD:
                            convertDepth = trackData.Tvd;
                            break;
                        case ASG_DEPTH_TYPE.TVDSS:
                            convertDepth = trackData.Tvdss;
                            break;
                        case ASG_DEPTH_TYPE.TWT:
                            convertDepth = trackData.Twt;
                            break;
                        case ASG_DEPTH_TYPE.OWT:
                            // One-way time is half the two-way time.
                            convertDepth = trackData.Twt / 2;
                            break;
                        case ASG_DEPTH_TYPE.THL:
                            convertDepth = trackData.Thl;
                            break;
                        case ASG_DEPTH_TYPE.TVT:
                            convertDepth = trackData.Tvt;
                            break;
                        case ASG_DEPTH_TYPE.TST:
                            convertDepth = trackData.Tst;
                            break;
                    }
                    // The result is narrowed to float before it is added.
                    dataList.Convertdepths.Add((float)convertDepth);
                }

            }
            return true;
        }

        /// <summary>
        /// Loads the OWT and TVDSS pairs anew on every call, then evaluates TWT at the given TVDSS
        /// with TwtFormula.
        /// </summary>
        public double GetTwtByTvdss(string wellCode, double tvdss,ref bool isTwtNull)
        {
            List<TwtAndTvdss> owttvdss = GetTwtAndTvdss(wellCode,ref isTwtNull);

            return TwtFormula.GetTwtByTvdss(tvdss, owttvdss);
        }

        /// <summary>
        /// Reads the OWT and TVDSS curves from the project's log table. When the OWT curve is
        /// missing, isTwtNull is set and the pairs are built from the TVDSS curve alone; otherwise
        /// both curves are used and isTwtNull is cleared.
        /// </summary>
        public List<TwtAndTvdss> GetTwtAndTvdss(string wellCode,ref bool isTwtNull)
        {
            string tableLog = project.GetLogTabName();
            ICurveList curveList = project.getWellDataCurve(wellCode, tableLog);
            ICurve owtcurve = curveList.getCurve(OWTLOG);
            ICurve tvdsscurve = curveList.getCurve(TVDSSLOG);
            if (owtcurve == null)
            {
                isTwtNull = true;
                return TwtAndTvdss.GetTwtAndTvdss_nullTwt(tvdsscurve);
            }
            isTwtNull = false;
            return TwtAndTvdss.GetTwtAndTvdss(owtcurve, tvdsscurve);
        }

        #endregion
    }
}
