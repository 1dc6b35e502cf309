/*
 * Reads all six station fields, takes the second entry of svyTypes and stamps Flag 920.
 */
using OSTWrapper;
using System.Linq;
using TGS.Config;
using TGS.Config.UnitSystem;

namespace WellDataAssist.SurveyCalc
{
    class InertialCaculator : Caculator
    {
        public InertialCaculator(SurveyCalcManager cm) : base(cm, svyTypes[1])
        {
            this.validFields = Enumerable.Range(0, 6).ToArray();
            this.Flag = 920;
        }
        protected override void ProcessCalcData(SurveyCalcData data)
        {
            // The base call converts MD, INC and AZI first. The coordinates are then offset,
            // rotated to grid north when that is the reference, and converted, while TVD passes
            // through unconverted.
            base.ProcessCalcData(data);
            var coordX = data.NS;
            var coordY = data.EW;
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
