using System.Collections.Generic;
using System.Data;
using TGS.BaseData;
using TGS.Config;
using TGS.Config.UnitSystem;
using TGS.DataInterface.DataModel.Entity;
using TGS.DataInterface.DataModel.Wrapper;
using TGS.DataInterface.Deviation;
using TGS.ModuleInterface.PropertyManager;
using TGS.ModuleInterface.PropertyManager.Property;
using TGSProjectManage;
using Xunit;

// The project, the datum reference and the survey manager are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WellDataAssist.Tests
{
    /// <summary>The host's part: one project, its wells and its settings.</summary>
    internal static class Host
    {
        public static readonly TGSProject Project = new TGSProject("tests");

        public static PropertyInfo Properties => PropertyHelper.Instance.GetPropertyInfo(Project.getProjectPath());

        public static UnitSystemManager Units => Project.UnitSysMgr();

        /// <summary>
        /// Display in feet, radians and degrees per 100 ft; display depths 10 m below the stored
        /// datum; azimuths shown from grid north, 2 degrees east of true; local origin N 100, E 200.
        /// </summary>
        public static void Reset()
        {
            ProjectManager.ActiveProject = Project;
            WellTrackData.AbsoluteXY = false;
            Units.SetVisualMeasure("ft");
            Units.SetVisualMeasure("rad");
            Units.SetVisualMeasure("deg/100ft");
            DatumReferenceManager datum = DatumReferenceManager.Instance;
            datum.DatumShift = 10;
            datum.Convergence = 2;
            datum.OriginNorth = 100;
            datum.OriginEast = 200;
            datum.NorthType = NorthType.Grid;
        }

        /// <summary>
        /// A well headed at (1000, 2000) whose active track holds the stations given by MD,
        /// inclination and azimuth; TVD, TVDSS, X, Y, offsets, dogleg and THL are computed from
        /// them by minimum curvature, as the host does.
        /// </summary>
        public static DataTable AddWell(string code, double kb, params (double Md, double Inc, double Azi)[] stations)
        {
            var well = new WellBasic { WellName = code + " well", DrilledDepth = stations[stations.Length - 1].Md, ElevKB = kb, ActualX = 1000, ActualY = 2000, WellStyle = "deviated" };
            Project.Wells[code] = well;
            var table = new DataTable();
            foreach (string column in new[] { "MD", "INC", "AZIM", "TVD", "TVDSS", "X", "Y", "XOFFSET", "YOFFSET", "DOGLEG", "THL" })
            {
                table.Columns.Add(column, typeof(double));
            }
            table.Columns.Add("REMARK");
            table.Columns.Add("GUID");
            table.Rows.Add(stations[0].Md, stations[0].Inc, stations[0].Azi, stations[0].Md, kb - stations[0].Md, 1000, 2000, 0, 0, 0, 0);
            for (int i = 1; i < stations.Length; i++)
            {
                table.Rows.Add(stations[i].Md, stations[i].Inc, stations[i].Azi);
            }
            Project.Tables[(code, TGSProject.TrackTable)] = table;
            List<IPoint> points = Points(code);
            for (int i = 1; i < points.Count; i++)
            {
                CalculateTrackData.GetCurrentTrackData(new WellTrackData(points[i - 1]), new WellTrackData(points[i]), well);
            }
            Properties.ActiveTracks[code] = new TrackProperty { TableName = TGSProject.TrackTable };
            return table;
        }

        public static List<IPoint> Points(string code) => Project.getWellDataPoint(code, TGSProject.TrackTable).getAllPoint();
    }

    public abstract class HostTest
    {
        protected const double Ft = 0.3048;

        protected HostTest()
        {
            Host.Reset();
        }

        protected static double Rad(double degrees) => degrees * System.Math.PI / 180;
    }
}
