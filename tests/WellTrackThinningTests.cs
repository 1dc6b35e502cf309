/*
 * Checks WellTrackThinning on deviations built with X, Y and an azimuth series under key 105.
 * Points inside a straight run are dropped, while corners, azimuth flips and two-point tracks
 * stay.
 */
using TGS.BasePB;
using Xunit;

namespace WellDataAssist.Tests
{
    public class WellTrackThinningTests
    {
        private static WellDataDeviation Track(double[] xs, double[] ys, params float[] azimuths)
        {
            var dev = new WellDataDeviation();
            dev.Xs.Add(xs);
            dev.Ys.Add(ys);
            dev.Datas.Add(105, new FloatArray { Values = { azimuths } });
            return dev;
        }

        [Fact]
        public void ThinningWellTrackPts_DropsTheMiddleOfStraightRuns()
        {
            // An east run is followed by a north run. The middle of each is dropped and the corner
            // at (20, 0) is kept.
            WellDataDeviation thin = WellTrackThinning.ThinningWellTrackPts(Track(new double[] { 0, 10, 20, 20, 20 }, new double[] { 0, 0, 0, 10, 20 }, 90, 90, 90, 0, 0));

            Assert.Equal(new double[] { 0, 20, 20 }, thin.Xs);
            Assert.Equal(new double[] { 0, 0, 20 }, thin.Ys);
            Assert.Equal(new float[] { 90, 90, 0 }, thin.Datas[105].Values);
        }

        [Fact]
        public void ThinningWellTrackPts_KeepsBothPointsOfAnAzimuthFlipAndShortTracks()
        {
            WellDataDeviation flip = Track(new double[] { 0, 1, 2, 3 }, new double[] { 0, 0, 0, 0 }, 90, 90, 270, 270);
            WellDataDeviation two = Track(new double[] { 0, 1 }, new double[] { 0, 0 }, 90, 90);

            Assert.Equal(new double[] { 0, 1, 2, 3 }, WellTrackThinning.ThinningWellTrackPts(flip).Xs);
            // A two-point track comes back as the same object, not a copy.
            Assert.Same(two, WellTrackThinning.ThinningWellTrackPts(two));
        }
    }
}
