/*
 * Holds the single shared OSTSurvey engine, the five survey methods and the per-field unit labels
 * that every Caculator uses. Instance creates the manager on its first call and returns the same
 * object after that. The calculators reach the manager both through the reference given at
 * construction and through Instance. Field indexes 0 to 11 line up across Fields, FldUnitClass and
 * the calculators' field lists.
 */
using OSTWrapper;
using System.Collections.Generic;
using System.Linq;
using TGS.DataInterface.DataModel.Entity;
using TGS.Config;
using TGS.Config.UnitSystem;
using TGSProjectManage;

namespace WellDataAssist.SurveyCalc
{

    public class SurveyCalcManager
    {
        public string[] FldUnitClass;

        /// <summary>
        /// Looks up the unit measure named by measureLabel and the display measure of the unit
        /// class, then converts val between the two.
        /// </summary>
        public double VisualMeasureValue(double val, int classId, string measureLabel)
        {
            var fieldMeasure = _unitSysMgr.GetUnitMeasureByLabel(measureLabel);
            var visualMeasure = _unitSysMgr.GetVisualMeasure(classId);
            return _unitSysMgr.ConvertToVisualMeasure(visualMeasure.MEASURE_ID, fieldMeasure.MEASURE_ID, val);
        }

        public IList<Caculator> Caculators;
        private static SurveyCalcManager _instance;

        public Caculator CurrentCaculator { get; set; }
 
        protected SurveyCalcManager()
        {
            Survey = new OSTSurvey();
            OSTInterp = new OSTInterp();
            Caculators = new List<Caculator>()
            {
               new NormalCalculator(this), 
                new IncOnlyCaculator(this), 
                new InertialCaculator(this), 
                new CurvCaculator(this), 
                new SplineCaculator(this)
            };
            StdUnitConverter unitConverter = StdUnitConverter.Instance();
            // Unit labels by field index: the six station fields use their own labels, and the raw
            // magnetic fields 6 to 11 use depth.
            this.FldUnitClass = new string[] {
                SurveyStation.MdField,
                SurveyStation.InclField,
                SurveyStation.AzimField,
                SurveyStation.TvdField,
                SurveyStation.NsField,
                SurveyStation.EwField,
                unitConverter.DEPTH,
                unitConverter.DEPTH,
                unitConverter.DEPTH,
                unitConverter.DEPTH,
                unitConverter.DEPTH,
                unitConverter.DEPTH
            };
        }

        public static SurveyCalcManager Instance()
        {
            if (_instance == null)
            {
                _instance = new SurveyCalcManager();
            }
            return _instance;
        }

        /// <summary>
        /// Sums CL times dogleg over all stations, both in database units, and divides by the MD
        /// span from first to last station. For example, CL 0, 30, 30 with dogleg 0, 2, 4 over MD
        /// 1000 to 1060 gives (0+60+120)/60 = 3. An empty list throws from the unseeded Aggregate.
        /// </summary>
        public double GetAvgDLS(IList<PlanResult> prs)
        {
            return prs.Select(v => StdUnitConverter.Instance().ConvertToDBValByAlgoMeasure(StdUnitConverter.Instance().CL, v.PlanCL) * StdUnitConverter.Instance().ConvertToDBValByAlgoMeasure(StdUnitConverter.Instance().DogLeg, v.PlanDogleg)).Aggregate((v1, v2) => v1 + v2) / GetDeltaDepth(prs);
        }
        private double GetDeltaDepth(IList<PlanResult> MData)
        {
            return StdUnitConverter.Instance().ConvertToDBValByAlgoMeasure(StdUnitConverter.Instance().DEPTH, MData.LastOrDefault().PlanMD - MData.FirstOrDefault().PlanMD);
        }
        /// <summary>
        /// The instance of OST survey
        /// </summary>
        public OSTSurvey Survey { get; }

        /// <summary>
        /// The instance of interpolation in OST
        /// </summary>
        public OSTInterp OSTInterp { get; }

        public string[] Fields = new[] { "MD", "INC", "AZI", "TVD", "NS", "EW", "HX", "HY", "HZ", "GX", "GY", "GZ" };

        private UnitSystemManager _unitSysMgr = ProjectManager.ActiveProject.UnitSysMgr();
    }
}
