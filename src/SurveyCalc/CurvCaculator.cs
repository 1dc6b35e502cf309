/*
 * Minimum curvature method: it reads TVD, NS and EW (indexes 3 to 5), takes the fourth entry of
 * svyTypes and stamps Flag 920. Its ProcessCalcData replaces the base one instead of calling it,
 * so MD, INC and AZI are left unconverted. Only TVD and the coordinates are brought to algorithm
 * units.
 */
using OSTWrapper;
using TGS.Config;
using TGS.Config.UnitSystem;

namespace WellDataAssist.SurveyCalc
{
    class CurvCaculator : Caculator
    {
        public override string ToString()
        {
            return string.Format("{0} ({1})", base.ToString(), "Minimum Curvature");
        }
        public CurvCaculator(SurveyCalcManager cm) : base(cm, svyTypes[3])
        {
            this.validFields = new[] { 3, 4, 5 };
            this.Flag = 920;
        }
        /// <summary>
        /// Converts one value to its display unit, adds that field's offset and stores the sum in
        /// the proxy.
        /// </summary>
        protected virtual void LoadCalcData(SvyCalcDataProxy<SurveyCalcData> itemProxy, double val, int field, string fieldUnit, int classId, SvyParamProxy paraProxy)
        {
            val = SurveyCalcManager.Instance().VisualMeasureValue(val, classId, fieldUnit);
            val += paraProxy[field];
            itemProxy[field] = val;
        }
        protected override void ProcessCalcData(SurveyCalcData data)
        {
            data.TVD = DatumReferenceManager.Instance.ValueToDb(3, data.TVD);
            data.TVD = StdUnitConverter.Instance().ConvertToAlgoValByDBValue(StdUnitConverter.Instance().TVD, data.TVD);

            var coordX = data.NS;
            var coordY = data.EW;
            DatumReferenceManager.Instance.LocalDbOffset(ref coordX, ref coordY);
            // The coordinates are rotated only when grid north is the reference.
            if (DatumReferenceManager.Instance.NorthType == NorthType.Grid)
            {
                DatumReferenceManager.Instance.TrueNorthToGridNorth(coordX, coordY, out coordX, out coordY);
            }

            data.NS = StdUnitConverter.Instance().ConvertToAlgoMeasure(StdUnitConverter.Instance().NS, coordX);
            data.EW = StdUnitConverter.Instance().ConvertToAlgoMeasure(StdUnitConverter.Instance().EW, coordY);
        }
    }
}
