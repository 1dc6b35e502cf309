/*
 * Spline method over TVD, NS and EW (indexes 3 to 5), with the fifth entry of svyTypes and Flag
 * 920. Its conversion matches the minimum curvature one, so MD, INC and AZI are not converted.
 */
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
        /// As in the curvature method, coordinates are rotated to grid north when grid north is the
        /// reference, and unit converted.
        /// </summary>
        protected override void ProcessCalcData(SurveyCalcData data)
        {
            // TVD goes through the datum to its database value first, because the algorithm-unit
            // conversion that follows takes a database value.
            data.TVD = DatumReferenceManager.Instance.ValueToDb(3, data.TVD);
            data.TVD = StdUnitConverter.Instance().ConvertToAlgoValByDBValue(StdUnitConverter.Instance().TVD, data.TVD);
            var coordX = data.NS;
            var coordY = data.EW;
            // The local offset is applied before any rotation, so the rotation acts on offset
            // coordinates.
            DatumReferenceManager.Instance.LocalDbOffset(ref coordX, ref coordY);
            if (DatumReferenceManager.Instance.NorthType == NorthType.Grid)
            {
                DatumReferenceManager.Instance.TrueNorthToGridNorth(coordX, coordY, out coordX, out coordY);
            }
            data.NS = StdUnitConverter.Instance().ConvertToAlgoMeasure(StdUnitConverter.Instance().NS, coordX);
            data.EW = StdUnitConverter.Instance().ConvertToAlgoMeasure(StdUnitConverter.Instance().EW, coordY);
        }
    }
}
