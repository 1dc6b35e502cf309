// Stand-in for the host platform's entities (TGS.DataInterface.DataModel.Entity), which are absent
// here: the well header and the two kinds of survey station, with their tables' field names.
namespace TGS.DataInterface.DataModel.Entity
{
    public class WellBasic
    {
        public string WellName { get; set; }
        public double DrilledDepth { get; set; }
        public double ElevKB { get; set; }
        public string WellType { get; set; } = "";
        public string WellStyle { get; set; } = "";
        public double ActualX { get; set; }
        public double ActualY { get; set; }
    }

    public class SurveyStation
    {
        public const string TableName = "SurveyStation";
        public const string MdField = "MD";
        public const string TvdField = "TVD";
        public const string TvdssField = "TVDSS";
        public const string InclField = "INCL";
        public const string AzimField = "AZIM";
        public const string NsField = "NS";
        public const string EwField = "EW";
        public const string DLSField = "DLS";
        public const string GTFField = "GTF";
        public const string VSectionField = "VS";
        public const string XField = "X";
        public const string YField = "Y";

        public double MD { get; set; }
        public double TVD { get; set; }
        public double Tvdss { get; set; }
        public double Incl { get; set; }
        public double Azim { get; set; }
        public double NS { get; set; }
        public double EW { get; set; }
        public double DLS { get; set; }
        public double GTF { get; set; }
        public double vertical_sect { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class DefinitiveSurveyStation
    {
        public const string TableName = "DefinitiveSurvey";
        public const string MdField = "md";
        public const string TvdField = "tvd";
        public const string InclField = "inclination";
        public const string AzimField = "azimuth";
        public const string OffsetEWField = "offset_east";
        public const string OffsetNSField = "offset_north";
        public const string DLSField = "dogleg_severity";
        public const string VSField = "vertical_sect";

        public double md { get; set; }
        public double tvd { get; set; }
        public double inclination { get; set; }
        public double azimuth { get; set; }
        public double offset_east { get; set; }
        public double offset_north { get; set; }
        public double dogleg_severity { get; set; }
        public double vertical_sect { get; set; }
    }
}
