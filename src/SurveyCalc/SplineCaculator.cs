using OSTWrapper;
using TGS.Config;
using TGS.Config.UnitSystem;

namespace WellDataAssist.SurveyCalc
{
    class SplineCaculator : Caculator
    {
        public SplineCaculator(SurveyCalcManager cm) : base(cm, svyTypes[4])
        {
            this.validFields = new[] { 3, 4, 5 };
            this.Flag = 920;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", base.ToString(), "Spline");
        }

        /// <summary>
        /// Unlike the curvature method, coordinates are always rotated to grid north and are not
        /// unit converted.
        /// </summary>
        protected override void ProcessCalcData(SurveyCalcData data)
        {
            data.TVD = DatumReferenceManager.Instance.ValueToDb(3, data.TVD);
            data.TVD = StdUnitConverter.Instance().ConvertToAlgoValByDBValue(StdUnitConverter.Instance().TVD, data.TVD);
            var coordX = data.NS;
            var coordY = data.EW;
            DatumReferenceManager.Instance.LocalDbOffset(ref coordX, ref coordY);
            DatumReferenceManager.Instance.TrueNorthToGridNorth(coordX, coordY, out coordX, out coordY);
            data.NS = coordX;
            data.EW = coordY;
        }
    }
}
