// Stand-in for the native vertical-section algorithm (CPET.OST) and the host's interop arguments
// (TGS), which are absent here: it reads a WellDataDeviation from the argument's bytes and answers
// the vertical section of each station under the VS key, as bytes.
using System;
using Google.Protobuf;
using TGS;
using TGS.BasePB;

namespace TGS
{
    public class InteropData
    {
        public byte[] DataArray { get; set; }
    }

    public class InteropEventArgs
    {
        public InteropEventArgs(byte[] data)
        {
            InputData = new InteropData { DataArray = data };
        }

        public InteropData InputData { get; }
        public InteropData ResultData { get; set; }
    }
}

namespace CPET.OST
{
    public class SurveyAlgoRef
    {
        private const uint VsKey = 111;

        /// <summary>
        /// Each station's horizontal displacement from the first station (Xs, Ys), projected on
        /// the closure direction from the first station to the last.
        /// </summary>
        public void calcWellDevVertSection(InteropEventArgs args)
        {
            WellDataDeviation dev = WellDataDeviation.Parser.ParseFrom(args.InputData.DataArray);
            int last = dev.Xs.Count - 1;
            double closure = Math.Atan2(dev.Xs[last] - dev.Xs[0], dev.Ys[last] - dev.Ys[0]);
            var vs = new FloatArray();
            for (int i = 0; i <= last; i++)
            {
                vs.Values.Add((float)((dev.Xs[i] - dev.Xs[0]) * Math.Sin(closure) + (dev.Ys[i] - dev.Ys[0]) * Math.Cos(closure)));
            }
            var result = new WellDataDeviation();
            result.Datas.Add(VsKey, vs);
            args.ResultData = new InteropData { DataArray = result.ToByteArray() };
        }
    }
}
