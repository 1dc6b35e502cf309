/*
 * Turns DataTable rows into survey stations, computes them with the shared OSTSurvey engine of the
 * SurveyCalcManager and returns the result as PlanResult rows. Each subclass picks the input field
 * indexes (validFields), the survey type and the Flag stamped on output rows, and may override
 * ProcessCalcData to convert its fields to algorithm units. Run parses and converts each row, adds
 * the offsets held in CalcParam, merges with any stations in PlanResults, imports all of them into
 * the engine, computes, and reads the stations back. Run sets PlanResults to null on every return,
 * so a caller sets it before each Run that should merge.
 */
using OSTWrapper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TGS.Config;
using TGS.Config.UnitSystem;

namespace WellDataAssist.SurveyCalc
{
    public abstract class Caculator
    {
        public List<PlanResult> PlanResults { get; set; }
        /// <summary>
        /// Field indexes into SurveyCalcManager.Fields (0 MD, 1 INC, 2 AZI, 3 TVD, 4 NS, 5 EW) that
        /// are read from the table; each subclass constructor sets them.
        /// </summary>
        public int[] validFields;
        protected SurveyCalcManager calcManager;
        private OSTWrapper.WRParam wrparam;
        public Caculator(SurveyCalcManager cm, int sryType)
        {
            this.CalcParam = new SvyParamProxy();
            CalcParam.Data.SvyType = sryType;
            this.calcManager = cm;
            wrparam = new OSTWrapper.WRParam();
        }
        private bool GetGoOnFlag()
        {
            return true;
        }

        /// <summary>
        /// With RawMagnetic set, indexes 6 up to the end of Fields are appended: with twelve
        /// Fields, {3,4,5} becomes {3,4,5,6,...,11}.
        /// </summary>
        public int[] ValidFields
        {
            get
            {
                if (CalcParam.Data.RawMagnetic)
                    return validFields.Concat(Enumerable.Range(6, calcManager.Fields.Length - 6)).ToArray();
                return validFields;
            }
        }
        public string[] GetFields()
        {
            return ValidFields.Select(i => calcManager.FldUnitClass[i]).ToArray();
        }

        /// <summary>
        /// Uses validFields rather than ValidFields, so the indexes appended for RawMagnetic are
        /// left out of the text.
        /// </summary>
        public override string ToString()
        {
            return string.Join(",", calcManager.Fields.Where((v, i) => validFields.Contains(i)).ToArray());
        }
        public SvyParamProxy CalcParam { get; }
         static protected int[] svyTypes = Enum.GetValues(typeof(OSTSryType)).Cast<int>().ToArray();
        public double DDI { get; private set; }
        public double Torture { get; private set; }

        protected virtual void ProcessCalcData(SurveyCalcData data)
        {
            data.MD = DatumReferenceManager.Instance.ValueToDb(2, data.MD);
            data.MD = StdUnitConverter.Instance().ConvertToAlgoValByDBValue(StdUnitConverter.Instance().DEPTH, data.MD);
            data.INC = StdUnitConverter.Instance().ConvertToAlgoMeasure(StdUnitConverter.Instance().INC, data.INC);
            data.AZI = DatumReferenceManager.Instance.AzimToAlgo(data.AZI);
        }
        /// <summary>
        /// Entry i of fieldColumns, fieldUnits and classIds describes field ValidFields[i]. Offsets
        /// are added after ProcessCalcData because CalcParam stores them in algorithm units.
        /// </summary>
        protected SurveyCalcData GetSurveyCalcData(DataRow row, int[] fieldColumns, string[] fieldUnits, int[] classIds)
        {
            var data = new SvyCalcDataProxy<SurveyCalcData>();
            for (int i = 0; i < ValidFields.Length; i++)
            {
                data[ValidFields[i]] = SurveyCalcManager.Instance().VisualMeasureValue(double.Parse(row[fieldColumns[i]].ToString()), classIds[i], fieldUnits[i]);
            }
            ProcessCalcData(data.Data);
            for (int i = 0; i < ValidFields.Length; i++)
            {
                data[ValidFields[i]] += CalcParam[ValidFields[i]];
            }
            return data.Data;
        }
        /// <summary>
        /// Returns null and clears PlanResults when the column or class counts differ from
        /// ValidFields or the table has no rows.
        /// </summary>
        public IList Run(bool actualDesign, DataTable dt, int[] fieldColumns, string[] fieldUnits, int[] classIds, bool overWrite)
        {
            if (fieldColumns.Length != ValidFields.Length || fieldColumns.Length != classIds.Length || dt.Rows.Count == 0)
            {
                PlanResults = null;
                return null;
            }
            if (overWrite)
                SurveyCalcManager.Instance().Survey.SvyDataOverWriteAppendProc(1);

            calcManager.Survey.ClearSurveyData();
            calcManager.Survey.SetSurveyCalcParm(CalcParam.Data, wrparam);
            List<SurveyCalcData> newResults = dt.Rows.Cast<DataRow>().Select(v => GetSurveyCalcData(v, fieldColumns, fieldUnits, classIds)).ToList();
            if (overWrite)
            {
                // If the new first station lies beyond the first stored one on the first valid
                // field, that stored station is put in front; when none is stored, a default
                // station is used. For example, stored MD 0 and new first MD 100 give 0, 100, ...
                var start = new SvyCalcDataProxy<SurveyCalcData>(PlanResults?.Count > 0 ? GetSurveyCalcData(PlanResults[0]) : new SurveyCalcData());
                var repl = new SvyCalcDataProxy<SurveyCalcData>(newResults[0]);
                if (repl[validFields[0]] > start[validFields[0]])
                {
                    newResults.Insert(0, start.Data);
                }
            }
            else
            {
                bool duplicateFound = false;
                // A new station within 1e-5 of an MD already collected is dropped and the earlier
                // station kept. Accepted stations join results, so repeats among the new rows are
                // dropped too. Without PlanResults the rows keep table order.
                var results = PlanResults?.Select(GetSurveyCalcData).ToList();

                if (results != null)
                {
                    foreach (var item in newResults)
                    {
                        if (results.FindIndex(v => Math.Abs(v.MD - item.MD) < 1e-5) >= 0)
                        {
                            if (!duplicateFound && !GetGoOnFlag())
                            {
                                PlanResults = null;
                                return null;
                            }
                            duplicateFound = true;
                        }
                        else results.Add(item);

                    }
                    newResults = results.OrderBy(v => v.MD).ToList();
                }
            }
            for (int i = 0; i < newResults.Count; i++)
            {
                calcManager.Survey.ImportOneSvyData(newResults[i], i);
            }

            calcManager.Survey.ComputeSurvey(CalcParam.Data.SvyType);
            DDI = calcManager.Survey.DDI(!actualDesign);
            Torture = calcManager.Survey.CalcTorture(0.0);

            var rows = new List<PlanResult>();
            // The first station is flagged 0x2 and the rest get this method's Flag.
            for (int i = 0; i < calcManager.Survey.GetSurveyNum(); i++)
            {
                SurveyCalcData data = calcManager.Survey.GetOneSvyData(i);
                PlanResult row = new PlanResult
                {
                    PlanAZI = data.AZI,
                    PlanBuild = data.Build,
                    PlanCL = data.CL,
                    PlanDogleg = data.DogLeg,
                    PlanEW = data.EW,
                    PlanINC = data.INC,
                    PlanMD = data.MD,
                    PlanNS = data.NS,
                    PlanTFace = data.TFace,
                    PlanTurn = data.Turn,
                    PlanTVD = data.TVD,
                    PlanVSec = data.VSEC,
                    Flag = i == 0 ? (short)0x2 : this.Flag
                };
                rows.Add(row);
            }
            // Cleared on success as well, so each merging Run needs PlanResults set again
            // beforehand.
            this.PlanResults = null;
            return rows;
        }
        /// <summary>
        /// Copies stored values without unit conversion; Build, Turn, CL, TFace and VSEC are not
        /// copied.
        /// </summary>
        private SurveyCalcData GetSurveyCalcData(PlanResult row)
        {
            return new SurveyCalcData
            {
                AZI = row.PlanAZI,
                DogLeg = row.PlanDogleg,
                EW = row.PlanEW,
                INC = row.PlanINC,
                MD = row.PlanMD,
                NS = row.PlanNS,
                TVD = row.PlanTVD,
            };
        }
        public short Flag { get; set; }
    }
}
