/*
 * Checks WellDataLoader against wells that Host.AddWell places in the shared project, each named
 * by a sign array holding a code and a name. It covers header and top and bottom coordinates, the
 * track the loader keeps until RemoveWellTrack, depth lookups, and deviation cut by MD or TVDSS on
 * the active, default or named track. Each lookup on an unknown code shows its not-found result:
 * null, false or double.MinValue.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TGS.BasePB;
using TGS.DataInterface.DataModel.Entity;
using TGS.DataInterface.DataModel.Wrapper;
using TGS.ModuleInterface.PropertyManager.Property;
using TGS.WellData;
using TGSProjectManage;
using Xunit;

namespace WellDataAssist.Tests
{
    public class WellDataLoaderTests : HostTest
    {
        /// <summary>
        /// xUnit builds a new test object for each test, so each test gets a new loader.
        /// </summary>
        private readonly WellDataLoader _loader = new WellDataLoader(Host.Project);
        private static readonly string[] Nowhere = { "nowhere", "none" };

        [Fact]
        public void GetWellBasicData_ReadsTheHeaderAndGetWellTopCoordItsPlace()
        {
            Host.AddWell("WL1", 50, (0, 0, 0), (100, 0, 0));
            double[] coord = new double[3];

            WellDataBasic basic = _loader.GetWellBasicData(new[] { "WL1", "alias" });

            // Total MD is the last station's 100 m and KB is the 50 passed in, both as floats. The
            // second sign entry becomes the alias.
            Assert.Equal(("WL1", "alias", 100f, 50f, "deviated"), (basic.WellCode, basic.AliasName, basic.TotalMdDepth, basic.Kb, basic.Welltype));
            Assert.Equal(new double[] { 1000, 2000 }, basic.Coords);
            Assert.True(_loader.GetWellTopCoord(new[] { "WL1", "" }, ref coord));
            // The top coordinate is the head X and Y with KB as the third value.
            Assert.Equal(new double[] { 1000, 2000, 50 }, coord);
            Assert.Null(_loader.GetWellBasicData(Nowhere));
            Assert.False(_loader.GetWellTopCoord(Nowhere, ref coord));
        }

        [Fact]
        public void GetWellTrackData_KeepsThePathUntilRemoveWellTrack()
        {
            DataTable table = Host.AddWell("WL2", 50, (0, 0, 0), (100, 90, 90));
            string[] sign = { "WL2", "n" };

            TrackData path = _loader.GetWellTrackData(sign).NormalSegs[0];
            table.Rows[1]["MD"] = 150.0;

            Assert.Equal(new double[] { 0, 100 }, path.Ds);
            Assert.Equal(1000 + (double)table.Rows[1]["XOFFSET"], path.Xs[1], 6);
            // A second lookup still gives 100, so the loader reuses the track it built until
            // RemoveWellTrack drops it.
            Assert.Equal(100, _loader.GetWellTrackData(sign).NormalSegs[0].Ds[1]);
            WellDataLoader.RemoveWellTrack("WL2");
            Assert.Equal(150, _loader.GetWellTrackData(sign).NormalSegs[0].Ds[1]);
        }

        [Fact]
        public void GetWellTrackData_GoesStraightDownFromTheHeadOfAWellWithoutTrack()
        {
            Host.Project.Wells["WL3"] = new WellBasic { DrilledDepth = 900, ActualX = 10, ActualY = 20 };

            WellTrackData track = _loader.GetWellTrackData(new[] { "WL3", "n" });

            Assert.Equal(("WL3", "n"), (track.WellCode, track.Wellname));
            // Without a track table, the segment runs straight down from the head, from 0 to the
            // drilled depth of 900.
            Assert.Equal(new double[] { 10, 10 }, track.NormalSegs[0].Xs);
            Assert.Equal(new double[] { 20, 20 }, track.NormalSegs[0].Ys);
            Assert.Equal(new double[] { 0, 900 }, track.NormalSegs[0].Ds);
            Assert.Null(_loader.GetWellTrackData(Nowhere));
        }

        [Fact]
        public void GetWellBotCoordAndGetWellMDDepth_ReadTheLastStation()
        {
            DataTable table = Host.AddWell("WL4", 50, (0, 0, 0), (100, 0, 0), (250, 20, 180));
            double[] coord = new double[3];

            Assert.True(_loader.GetWellBotCoord(new[] { "WL4", "n" }, ref coord));
            Assert.Equal(2000 + (double)table.Rows[2]["YOFFSET"], coord[1], 6);
            // The third bottom value is the last MD, 250, not its TVD.
            Assert.Equal(250, coord[2]);
            Assert.Equal(250, _loader.GetWellMDDepth(new[] { "WL4", "n" }));
            Assert.Equal(double.MinValue, _loader.GetWellMDDepth(Nowhere));
            Assert.False(_loader.GetWellBotCoord(Nowhere, ref coord));
        }

        [Fact]
        public void GetDepthCoord_InterpolatesBetweenStationsOrMatchesThemExactly()
        {
            // The track is horizontal and heads east from MD 100, so X grows one for one with MD
            // while Y stays 2000. WL5b has a single station.
            DataTable table = Host.AddWell("WL5", 50, (0, 0, 0), (100, 90, 90), (200, 90, 90));
            Host.AddWell("WL5b", 50, (0, 0, 0));
            double x1 = 1000 + (double)table.Rows[1]["XOFFSET"];
            var coords = new List<double[]>();
            var byType = new List<double[]>();

            Assert.True(_loader.GetDepthCoord(new[] { "WL5", "n" }, new double[] { -10, 100, 150, 500 }, ref coords));
            Assert.True(_loader.GetDepthCoord(new[] { "WL5", "n" }, new float[] { 100, 150 }, ref byType, DepthType.MD));

            // A depth above the first station returns the head position with the requested depth
            // as the third value.
            Assert.Equal(new double[] { 1000, 2000, -10 }, coords[0]);
            // Depth 150 falls halfway between stations and gives x1 + 50. Depth 500 lies past the
            // last station and stays at that station's x1 + 100.
            Assert.Equal(new[] { x1, x1 + 50, x1 + 100 }.Select(x => System.Math.Round(x, 6)), coords.Skip(1).Select(c => System.Math.Round(c[0], 6)));
            Assert.Equal(new double[] { 100, 150, 500 }, coords.Skip(1).Select(c => c[2]));
            Assert.Equal(x1, byType[0][0], 6);
            Assert.Equal(new[] { x1 + 50, 2000, 150 }.Select(v => System.Math.Round(v, 6)), byType[1].Select(v => System.Math.Round(v, 6)));
            Assert.False(_loader.GetDepthCoord(new[] { "WL5b", "n" }, new float[] { 0 }, ref byType, DepthType.MD));
            Assert.False(_loader.GetDepthCoord(Nowhere, new double[] { 0 }, ref coords));
        }

        [Fact]
        public void GetWellDeviation_ReadsTheActiveTrackTheDefaultOneOrTheNamedOne()
        {
            // The well is vertical with KB 50, so TVDSS is 50 minus MD. Track2 keeps the first
            // three rows and is made active.
            DataTable table = Host.AddWell("WL6", 50, (0, 0, 0), (100, 0, 0), (200, 0, 0), (300, 0, 0));
            DataTable shorter = table.Copy();
            shorter.Rows.RemoveAt(3);
            Host.Project.Tables[("WL6", "Track2")] = shorter;
            Host.Properties.ActiveTracks["WL6"] = new TrackProperty { TableName = "Track2" };
            string[] sign = { "WL6", "n" };
            double mdTop = 0, mdBot = 0;

            Assert.Equal(3, _loader.GetWellDeviation(sign).Xs.Count);
            // The bounds 50 and 150 become end stations, with the 100 m station kept between them.
            Assert.Equal(new float[] { 50, 100, 150 }, _loader.GetWellDeviationByMdRange("WL6", 50, 150).Datas[0].Values);
            Assert.Equal(new float[] { 0, -50, -100 }, _loader.GetWellDeviationByTvdssRange(sign, 0, -100, ref mdTop, ref mdBot).Datas[2].Values);
            Assert.Equal((50, 150), (mdTop, mdBot));

            Host.Properties.ActiveTracks.Remove("WL6");
            // Without an active-track entry the default track table is read: four stations, all at
            // the head X.
            Assert.Equal(new double[] { 1000, 1000, 1000, 1000 }, _loader.GetWellDeviation(sign).Xs);
            Assert.Equal(3, _loader.GetWellDeviation(sign, "Track2").Xs.Count);
            Assert.Equal(new float[] { 50, 100, 200, 250 }, _loader.GetWellDeviationByMdRange("WL6", TGSProject.TrackTable, 50, 250).Datas[0].Values);
            _loader.GetWellDeviationByTvdssRange(sign, "Track2", 0, -100, ref mdTop, ref mdBot);
            Assert.Equal((50, 150), (mdTop, mdBot));
            // The default track reaches MD 300, so -200 now cuts at MD 250.
            _loader.GetWellDeviationByTvdssRange(sign, 0, -200, ref mdTop, ref mdBot);
            Assert.Equal((50, 250), (mdTop, mdBot));
        }

        [Fact]
        public void GetSZWellDeviation_TakesTvdssFromKbWithoutAbsoluteXY()
        {
            // Row 2's stored TVDSS and Y are overwritten and row 3 is flagged densified, to show
            // which call reads the table and which recomputes.
            DataTable table = Host.AddWell("WL7", 50, (0, 0, 0), (100, 0, 0), (200, 30, 0), (300, 30, 0));
            table.Rows[2]["TVDSS"] = 999.0;
            table.Rows[2]["Y"] = 7777.0;
            table.Rows[3]["REMARK"] = "True";
            string[] sign = { "WL7", "n" };

            WellDataDeviation offsets = _loader.GetSZWellDeviation(sign, false);
            WellTrackData.AbsoluteXY = true;
            WellDataDeviation absolute = _loader.GetSZWellDeviation(sign);

            // Passing false gives five series and drops the densified station. It takes TVDSS as
            // KB minus TVD and Y as head plus offset, ignoring the overwritten cells.
            Assert.Equal(new uint[] { 0, 1, 2, 104, 105 }, offsets.Datas.Keys.OrderBy(k => k));
            Assert.Equal(3, offsets.Xs.Count);
            Assert.Equal(50 - (double)table.Rows[2]["TVD"], offsets.Datas[2].Values[2], 3);
            Assert.Equal(2000 + (double)table.Rows[2]["YOFFSET"], offsets.Ys[2], 6);
            // With AbsoluteXY on and the default argument, all four stations and the stored TVDSS
            // and Y are read.
            Assert.Equal(4, absolute.Xs.Count);
            Assert.Equal(999, absolute.Datas[2].Values[2]);
            Assert.Equal(7777, absolute.Ys[2]);
            Assert.Null(_loader.GetSZWellDeviation(Nowhere));
        }

        [Fact]
        public void GetTrackDataList_WrapsEveryStationOfTheActiveTrack()
        {
            DataTable table = Host.AddWell("WL8", 50, (0, 0, 0), (100, 10, 20));

            var list = _loader.GetTrackDataList("WL8");

            Assert.Equal((100, 10, 20), (list[1].Md, list[1].InclineAngle, list[1].Azimuth));
            Assert.Equal((double)table.Rows[1]["TVD"], list[1].Tvd);
            Assert.Null(_loader.GetTrackDataList("nowhere"));
        }
    }
}
