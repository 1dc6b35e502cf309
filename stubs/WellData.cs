// Stand-in for the host platform's well data types (TGS.WellData, TGSWellPB.Net), which are absent
// here: the depth kinds, the depth conversion request, and the deviation keys. Every kind has the
// number of the WellDataDeviation key of the same quantity.
using System.Collections.Generic;

namespace TGS.WellData
{
    public enum DepthType : uint
    {
        MD = 0,
        TVD = 1,
        TVDSS = 2,
        INCLINATION = 104,
        AZIMUTH = 105
    }

    public enum ASG_DEPTH_TYPE
    {
        MD = 0,
        TVD = 1,
        TVDSS = 2,
        OWT = 3,
        TWT = 4,
        TVT = 5,
        TST = 6,
        THL = 7
    }

    /// <summary>Depths of one well to convert from SrcType to DstType; the answers go to Convertdepths.</summary>
    public class DepthConvertDataList
    {
        public string WellCode { get; set; }
        public ASG_DEPTH_TYPE SrcType { get; set; }
        public ASG_DEPTH_TYPE DstType { get; set; }
        public List<double> Depths { get; } = new List<double>();
        public List<double> Convertdepths { get; } = new List<double>();

        public void ClearConvertdepths() => Convertdepths.Clear();
    }
}

namespace TGSWellPB.Net
{
    public enum TVDDTag
    {
        Meas = 0,
        Tvd = 1,
        Tvdss = 2,
        HalfTwt = 3,
        Twt = 4,
        Tvt = 5,
        Tst = 6,
        Thl = 7,
        E = 102,
        N = 103,
        Incl = 104,
        Azim = 105,
        Dls = 106,
        Gtf = 107,
        VSection = 111
    }
}
