// Stand-in for the host platform's data messages: the keys of WellDataDeviation.Datas, beside the
// class that Grpc.Tools generates from HostMessages.proto.
namespace TGS.BasePB
{
    public partial class WellDataDeviation
    {
        /// <summary>
        /// One number per quantity, the same in every deviation: MD 0, TVD 1, TVDSS 2 (the true
        /// vertical depth negated), east offset 102, north offset 103, inclination 104, azimuth
        /// 105, dogleg severity 106, vertical section 111.
        /// </summary>
        public enum Type : uint
        {
            kMd = 0,
            kTvd = 1,
            kTrueTvd = 2,
            kOffsetE = 102,
            kOffsetN = 103,
            kInclination = 104,
            kAzimuth = 105,
            kDLS10030M = 106,
            kHS = 111
        }
    }
}
