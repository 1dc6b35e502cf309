/*
 * Checks WellDataLoader's depth conversions, track sampling and time lookups against one host well
 * whose TVD, horizontal length and X can be worked out by hand past MD 200. Each test adds only
 * the curves, markers or properties it needs to Host. Single-depth requests go through Convert,
 * which fails the test at once if DepthConvert returns false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TGS.BaseData;
using TGS.ModuleInterface.PropertyManager.Property;
using TGS.WellData;
using Xunit;
using static TGS.WellData.ASG_DEPTH_TYPE;

namespace WellDataAssist.Tests
{
    public class DepthConversionTests : HostTest
    {
        // Straight at 60 degrees due east from MD 200 to 400, where every depth has an exact TVD.
        private readonly DataTable _track = Host.AddWell("DC", 50, (0, 0, 0), (100, 0, 0), (200, 60, 90), (400, 60, 90));
        private readonly WellDataLoader _loader = new WellDataLoader(Host.Project);

        /// <summary>
        /// From MD 200 to 300 the well runs 100 m at 60 degrees, so TVD grows by 100 × cos 60° = 50
        /// over the station in row 2.
        /// </summary>
        private double Tvd300 => (double)_track.Rows[2]["TVD"] + 50;

        private List<double> Convert(ASG_DEPTH_TYPE from, ASG_DEPTH_TYPE to, double depth)
        {
            var request = new DepthConvertDataList { WellCode = "DC", SrcType = from, DstType = to };
            request.Depths.Add(depth);
            // The answers come back in the request's Convertdepths, one for each entry of Depths.
            Assert.True(_loader.DepthConvert(ref request));
            return request.Convertdepths;
        }

        [Fact]
        public void DepthConvert_MovesBetweenMdTvdTvdssAndThl()
        {
            // In these expectations the 50 passed to AddWell is the datum, and TVDSS is 50 − TVD:
            // TVD 120 gives −70, and TVDSS −20 gives 70.
            Assert.Equal(Tvd300, Convert(MD, TVD, 300)[0], 3);
            Assert.Equal(50 - Tvd300, Convert(MD, TVDSS, 300)[0], 3);
            Assert.Equal(0, Convert(MD, TVD, 0)[0]);
            Assert.Equal(300, Convert(TVD, MD, Tvd300)[0], 3);
            Assert.Equal(300, Convert(TVDSS, MD, 50 - Tvd300)[0], 3);
            Assert.Equal(-70, Convert(TVD, TVDSS, 120)[0]);
            Assert.Equal(70, Convert(TVDSS, TVD, -20)[0]);
            // Horizontal length grows by 100 × sin 60°, about 86.6, between MD 200 and 300.
            // Converting THL to THL hands the depth back unchanged.
            Assert.Equal((double)_track.Rows[2]["THL"] + 100 * Math.Sin(Rad(60)), Convert(MD, THL, 300)[0], 3);
            Assert.Equal(new List<double> { 123.456 }, Convert(THL, THL, 123.456));
        }

        [Fact]
        public void DepthConvert_GivesTwtAndOwtFromTheWellsCurves()
        {
            // OWT grows by 0.1 s each 200 m below KB, so TWT in seconds is TVD / 1000.
            Host.Project.Curves["DC"] = new CurveList { ["OWT"] = new Curve(0, 0.1, 0.2), ["TVDSS"] = new Curve(50, -150, -350) };

            Assert.Equal(Tvd300 / 1000, Convert(MD, TWT, 300)[0], 5);
            Assert.Equal(Tvd300 / 2000, Convert(MD, OWT, 300)[0], 5);
        }

        [Fact]
        public void DepthConvert_GivesTvtAndTstBelowTheDippingMarker()
        {
            var markers = new DataTable();
            foreach (string column in new[] { "MD", "TVD", "X", "Y", "DIP", "DIP_AZIM" })
            {
                markers.Columns.Add(column, typeof(double));
            }
            // The marker plane passes TVD 140 at X 1010 and dips 10 degrees toward azimuth 90, so
            // it deepens by tan 10° for each metre east. The well also runs due east, so only X
            // enters the expected TVT.
            markers.Rows.Add(150, 140, 1010, 2000, 10, 90);
            Host.Project.Tables[("DC", "Markers")] = markers;
            Host.Properties.MarkFolders["folder"] = new MarkFolderProperty { TableName = "Markers" };
            // The well reaches the marker table through two links: its property names the folder
            // key, and that folder names the table stored under the well code.
            Host.Properties.WellProperties["DC"] = new WellProperty { CalculateTvtMarkGuid = "folder" };
            double x300 = (double)_track.Rows[2]["X"] + 100 * Math.Sin(Rad(60));
            double tvt = Tvd300 - (140 + Math.Tan(Rad(10)) * (x300 - 1010));

            Assert.Equal(tvt, Convert(MD, TVT, 300)[0], 3);
            Assert.Equal(tvt * Math.Cos(Rad(10)), Convert(MD, TST, 300)[0], 3);
            // At a station the station itself is used.
            Assert.Equal((double)_track.Rows[2]["TVD"] - (140 + Math.Tan(Rad(10)) * ((double)_track.Rows[2]["X"] - 1010)), Convert(MD, TVT, 200)[0], 3);
        }

        [Fact]
        public void GetTwtByTvdss_InterpolatesTheCurvesOrTellsThereIsNoTime()
        {
            bool isTwtNull = true;
            Host.Project.Curves["DC"] = new CurveList { ["OWT"] = new Curve(0, 0.1), ["TVDSS"] = new Curve(50, -150) };

            // TVDSS −50 lies halfway between 50 and −150, so OWT is 0.05 and two-way time is 0.1.
            // isTwtNull starts true, so the next assertion shows that the call cleared it.
            Assert.Equal(0.1, _loader.GetTwtByTvdss("DC", -50, ref isTwtNull), 9);
            Assert.False(isTwtNull);
            Host.Project.Curves["DC"] = new CurveList { ["TVDSS"] = new Curve(50, -150) };
            // With no OWT curve the call answers −999.25 and sets the flag.
            Assert.Equal(-999.25, _loader.GetTwtByTvdss("DC", -50, ref isTwtNull));
            Assert.True(isTwtNull);
        }

        [Fact]
        public void CalculateTrackData_SamplesTheTrackEveryInterval()
        {
            var samples = _loader.CalculateTrackData("DC", 250, 350, 50);

            Assert.Equal(new double[] { 250, 300, 350 }, samples.Select(s => s.Md));
            Assert.All(samples, s => Assert.Equal((60.0, 90.0), (Math.Round(s.Angle, 9), Math.Round(s.Azim, 9))));
            // After MD 300, another 50 m at 60 degrees adds 25 of TVD by MD 350.
            Assert.Equal(Tvd300 + 25, samples[2].Tvd, 6);
            // A zero interval and an unknown well code both give null, not an empty list.
            Assert.Null(_loader.CalculateTrackData("DC", 250, 350, 0));
            Assert.Null(_loader.CalculateTrackData("nowhere", 0, 100, 10));
            // Above MD 100 the well is vertical, so each sample's TVD equals its MD.
            Assert.Equal(new double[] { 0, 50, 100 }, _loader.CalculateTrackData("DC", 0, 100, 50).Select(s => s.Tvd));
        }

        [Fact]
        public void CalculateTrackDataAndDepthConvert_FailWhenTheActiveTrackTableIsMissing()
        {
            // Pointing the active track at a table that does not exist makes all three loader
            // calls fail: no samples, a false conversion and a null deviation.
            Host.Properties.ActiveTracks["DC"] = new TrackProperty { TableName = "gone" };
            var request = new DepthConvertDataList { WellCode = "DC", SrcType = MD, DstType = TVD, Depths = { 300 } };

            Assert.Null(_loader.CalculateTrackData("DC", 0, 100, 10));
            Assert.False(_loader.DepthConvert(ref request));
            Assert.Null(_loader.GetWellDeviation(new[] { "DC", "n" }));
        }
    }
}
