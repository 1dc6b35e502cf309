/*
 * Drives the survey calculators held by SurveyCalcManager.Instance() through Run, feeding station
 * tables written as text, and checks the PlanResult rows against closed-form geometry in engine
 * units. Index 0 takes MD, inclination and azimuth; index 1 takes MD and inclination with a fixed
 * azimuth; index 2 takes angles plus positions; indices 3 and 4 take TVD, NS and EW alone. Tests
 * change calculator state such as PlanResults and RawMagnetic and then reset it, because the same
 * calculator objects are reused by later tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using OSTWrapper;
using TGS.Config;
using TGS.Config.UnitSystem;
using TGS.DataInterface.DataModel.Entity;
using WellDataAssist.SurveyCalc;
using Xunit;
using static TGS.Config.UnitSystem.UnitSystemManager;

namespace WellDataAssist.Tests
{
    /// <summary>
    /// Input in metres and degrees, results in the engine's feet, degrees and degrees per 100 ft;
    /// MD is stored 10 m above the displayed datum (Host.Reset).
    /// </summary>
    public class SurveyCalcTests : HostTest
    {
        // Building 10 degrees per 100 m due north: an arc of radius R, which minimum curvature follows exactly.
        private static readonly double R = 100 / Rad(10);
        private static readonly string[] MdIncAzi = { "m", "deg", "deg" };
        private static readonly int[] MdIncAziClasses = { LengthClass, AngleClass, AngleClass };

        /// <summary>
        /// Selects a calculator by its place in the manager's list. The assertions show that 0 is
        /// the MD, inclination and azimuth method and 3 is the TVD, NS, EW minimum-curvature one.
        /// </summary>
        private static Caculator Calc(int index) => SurveyCalcManager.Instance().Caculators[index];

        /// <summary>One row per station, held as text like a grid's cells.</summary>
        private static DataTable Table(params double[][] rows)
        {
            // The column count comes from the first row, so every row must have that length.
            // Columns keep default names because Run is handed column indices.
            var table = new DataTable();
            foreach (double _ in rows[0])
            {
                table.Columns.Add();
            }
            foreach (double[] row in rows)
            {
                table.Rows.Add(row.Select(v => (object)v.ToString(CultureInfo.InvariantCulture)).ToArray());
            }
            return table;
        }

        private static DataTable Arc() => Table(new double[] { 0, 0, 0 }, new double[] { 100, 10, 0 }, new double[] { 200, 20, 0 }, new double[] { 300, 30, 0 });

        private static List<PlanResult> Run(Caculator calc, DataTable table, string[] units, int[] classes, bool overWrite = false)
        {
            // Column i of the table is mapped to field i. A null from Run passes through as null
            // instead of being cast.
            return calc.Run(false, table, Enumerable.Range(0, units.Length).ToArray(), units, classes, overWrite)?.Cast<PlanResult>().ToList();
        }

        /// <summary>
        /// PlanMD is in feet. Converting back and rounding to six places lets whole metres compare
        /// exactly; for example 1017.06 ft becomes 310 m.
        /// </summary>
        private static IEnumerable<double> MetresOfMd(List<PlanResult> rows) => rows.Select(r => Math.Round(r.PlanMD * Ft, 6));

        [Fact]
        public void NormalCalculator_ComputesEveryStationByMinimumCurvature()
        {
            Caculator calc = Calc(0);

            List<PlanResult> rows = Run(calc, Arc(), MdIncAzi, MdIncAziClasses);

            Assert.Equal(new short[] { 2, 30, 30, 30 }, rows.Select(r => r.Flag));
            // Each displayed MD comes back 10 m deeper, so 0 to 300 m become 10 to 310 m.
            Assert.Equal(new double[] { 10, 110, 210, 310 }, MetresOfMd(rows));
            for (int i = 0; i < 4; i++)
            {
                // TVD and northing start at zero at the first station. At 30 degrees, TVD is R sin
                // 30 = 286.48 m and NS is R(1 - cos 30) = 76.76 m.
                Assert.Equal(R * Math.Sin(Rad(10 * i)) / Ft, rows[i].PlanTVD, 6);
                Assert.Equal(R * (1 - Math.Cos(Rad(10 * i))) / Ft, rows[i].PlanNS, 6);
                Assert.Equal(rows[i].PlanNS, rows[i].PlanVSec, 6);
            }
            // 10 degrees per 100 m is 10 degrees per 328.08 ft, which is 3.048 degrees per 100 ft.
            // Dogleg equals build because the azimuth never changes.
            Assert.Equal(3.048, rows[3].PlanDogleg, 6);
            Assert.Equal(3.048, rows[3].PlanBuild, 6);
            // Torture is the 30 degrees of total curvature per 100 ft of final MD. DDI is the
            // base-10 log of MD times NS times 30, divided by TVD, all in feet.
            Assert.Equal(30 * 100 / rows[3].PlanMD, calc.Torture, 6);
            Assert.Equal(Math.Log10(rows[3].PlanMD * rows[3].PlanNS * 30 / rows[3].PlanTVD), calc.DDI, 6);
        }

        [Fact]
        public void IncOnlyCaculator_HoldsTheAzimuthOfItsParameters()
        {
            Caculator calc = Calc(1);
            // The fixed azimuth is set in radians and reported in degrees, so pi/2 comes back as
            // 90.
            calc.CalcParam.AZI = Math.PI / 2;

            List<PlanResult> rows = Run(calc, Table(new double[] { 0, 0 }, new double[] { 100, 10 }, new double[] { 200, 20 }, new double[] { 300, 30 }), new[] { "m", "deg" }, new[] { LengthClass, AngleClass });

            Assert.Equal(new short[] { 2, 30, 30, 30 }, rows.Select(r => r.Flag));
            Assert.All(rows, r => Assert.Equal(90, r.PlanAZI, 9));
            Assert.Equal(R * (1 - Math.Cos(Rad(30))) / Ft, rows[3].PlanEW, 6);
            Assert.Equal(0, rows[3].PlanNS, 6);
        }

        [Fact]
        public void InertialCaculator_KeepsTheGivenPositions()
        {
            // A straight hole at 30 degrees due north.
            DataTable table = Table(Enumerable.Range(0, 4).Select(k => new[] { 100.0 * k, 30, 0, 100 * k * Math.Cos(Rad(30)), 50.0 * k, 0 }).ToArray());

            List<PlanResult> rows = Run(Calc(2), table, new[] { "m", "deg", "deg", "m", "m", "m" }, new[] { LengthClass, AngleClass, AngleClass, LengthClass, LengthClass, LengthClass });

            Assert.Equal(new short[] { 2, 920, 920, 920 }, rows.Select(r => r.Flag));
            // TVD is the given 300 cos 30 = 259.81 m with no 10 m shift. The northing check below
            // works out to 250 cos 2 + 200 sin 2 = 256.83 m.
            Assert.Equal(300 * Math.Cos(Rad(30)) / Ft, rows[3].PlanTVD, 6);
            // Shifted by the local origin and turned to grid north.
            Assert.Equal(((150 + 100) * Math.Cos(Rad(2)) + 200 * Math.Sin(Rad(2))) / Ft, rows[3].PlanNS, 6);
            Assert.Equal(100 / Ft, rows[3].PlanCL, 6);
            Assert.Equal(0, rows[3].PlanDogleg, 6);
        }

        [Theory]
        [InlineData(3, false)]
        [InlineData(4, false)]
        [InlineData(3, true)]
        [InlineData(4, true)]
        public void CurvatureAndSplineCaculators_DeriveMdAndAnglesFromPositions(int index, bool trueNorthInMetres)
        {
            // This case also shows metres and true north. The MD results are expected to be the
            // same either way.
            if (trueNorthInMetres)
            {
                Host.Units.SetVisualMeasure("m");
                DatumReferenceManager.Instance.NorthType = NorthType.True;
            }
            // TVD, NS, EW: chords of 50 m, each 3 across for 4 down.
            DataTable table = Table(new double[] { 0, 0, 0 }, new double[] { 40, 30, 0 }, new double[] { 80, 60, 0 }, new double[] { 120, 90, 0 });

            // No MD column is given, so MD comes out as the 50 m chord per station, with no 10 m
            // shift here.
            List<PlanResult> rows = Run(Calc(index), table, new[] { "m", "m", "m" }, new[] { LengthClass, LengthClass, LengthClass });

            Assert.Equal(new short[] { 2, 920, 920, 920 }, rows.Select(r => r.Flag));
            Assert.Equal(new double[] { 0, 50, 100, 150 }, MetresOfMd(rows));
            // Each chord runs 30 m across for 40 m down, so inclination is atan2(3, 4) = 36.87
            // degrees.
            Assert.Equal(Math.Atan2(3, 4) * 180 / Math.PI, rows[3].PlanINC, 9);
            // Due north reads 0 from true north, or 360 - 2 = 358 from a grid north lying 2
            // degrees east of true.
            Assert.Equal(trueNorthInMetres ? 0 : 358, rows[3].PlanAZI, 9);
        }

        [Fact]
        public void Run_MergesWithEarlierResultsKeepingTheOnesAtAnMdAlreadyThere()
        {
            Caculator calc = Calc(0);
            // This run gives stored MDs of 10 and 110 m. Changing the second inclination marks
            // which row survives the merge.
            List<PlanResult> earlier = Run(calc, Table(new double[] { 0, 0, 0 }, new double[] { 100, 10, 0 }), MdIncAzi, MdIncAziClasses);
            earlier[1].PlanINC = 5;
            calc.PlanResults = earlier;

            List<PlanResult> merged = Run(calc, Table(new double[] { 300, 30, 0 }, new double[] { 100, 50, 0 }, new double[] { 200, 20, 0 }), MdIncAzi, MdIncAziClasses);

            // The new stations arrive unsorted and repeat MD 100. The result is sorted by MD, and
            // the station at 110 m keeps the earlier inclination 5, not the new 50.
            Assert.Equal(new double[] { 10, 110, 210, 310 }, MetresOfMd(merged));
            Assert.Equal(5, merged[1].PlanINC, 9);
            Assert.Null(calc.PlanResults);
        }

        [Fact]
        public void Run_InOverwriteModeStartsFromTheFirstEarlierResultOrTheSurface()
        {
            Caculator calc = Calc(0);
            DataTable vertical = Table(new double[] { 100, 0, 0 }, new double[] { 200, 0, 0 }, new double[] { 300, 0, 0 });

            // With no earlier results, overwrite mode puts a surface station at MD 0 ahead of the
            // three inputs.
            List<PlanResult> fromSurface = Run(calc, vertical, MdIncAzi, MdIncAziClasses, true);
            calc.PlanResults = new List<PlanResult> { new PlanResult { PlanMD = 50, PlanTVD = 45 } };
            List<PlanResult> fromEarlier = Run(calc, vertical, MdIncAzi, MdIncAziClasses, true);

            Assert.Equal(new double[] { 0, 110, 210, 310 }, MetresOfMd(fromSurface));
            Assert.Equal(110 / Ft, fromSurface[1].PlanTVD, 6);
            Assert.Equal((50, 45), (fromEarlier[0].PlanMD, fromEarlier[0].PlanTVD));
            // Down a vertical hole TVD grows by the MD step, so 45 + (360.89 - 50) = 355.89 ft.
            Assert.Equal(45 + 110 / Ft - 50, fromEarlier[1].PlanTVD, 6);
        }

        [Fact]
        public void Run_GivesNullForAColumnMismatchOrAnEmptyTable()
        {
            Caculator calc = Calc(0);
            DataTable empty = Arc();
            empty.Rows.Clear();
            calc.PlanResults = new List<PlanResult>();

            // Only two column indices are passed to a method that needs MD, inclination and
            // azimuth. Even this failed Run clears PlanResults.
            Assert.Null(calc.Run(false, Arc(), new[] { 0, 1 }, new[] { "m", "deg" }, new[] { LengthClass, AngleClass }, false));
            Assert.Null(calc.PlanResults);
            Assert.Null(Run(calc, empty, MdIncAzi, MdIncAziClasses));
        }

        [Fact]
        public void GetAvgDLS_AveragesTheDoglegOverTheMdSpan()
        {
            List<PlanResult> rows = Run(Calc(0), Arc(), MdIncAzi, MdIncAziClasses);

            // 30 degrees over 300 m is 3 degrees per 30 m.
            Assert.Equal(3, SurveyCalcManager.Instance().GetAvgDLS(rows), 6);
        }

        [Fact]
        public void Fields_FollowTheMethodAndRawMagneticData()
        {
            Caculator calc = Calc(0);
            Assert.Equal("TVD,NS,EW (Minimum Curvature)", Calc(3).ToString());
            Assert.Equal(new[] { SurveyStation.MdField, SurveyStation.InclField, SurveyStation.AzimField }, calc.GetFields());

            calc.CalcParam.Data.RawMagnetic = true;
            try
            {
                DataTable withMagnetic = Table(Enumerable.Range(0, 4).Select(k => new double[] { 100 * k, 10 * k, 0, 1, 2, 3, 4, 5, 6 }).ToArray());
                string[] units = MdIncAzi.Concat(Enumerable.Repeat("m", 6)).ToArray();
                int[] classes = MdIncAziClasses.Concat(Enumerable.Repeat(LengthClass, 6)).ToArray();

                List<PlanResult> rows = Run(calc, withMagnetic, units, classes);

                // Nine valid field indices match the nine columns, skipping 3 to 5. The extra
                // magnetic columns leave the trajectory unchanged.
                Assert.Equal(new[] { 0, 1, 2, 6, 7, 8, 9, 10, 11 }, calc.ValidFields);
                Assert.Equal(StdUnitConverter.Instance().DEPTH, calc.GetFields()[8]);
                Assert.Equal("MD,INC,AZI", calc.ToString());
                Assert.Equal(R * Math.Sin(Rad(30)) / Ft, rows[3].PlanTVD, 6);
            }
            finally
            {
                // The calculator is reused by later tests, so the flag is restored even when an
                // assertion fails.
                calc.CalcParam.Data.RawMagnetic = false;
            }
        }
    }
}
