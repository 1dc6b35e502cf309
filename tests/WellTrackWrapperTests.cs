/*
 * Builds WellTrackWrapper over the points of wells made by Host.AddWell, with a head at (1000,
 * 2000, 50), and checks the deviation series it returns. It covers which keys appear, one value
 * per kept station, the effect of densified stations and AbsoluteXY, and MD and TVDSS cuts that
 * add end points on the bounds.
 */
using System.Data;
using System.Linq;
using TGS.BasePB;
using TGS.DataInterface.DataModel.Wrapper;
using Xunit;

namespace WellDataAssist.Tests
{
    public class WellTrackWrapperTests : HostTest
    {
        private static readonly double[] Head = { 1000, 2000, 50 };

        [Fact]
        public void GetWellDevition_GivesEverySeriesOneValuePerStation()
        {
            DataTable table = Host.AddWell("WT1", 50, (0, 0, 0), (100, 10, 90), (200, 20, 90), (300, 30, 90));
            // An extra TWT column, holding 0, 0.1, 0.2 and 0.3, is added after the track is
            // computed.
            table.Columns.Add("TWT", typeof(double));
            for (int i = 0; i < 4; i++)
            {
                table.Rows[i]["TWT"] = 0.1 * i;
            }

            WellDataDeviation dev = new WellTrackWrapper(Host.Points("WT1"), Head).GetWellDevition();

            Assert.Equal(new uint[] { 0, 1, 2, 3, 4, 7, 102, 103, 104, 105, 106, 107, 111 }, dev.Datas.Keys.OrderBy(k => k));
            Assert.All(dev.Datas.Values, series => Assert.Equal(4, series.Values.Count));
            // Key 3 reads 0.15 at the last station, half the 0.3 in its TWT cell, and key 7
            // matches the table's THL.
            Assert.Equal(0.15, dev.Datas[3].Values[3], 6);
            Assert.Equal((double)table.Rows[2]["THL"], dev.Datas[7].Values[2], 3);
            double x = 1000;
            for (int i = 0; i < 4; i++)
            {
                // Each X is the head X plus the running sum of station offsets.
                x += (double)table.Rows[i]["XOFFSET"];
                Assert.Equal(x, dev.Xs[i], 6);
            }
        }

        [Fact]
        public void GetWellDevition_DropsDensifiedStationsOnlyWhenAsked()
        {
            DataTable table = Host.AddWell("WT2", 50, (0, 0, 0), (100, 0, 0), (200, 0, 0));
            table.Rows[1]["REMARK"] = "True";

            // Passing false drops the station flagged densified, leaving MD 0 and 200. The default
            // keeps all three.
            Assert.Equal(new float[] { 0, 200 }, new WellTrackWrapper(Host.Points("WT2"), Head, false).GetWellDevition().Datas[0].Values);
            Assert.Equal(3, new WellTrackWrapper(Host.Points("WT2"), Head).GetWellDevition().Xs.Count);
        }

        [Fact]
        public void GetWellDevition_TakesAbsoluteXYWhereTablesHoldThemAndNeedsTwoStations()
        {
            DataTable table = Host.AddWell("WT3", 50, (0, 0, 0), (100, 30, 90), (200, 30, 90));
            table.Rows[2]["X"] = 5555.0;
            WellTrackData.AbsoluteXY = true;

            // The head passed here is all zeros, yet X still starts at 1000, so X is read from the
            // table, including the overwritten 5555. A single point gives null.
            WellDataDeviation dev = new WellTrackWrapper(Host.Points("WT3"), new double[3]).GetWellDevition();

            Assert.Equal(new[] { 1000, (double)table.Rows[1]["X"], 5555 }, dev.Xs);
            Assert.Null(new WellTrackWrapper(Host.Points("WT3").Take(1).ToList(), Head).GetWellDevition());
        }

        [Fact]
        public void GetWellDevitionByMdRange_KeepsTheStationsInsideAndMovesTheEndsOntoTheBounds()
        {
            Host.AddWell("WT4", 50, (0, 0, 0), (100, 0, 0), (200, 0, 0), (300, 0, 0));
            Host.AddWell("WT6", 50, (0, 0, 0), (100, 90, 90), (200, 90, 90), (300, 90, 90), (400, 90, 90));

            WellDataDeviation dev = new WellTrackWrapper(Host.Points("WT4"), Head).GetWellDevitionByMdRange(50, 250);
            WellDataDeviation two = new WellTrackWrapper(Host.Points("WT4").Take(2).ToList(), Head).GetWellDevitionByMdRange(20, 80);
            WellDataDeviation whole = new WellTrackWrapper(Host.Points("WT6"), Head).GetWellDevition();
            WellDataDeviation deeper = new WellTrackWrapper(Host.Points("WT6"), Head).GetWellDevitionByMdRange(250, 350);

            // The cut keeps stations 100 and 200 and adds end points at 50 and 250, and every
            // series is cut the same way.
            Assert.Equal(new float[] { 50, 100, 200, 250 }, dev.Datas[0].Values);
            Assert.All(dev.Datas.Values, series => Assert.Equal(4, series.Values.Count));
            // The bounds 250 and 350 fall halfway between stations of the eastward WT6, so their X
            // is the mean of the two neighbours.
            Assert.Equal((whole.Xs[2] + whole.Xs[3]) / 2, deeper.Xs[0], 6);
            Assert.Equal((whole.Xs[3] + whole.Xs[4]) / 2, deeper.Xs[2], 6);
            // No station lies between 120 and 180, which gives null. A bound past the last station
            // stops at MD 300.
            Assert.Null(new WellTrackWrapper(Host.Points("WT4"), Head).GetWellDevitionByMdRange(120, 180));
            Assert.Equal(new float[] { 50, 100, 200, 300 }, new WellTrackWrapper(Host.Points("WT4"), Head).GetWellDevitionByMdRange(50, 400).Datas[0].Values);
            Assert.Equal(new float[] { 0, -50, -150, -200 }, dev.Datas[2].Values);
            Assert.Equal(new float[] { 20, 80 }, two.Datas[0].Values);
            // Key 2 is 50 minus MD here, so the cut at 20 and 80 gives 30 and -30.
            Assert.Equal(new float[] { 30, -30 }, two.Datas[2].Values);
        }

        [Fact]
        public void GetWellDevitionByTvdssRange_ReportsTheMdOfTheCut()
        {
            // With KB 0 on a vertical hole TVDSS is minus MD, so -50 and -250 cut at MD 50 and
            // 250.
            Host.AddWell("WT5", 0, (0, 0, 0), (100, 0, 0), (200, 0, 0), (300, 0, 0));
            double mdTop = 0, mdBot = 0;

            WellDataDeviation dev = new WellTrackWrapper(Host.Points("WT5"), Head).GetWellDevitionByTvdssRange(-50, -250, ref mdTop, ref mdBot);

            Assert.Equal(new float[] { 50, 100, 200, 250 }, dev.Datas[0].Values);
            Assert.Equal((50, 250), (mdTop, mdBot));
            // Two stations: each bound is widened by 5 before the cut.
            new WellTrackWrapper(Host.Points("WT5").Take(2).ToList(), Head).GetWellDevitionByTvdssRange(-20, -80, ref mdTop, ref mdBot);
            // The bounds -20 and -80 become MD 15 and 85.
            Assert.Equal((15, 85), (mdTop, mdBot));
        }
    }
}
