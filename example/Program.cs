// Does the host's part: a project with one well, handed to the library.
using System;
using System.Data;
using System.Linq;
using OSTWrapper;
using TGS.BaseData;
using TGS.Config.UnitSystem;
using TGS.DataInterface.DataModel.Entity;
using TGS.DataInterface.DataModel.Wrapper;
using TGS.DataInterface.Deviation;
using TGS.ModuleInterface.PropertyManager;
using TGS.ModuleInterface.PropertyManager.Property;
using TGS.WellData;
using TGSProjectManage;
using WellDataAssist;
using WellDataAssist.SurveyCalc;

// Builds an in-memory project with one well and its track table, then uses the track through the
// library: deviation, one depth conversion and a survey run. The track rows are computed and the
// track and project are registered before the loader is created. The stub's DatumReferenceManager
// reads its units from ProjectManager.ActiveProject, so that must be set before anything calls it.
var project = new TGSProject("example");
var well = new WellBasic { WellName = "Example 1", DrilledDepth = 1500, ElevKB = 30, ActualX = 500000, ActualY = 4000000 };
project.Wells["EX1"] = well;

// The track: MD, inclination and azimuth of each station; the rest is computed from them.
var track = new DataTable();
foreach (string column in new[] { "MD", "INC", "AZIM", "TVD", "TVDSS", "XOFFSET", "YOFFSET", "DOGLEG", "GTF", "VS" })
{
    track.Columns.Add(column, typeof(double));
}
track.Columns.Add("REMARK", typeof(string));
track.Columns.Add("GUID", typeof(string));
// The surface station at MD 0 has its TVDSS set to ElevKB (30), and the REMARK and GUID columns
// are left null.
track.Rows.Add(0, 0, 0, 0, well.ElevKB, 0, 0, 0, 0, 0);
foreach (var (md, inc, azi) in new[] { (300.0, 0.0, 0.0), (600.0, 15.0, 45.0), (900.0, 30.0, 50.0), (1500.0, 30.0, 50.0) })
{
    // Only MD, INC and AZIM are given here; the other columns stay null until the loop below fills
    // them.
    track.Rows.Add(md, inc, azi);
}
project.Tables[("EX1", TGSProject.TrackTable)] = track;
var points = project.getWellDataPoint("EX1", TGSProject.TrackTable).getAllPoint();
// The loop starts at 1 because each station is computed from the one before it, in table order.
// For example, going from 300 m at 0° to 600 m at 15°/45° gives a 15° dogleg, which is 1.5° per 30
// m.
for (int i = 1; i < points.Count; i++)
{
    CalculateTrackData.GetCurrentTrackData(new WellTrackData(points[i - 1]), new WellTrackData(points[i]), well);
}
// GetPropertyInfo creates the entry for the path "example" on first use. This marks WellTrack as
// EX1's active track.
PropertyHelper.Instance.GetPropertyInfo(project.getProjectPath()).ActiveTracks["EX1"] = new TrackProperty { TableName = TGSProject.TrackTable };
ProjectManager.ActiveProject = project;

var loader = new WellDataLoader(project);
var deviation = loader.GetWellDeviation(new[] { "EX1", well.WellName });
Console.WriteLine("Deviation of EX1:  MD  TVD  TVDSS  X  Y");
for (int i = 0; i < deviation.Xs.Count; i++)
{
    Console.WriteLine($"  {deviation.Datas[0].Values[i],8:F1} {deviation.Datas[1].Values[i],8:F1} {deviation.Datas[2].Values[i],8:F1} {deviation.Xs[i],10:F1} {deviation.Ys[i],10:F1}");
}

var request = new DepthConvertDataList { WellCode = "EX1", SrcType = ASG_DEPTH_TYPE.MD, DstType = ASG_DEPTH_TYPE.TVDSS };
request.Depths.Add(1200);
loader.DepthConvert(ref request);
Console.WriteLine($"MD 1200 is TVDSS {request.Convertdepths[0]:F2}");

var survey = new DataTable();
// Columns added without a type are string columns, so the copied doubles are stored as text.
survey.Columns.Add("MD");
survey.Columns.Add("INC");
survey.Columns.Add("AZI");
foreach (DataRow row in track.Rows)
{
    survey.Rows.Add(row["MD"], row["INC"], row["AZIM"]);
}
Caculator calculator = SurveyCalcManager.Instance().Caculators[0];
// The indices 0, 1 and 2 select the MD, INC and AZI columns, with units given in the same order.
var results = calculator.Run(false, survey, new[] { 0, 1, 2 }, new[] { "m", "deg", "deg" }, new[] { UnitSystemManager.LengthClass, UnitSystemManager.AngleClass, UnitSystemManager.AngleClass }, false).Cast<PlanResult>().ToList();
Console.WriteLine($"Survey by {calculator} (ft, deg, deg/100ft):  MD  TVD  NS  EW  DLS");
foreach (PlanResult r in results)
{
    Console.WriteLine($"  {r.PlanMD,8:F1} {r.PlanTVD,8:F1} {r.PlanNS,8:F1} {r.PlanEW,8:F1} {r.PlanDogleg,6:F2}");
}
Console.WriteLine($"DDI {calculator.DDI:F2}, average DLS {SurveyCalcManager.Instance().GetAvgDLS(results):F2} deg/30m");
