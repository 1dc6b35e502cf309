/*
 * Checks how the three track wrappers and the survey proxy turn stored metre and degree values
 * into display values, under the measures and shifts that Host.Reset sets. The expected numbers
 * spell out those shifts: 10 off depths, 2 off azimuth, 100 off north and 200 off east. After the
 * shifts, lengths are divided by Ft, angles pass through Rad and doglegs are divided by
 * DeltaPer100Ft. Most tests also check that the stations or table they started from keep their
 * stored values.
 */
using System.Collections.Generic;
using System.Data;
using TGS.BasePB;
using TGS.DataInterface.DataModel.Entity;
using TGS.DataInterface.DataModel.Wrapper;
using WellDataAssist.SurveyCalc;
using Xunit;
using static TGS.Config.UnitSystem.UnitSystemManager;

namespace WellDataAssist.Tests
{
    /// <summary>Display conversions under the non-zero settings of Host.Reset.</summary>
    public class DisplayTests : HostTest
    {
        /// <summary>
        /// This is the FACTOR of the deg/100ft measure, so a stored dogleg in degrees per 30 m
        /// divided by it gives degrees per 100 ft: 6 becomes 6.096.
        /// </summary>
        private const double DeltaPer100Ft = 30 / 30.48;

        /// <summary>
        /// The first station carries only depths and absolute X and Y, so its angles, offsets and
        /// dogleg are 0. The second lies 10 north and 20 east.
        /// </summary>
        private static List<SurveyStation> Stations() => new List<SurveyStation>
        {
            new SurveyStation { MD = 100, TVD = 100, Tvdss = -50, X = 5000, Y = 7000 },
            new SurveyStation { MD = 200, TVD = 190, Tvdss = -140, Incl = 20, Azim = 45, NS = 10, EW = 20, DLS = 6, GTF = 45, vertical_sect = 15, X = 5020, Y = 7010 }
        };

        /// <summary>
        /// The default first station has every value at 0.
        /// </summary>
        private static List<DefinitiveSurveyStation> Definitive() => new List<DefinitiveSurveyStation>
        {
            new DefinitiveSurveyStation(),
            new DefinitiveSurveyStation { md = 300, tvd = 280, inclination = 25, azimuth = 120, offset_east = 60, offset_north = -35, dogleg_severity = 2.5, vertical_sect = 69 }
        };

        [Fact]
        public void WellTrackWrapper_ShowsFieldsWithAUnitInDisplayMeasuresAndLeavesTheTrackAsStored()
        {
            DataTable table = Host.AddWell("VD1", 50, (0, 0, 0), (100, 30, 90), (200, 30, 90));
            table.Columns.Add("TWT", typeof(double));
            for (int i = 0; i < 3; i++)
            {
                table.Rows[i]["TWT"] = 0.75 * i;
            }
            // Going by the expected shown X, the first number is the X origin that XOFFSET is
            // added to.
            var wrapper = new WellTrackWrapper(Host.Points("VD1"), new double[] { 1000, 2000, 50 });

            WellDataDeviation dev = wrapper.GetVisualWellDevition(Host.Units);
            DataTable shown = wrapper.GetVisualWellDataTable(Host.Units);

            Assert.Equal(200 / Ft, dev.Datas[0].Values[2], 3);
            Assert.Equal(Rad(30), dev.Datas[104].Values[2], 6);
            Assert.Equal((double)table.Rows[1]["DOGLEG"] / DeltaPer100Ft, dev.Datas[106].Values[1], 3);
            // TWT has no unit class among the track table's fields, so 0.75 × 2 = 1.5 passes
            // through as stored under key 4. The shown TVT holds DBNull.
            Assert.Equal(1.5, dev.Datas[4].Values[2]);
            Assert.Equal(200 / Ft, (double)shown.Rows[2]["MD"], 6);
            Assert.Equal(1000 + (double)table.Rows[1]["XOFFSET"] / Ft, (double)shown.Rows[1]["X"], 6);
            Assert.Equal(1.5, shown.Rows[2]["TWT"]);
            Assert.Equal(System.DBNull.Value, shown.Rows[2]["TVT"]);
            // The source rows still hold metres and degrees after both calls.
            Assert.Equal(200.0, table.Rows[2]["MD"]);
            Assert.Equal(30.0, table.Rows[2]["INC"]);
        }

        [Fact]
        public void Compass_GetWellDevitionKeepsStoredValues()
        {
            WellDataDeviation offsets = new WellTrackWrapper_Compass(Stations(), new double[] { 1000, 2000 }).GetWellDevition();
            // AbsoluteXY is static, so setting it here changes every wrapper built afterwards.
            // With it on, Xs comes from each station's X instead of the origin plus EW.
            WellTrackData.AbsoluteXY = true;
            WellDataDeviation absolute = new WellTrackWrapper_Compass(Stations(), new double[] { 1000, 2000 }).GetWellDevition();

            Assert.Equal(new float[] { 100, 200 }, offsets.Datas[0].Values);
            Assert.Equal(new float[] { 0, 45 }, offsets.Datas[105].Values);
            // Without absolute XY, Xs is the origin 1000 plus EW, and Ys is the origin 2000 plus
            // NS.
            Assert.Equal(new double[] { 1000, 1020 }, offsets.Xs);
            Assert.Equal(new double[] { 2000, 2010 }, offsets.Ys);
            Assert.Equal(new double[] { 5000, 5020 }, absolute.Xs);
        }

        [Fact]
        public void Compass_GetVisualWellDevitionAndDataTableConvertThroughDatumAndUnits()
        {
            List<SurveyStation> stations = Stations();
            WellDataDeviation dev = new WellTrackWrapper_Compass(stations, new double[] { 1000, 2000 }).GetVisualWellDevition(Host.Units);
            // This call gets a fresh station list, so the last assertion checks only the list
            // handed to GetVisualWellDevition.
            DataTable shown = new WellTrackWrapper_Compass(Stations(), new double[] { 1000, 2000 }).GetVisualWellDataTable(Host.Units);

            Assert.Equal((200 - 10) / Ft, dev.Datas[0].Values[1], 3);
            Assert.Equal((-140 - 10) / Ft, dev.Datas[2].Values[1], 3);
            Assert.Equal(Rad(45 - 2), dev.Datas[105].Values[1], 6);
            Assert.Equal((10 - 100) / Ft, dev.Datas[103].Values[1], 3);
            Assert.Equal(6 / DeltaPer100Ft, dev.Datas[106].Values[1], 4);
            Assert.Equal(15 / Ft, dev.Datas[111].Values[1], 4);
            // X builds from the origin by adding each station's shifted and converted EW: (0 −
            // 200) for the first station and (20 − 200) for the second.
            Assert.Equal(1000 + (0 - 200) / Ft + (20 - 200) / Ft, dev.Xs[1], 6);
            Assert.Equal((190 - 10) / Ft, (double)shown.Rows[1][SurveyStation.TvdField], 6);
            // The shown table converts TVDSS without the 10 shift the deviation applies. Its X
            // keeps the origin plus the stored EW, 1000 + 20.
            Assert.Equal(-140 / Ft, (double)shown.Rows[1][SurveyStation.TvdssField], 6);
            Assert.Equal(Rad(20), (double)shown.Rows[1][SurveyStation.InclField], 9);
            Assert.Equal((20 - 200) / Ft, (double)shown.Rows[1][SurveyStation.EwField], 6);
            Assert.Equal(1020.0, shown.Rows[1][SurveyStation.XField]);
            Assert.Equal((200, 45, 10), (stations[1].MD, stations[1].Azim, stations[1].NS));
        }

        [Fact]
        public void Definitive_GetWellDevitionNegatesTvdForTrueTvd()
        {
            WellDataDeviation dev = new DefinitiveSurvyWrapper(Definitive(), new double[2]).GetWellDevition();

            // kTrueTvd, key 2, holds the TVD negated. The all-zero first station gives 0 at every
            // key, and with a zero origin Xs and Ys are just the offsets.
            Assert.Equal(new float[] { 0, -280 }, dev.Datas[2].Values);
            Assert.Equal(new float[] { 0, 69 }, dev.Datas[111].Values);
            Assert.Equal(new double[] { 0, 60 }, dev.Xs);
            Assert.Equal(new double[] { 0, -35 }, dev.Ys);
        }

        [Fact]
        public void Definitive_GetVisualWellDevitionPlacesPlainAndOffsetWells()
        {
            List<DefinitiveSurveyStation> stations = Definitive();
            WellDataDeviation plain = new DefinitiveSurvyWrapper(stations, new double[2]).GetVisualWellDevition(Host.Units);
            // The third argument takes the location given to SetOffsetLocation. It is added to the
            // offsets before the 200 east and 100 north shifts and the unit conversion.
            var offsetWell = new DefinitiveSurvyWrapper(Definitive(), new double[2], true);
            offsetWell.SetOffsetLocation(5000, 7000);
            WellDataDeviation offset = offsetWell.GetVisualWellDevition(Host.Units);

            Assert.Equal((300 - 10) / Ft, plain.Datas[0].Values[1], 3);
            Assert.Equal(-(280 - 10) / Ft, plain.Datas[2].Values[1], 3);
            Assert.Equal(Rad(120 - 2), plain.Datas[105].Values[1], 6);
            Assert.Equal(2.5 / DeltaPer100Ft, plain.Datas[106].Values[1], 5);
            Assert.Equal((60 - 200) / Ft, plain.Xs[1], 6);
            Assert.Equal((-35 - 100) / Ft, plain.Ys[1], 6);
            Assert.Equal((5000 + 60 - 200) / Ft, offset.Xs[1], 6);
            Assert.Equal((7000 - 35 - 100) / Ft, offset.Ys[1], 6);
            Assert.Equal((300, 120, 60), (stations[1].md, stations[1].azimuth, stations[1].offset_east));
        }

        [Fact]
        public void Definitive_GetDefinitiveWellDataTableShowsEveryStation()
        {
            var offsetWell = new DefinitiveSurvyWrapper(Definitive(), new double[2], true);
            offsetWell.SetOffsetLocation(5000, 7000);

            DataTable shown = offsetWell.GetDefinitiveWellDataTable(Host.Units);

            // Every station is shown, the all-zero first one included.
            Assert.Equal(2, shown.Rows.Count);
            Assert.Equal((300 - 10) / Ft, (double)shown.Rows[1][DefinitiveSurveyStation.MdField], 6);
            Assert.Equal(Rad(25), (double)shown.Rows[1][DefinitiveSurveyStation.InclField], 9);
            Assert.Equal((60 - 200) / Ft, (double)shown.Rows[1][DefinitiveSurveyStation.OffsetEWField], 6);
            // VS is converted but not shifted.
            Assert.Equal(69 / Ft, (double)shown.Rows[1][DefinitiveSurveyStation.VSField], 6);
        }

        [Fact]
        public void SvyParamProxy_ReadsBackInDisplayUnitsWhileTheIndexerHoldsEngineUnits()
        {
            // Lengths go back to metre, while angles stay in the display measure that Rad matches.
            Host.Units.SetVisualMeasure("m");

            var proxy = new SvyParamProxy { MD = 30, TVD = 12, INC = 0.5, AZI = 1, NS = 40, EW = -25 };

            // The properties read back the values assigned, in display units.
            Assert.Equal((30.0, 12.0, 0.5, 1.0), (System.Math.Round(proxy.MD, 9), System.Math.Round(proxy.TVD, 9), System.Math.Round(proxy.INC, 9), System.Math.Round(proxy.AZI, 9)));
            Assert.Equal((40.0, -25.0), (System.Math.Round(proxy.NS, 9), System.Math.Round(proxy.EW, 9)));
            // The indexer holds engine units in the order MD, INC, AZI, TVD: 30 m becomes 30 / Ft,
            // and 0.5 becomes about 28.65 degrees.
            Assert.Equal(30 / Ft, proxy[0], 9);
            Assert.Equal(0.5 * 180 / System.Math.PI, proxy[1], 9);
            Assert.Equal(180 / System.Math.PI, proxy[2], 9);
            Assert.Equal(12 / Ft, proxy[3], 9);
        }

        [Fact]
        public void VisualMeasureValue_ConvertsIntoTheDisplayMeasureOfTheClass()
        {
            Host.Units.SetVisualMeasure("m");

            // The value goes from the named measure into the class's display measure: 100 / Ft ft
            // gives 100 m, and 180 deg gives π.
            Assert.Equal(100, SurveyCalcManager.Instance().VisualMeasureValue(100 / Ft, LengthClass, "ft"), 9);
            Assert.Equal(System.Math.PI, SurveyCalcManager.Instance().VisualMeasureValue(180, AngleClass, "deg"), 9);
        }
    }
}
