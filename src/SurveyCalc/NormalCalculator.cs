/*
 * Reads MD, INC and AZI with the first entry of svyTypes and Flag 30.
 */
namespace WellDataAssist.SurveyCalc
{
    class NormalCalculator : Caculator
    {
        public NormalCalculator(SurveyCalcManager cm) : base(cm, svyTypes[0])
        {
            this.validFields = new[] { 0, 1, 2 };
            this.Flag = 30;
        }
    }

}
