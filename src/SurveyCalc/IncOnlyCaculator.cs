/*
 * Inclination-only method: it reads MD and INC, takes the third entry of svyTypes and stamps Flag
 * 30.
 */
namespace WellDataAssist.SurveyCalc
{
    class IncOnlyCaculator : Caculator
    {
        public IncOnlyCaculator(SurveyCalcManager cm) : base(cm, svyTypes[2])
        {
            this.validFields = new[] { 0, 1 };
            this.Flag = 30;
 
        }

    }

}
