// Stand-in for the host platform's project (TGSProjectManage), which is absent here: it keeps the
// wells, their point tables, their log curves and the unit system in memory, and knows which
// project is active. The program that loads the library fills it through Wells, Tables and Curves.
using System.Collections.Generic;
using System.Data;
using TGS.BaseData;
using TGS.Config.UnitSystem;
using TGS.DataInterface.DataModel.Entity;

namespace TGSProjectManage
{
    public static class ProjectManager
    {
        public static TGSProject ActiveProject { get; set; }
    }

    public class TGSProject
    {
        /// <summary>The name of the default track table, and of the track table kind.</summary>
        public const string TrackTable = "WellTrack";
        /// <summary>Every point table holds its depth in this column.</summary>
        private const string DepthColumn = "MD";

        private readonly string _path;
        private readonly UnitSystemManager _unitSysMgr = new UnitSystemManager();

        public TGSProject(string path)
        {
            _path = path;
        }

        /// <summary>Well headers by well code.</summary>
        public Dictionary<string, WellBasic> Wells { get; } = new Dictionary<string, WellBasic>();

        /// <summary>Point tables by well code and table name, each with the depth and GUID columns.</summary>
        public Dictionary<(string Well, string Table), DataTable> Tables { get; } = new Dictionary<(string Well, string Table), DataTable>();

        /// <summary>Log curves by well code.</summary>
        public Dictionary<string, CurveList> Curves { get; } = new Dictionary<string, CurveList>();

        public string getProjectPath() => _path;

        public UnitSystemManager UnitSysMgr() => _unitSysMgr;

        public string getGUIDName() => "GUID";

        public string getWellTrackName() => TrackTable;

        public string GetLogTabName() => "WellLog";

        public WellBasic getWellBasicByCode(string wellCode) => Wells.TryGetValue(wellCode, out WellBasic well) ? well : null;

        public string getWellNameByCode(string wellCode) => getWellBasicByCode(wellCode)?.WellName;

        public IPointList getWellDataPoint(string wellCode, string tableName)
        {
            return Tables.TryGetValue((wellCode, tableName), out DataTable table) ? new SqlPointList(table, DepthColumn) : null;
        }

        /// <summary>
        /// The project has one log table, the one GetLogTabName names; a well without curves has
        /// an empty curve list.
        /// </summary>
        public ICurveList getWellDataCurve(string wellCode, string tableName)
        {
            return Curves.TryGetValue(wellCode, out CurveList curves) ? curves : new CurveList();
        }
    }
}
