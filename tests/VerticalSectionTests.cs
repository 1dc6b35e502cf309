/*
 * Runs two vertical-section routines, on WellTrackWrapper and WellTrackWrapper_Compass, over the
 * same turning well. Each must write, into every point and into the table's VS column, the
 * displacement from the head projected onto the direction of the last station.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TGS.BaseData;
using TGS.DataInterface.DataModel.Wrapper;
using Xunit;

namespace WellDataAssist.Tests
{
    public class VerticalSectionTests : HostTest
    {
        [Fact]
        public void WellTrackWrapper_CalcWellDevitionVSection_WritesTheSectionIntoEveryPoint()
        {
            CheckVerticalSection("VS1", WellTrackWrapper.CalcWellDevitionVSection);
        }

        [Fact]
        public void Compass_CalcWellDevitionVSection_WritesTheSectionIntoEveryPoint()
        {
            CheckVerticalSection("VS2", WellTrackWrapper_Compass.CalcWellDevitionVSection);
        }

        /// <summary>On a track that turns, with a densified point, each point's displacement projected on the closure.</summary>
        private static void CheckVerticalSection(string code, Action<List<IPoint>> calculate)
        {
            // Row 2 is flagged as a densified station, yet it must still receive a section.
            DataTable table = Host.AddWell(code, 50, (0, 0, 0), (100, 20, 0), (200, 40, 60), (300, 60, 120));
            table.Rows[2]["REMARK"] = "True";
            List<IPoint> points = Host.Points(code);

            calculate(points);

            var east = new double[4];
            var north = new double[4];
            // The per-interval offsets are summed into each point's displacement, with station 0
            // as the origin.
            for (int i = 1; i < 4; i++)
            {
                east[i] = east[i - 1] + (double)table.Rows[i]["XOFFSET"];
                north[i] = north[i - 1] + (double)table.Rows[i]["YOFFSET"];
            }
            // The closure angle is measured from north toward east, so Atan2 takes east first.
            double closure = Math.Atan2(east[3], north[3]);
            for (int i = 0; i < 4; i++)
            {
                double expected = east[i] * Math.Sin(closure) + north[i] * Math.Cos(closure);
                Assert.Equal(expected, new WellTrackData(points[i]).VSection, 3);
                Assert.Equal(expected, (double)table.Rows[i]["VS"], 3);
            }
        }
    }
}
