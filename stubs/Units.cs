// Stand-in for the host platform's unit system (TGS.Config.UnitSystem), which is absent here: a
// small table of measures in unit classes, the display measure chosen for each class, the unit
// class of each field of the tables the library shows, and the survey engine's own units.
using System;
using System.Collections.Generic;
using System.Linq;
using TGS.DataInterface.DataModel.Entity;
using TGSProjectManage;

namespace TGS.Config.UnitSystem
{
    public class UnitMeasure
    {
        public int MEASURE_ID { get; set; }
        public int CLASS_ID { get; set; }
        public string LABEL { get; set; }
        /// <summary>Base measures of the class in one of this measure.</summary>
        public double FACTOR { get; set; }
    }

    public class FieldUnitInfo
    {
        public int ClassID { get; set; }
    }

    /// <summary>Stored values are in the base measure of their class: metre, degree, degree per 30 m.</summary>
    public class UnitSystemManager
    {
        public const int LengthClass = 1, AngleClass = 2, DoglegClass = 3;

        private static readonly UnitMeasure[] Measures =
        {
            new UnitMeasure { MEASURE_ID = 1, CLASS_ID = LengthClass, LABEL = "m", FACTOR = 1 },
            new UnitMeasure { MEASURE_ID = 2, CLASS_ID = LengthClass, LABEL = "ft", FACTOR = 0.3048 },
            new UnitMeasure { MEASURE_ID = 3, CLASS_ID = AngleClass, LABEL = "deg", FACTOR = 1 },
            new UnitMeasure { MEASURE_ID = 4, CLASS_ID = AngleClass, LABEL = "rad", FACTOR = 180 / Math.PI },
            new UnitMeasure { MEASURE_ID = 5, CLASS_ID = DoglegClass, LABEL = "deg/30m", FACTOR = 1 },
            new UnitMeasure { MEASURE_ID = 6, CLASS_ID = DoglegClass, LABEL = "deg/100ft", FACTOR = 30 / 30.48 }
        };

        /// <summary>By table, the fields of each unit class: length, angle, dogleg.</summary>
        private static readonly Dictionary<string, string[][]> TableFields = new Dictionary<string, string[][]>
        {
            [TGSProject.TrackTable] = new[]
            {
                new[] { "MD", "TVD", "TVDSS", "XOFFSET", "YOFFSET", "X", "Y", "VS" },
                new[] { "INC", "AZIM", "GTF" },
                new[] { "DOGLEG" }
            },
            [SurveyStation.TableName] = new[]
            {
                new[] { SurveyStation.MdField, SurveyStation.TvdField, SurveyStation.TvdssField, SurveyStation.NsField, SurveyStation.EwField, SurveyStation.VSectionField, SurveyStation.XField, SurveyStation.YField },
                new[] { SurveyStation.InclField, SurveyStation.AzimField, SurveyStation.GTFField },
                new[] { SurveyStation.DLSField }
            },
            [DefinitiveSurveyStation.TableName] = new[]
            {
                new[] { DefinitiveSurveyStation.MdField, DefinitiveSurveyStation.TvdField, DefinitiveSurveyStation.OffsetEWField, DefinitiveSurveyStation.OffsetNSField, DefinitiveSurveyStation.VSField },
                new[] { DefinitiveSurveyStation.InclField, DefinitiveSurveyStation.AzimField },
                new[] { DefinitiveSurveyStation.DLSField }
            }
        };

        private readonly Dictionary<int, int> _visualMeasures = new Dictionary<int, int> { [LengthClass] = 1, [AngleClass] = 3, [DoglegClass] = 5 };

        /// <summary>Shows the measure's unit class in that measure.</summary>
        public void SetVisualMeasure(string label)
        {
            UnitMeasure measure = GetUnitMeasureByLabel(label);
            _visualMeasures[measure.CLASS_ID] = measure.MEASURE_ID;
        }

        public UnitMeasure GetUnitMeasureByLabel(string label) => Measures.First(m => m.LABEL == label);

        public UnitMeasure GetVisualMeasure(int classId) => Measure(_visualMeasures[classId]);

        /// <summary>Converts value from the measure measureId into the measure visualMeasureId.</summary>
        public double ConvertToVisualMeasure(int visualMeasureId, int measureId, double value) => value * Measure(measureId).FACTOR / Measure(visualMeasureId).FACTOR;

        public double BaseValueToOtherMeausre(int measureId, double value) => value / Measure(measureId).FACTOR;

        /// <summary>Field name to unit class; a table the system does not know has no entries.</summary>
        public Dictionary<string, FieldUnitInfo> GetTableFieldUnit(string tableName)
        {
            var fields = new Dictionary<string, FieldUnitInfo>();
            if (tableName != null && TableFields.TryGetValue(tableName, out string[][] classes))
            {
                foreach (int classId in new[] { LengthClass, AngleClass, DoglegClass })
                {
                    foreach (string field in classes[classId - 1])
                    {
                        fields.Add(field, new FieldUnitInfo { ClassID = classId });
                    }
                }
            }
            return fields;
        }

        private static UnitMeasure Measure(int measureId) => Measures.First(m => m.MEASURE_ID == measureId);
    }

    /// <summary>
    /// Converts one survey quantity at a time between stored, display and survey engine values.
    /// The engine works in feet, degrees and degrees per 100 ft.
    /// </summary>
    public class StdUnitConverter
    {
        private static readonly StdUnitConverter _instance = new StdUnitConverter();
        private readonly Dictionary<string, (int ClassId, string AlgoMeasure)> _quantities;

        private StdUnitConverter()
        {
            _quantities = new Dictionary<string, (int, string)>
            {
                [DEPTH] = (UnitSystemManager.LengthClass, "ft"),
                [TVD] = (UnitSystemManager.LengthClass, "ft"),
                [NS] = (UnitSystemManager.LengthClass, "ft"),
                [EW] = (UnitSystemManager.LengthClass, "ft"),
                [CL] = (UnitSystemManager.LengthClass, "ft"),
                [INC] = (UnitSystemManager.AngleClass, "deg"),
                [DogLeg] = (UnitSystemManager.DoglegClass, "deg/100ft")
            };
        }

        public static StdUnitConverter Instance() => _instance;

        public string DEPTH => "DEPTH";
        public string TVD => "TVD";
        public string NS => "NS";
        public string EW => "EW";
        public string CL => "CL";
        public string INC => "INC";
        public string DogLeg => "DOGLEG";

        private static UnitSystemManager Units => ProjectManager.ActiveProject.UnitSysMgr();

        public double ConvertToAlgoValByDBValue(string quantity, double value) => Units.BaseValueToOtherMeausre(Algo(quantity).MEASURE_ID, value);

        public double ConvertToDBValByAlgoMeasure(string quantity, double value) => value * Algo(quantity).FACTOR;

        public double ConvertToAlgoMeasure(string quantity, double value) => Units.ConvertToVisualMeasure(Algo(quantity).MEASURE_ID, Visual(quantity).MEASURE_ID, value);

        public double ConvertToVisualMeasure(string quantity, double value) => Units.ConvertToVisualMeasure(Visual(quantity).MEASURE_ID, Algo(quantity).MEASURE_ID, value);

        private UnitMeasure Algo(string quantity) => Units.GetUnitMeasureByLabel(_quantities[quantity].AlgoMeasure);

        private UnitMeasure Visual(string quantity) => Units.GetVisualMeasure(_quantities[quantity].ClassId);
    }
}
