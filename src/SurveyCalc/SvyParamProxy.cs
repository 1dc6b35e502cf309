/*
 * Gives index access to survey station and parameter fields, so calculators can loop over field
 * numbers. SvyCalcDataProxy maps indexes 0 to 5 onto MD, INC, AZI, TVD, NS and EW, and
 * SvyParamProxy adds display-unit properties over a SurveyCalcParam. The indexer reads and writes
 * stored algorithm values, while the named properties convert to and from display units. Offsets
 * entered through the properties therefore reach the indexer already in algorithm units.
 */
using OSTWrapper;
using TGS.Config;
using TGS.Config.UnitSystem;

namespace WellDataAssist.SurveyCalc
{
    public class SvyCalcDataProxy<T> where T : class, new()
    {
        public SvyCalcDataProxy()
        {
            Data = new T();
        }
        public SvyCalcDataProxy(T data)
        {
            Data = data;
        }
        public T Data { get; private set; }
        /// <summary>
        /// Indexes outside 0 to 5, or data that is not a SurveyCalcData, read as NaN, and writes to
        /// them are dropped.
        /// </summary>
        public double this[int index]
        {
            get => getValue(index);
            set => setValue(index, value);
        }


        protected virtual double getValue(int index)
        {
            if (Data is SurveyCalcData data)
            {
                switch (index)
                {
                    case 0:
                        return data.MD;
                    case 1:
                        return data.INC;
                    case 2:
                        return data.AZI;
                    case 3:
                        return data.TVD;
                    case 4:
                        return data.NS;
                    case 5:
                        return data.EW;
                    default:
                        return double.NaN;
                }
            }
            return double.NaN;
        }
        protected virtual void setValue(int index, double v)
        {
            if (!(Data is SurveyCalcData data))
                return;
            switch (index)
            {

                case 0:
                    data.MD = v;
                    break;
                case 1:
                    data.INC = v;
                    break;
                case 2:
                    data.AZI = v;
                    break;
                case 3:
                    data.TVD = v;
                    break;
                case 4:
                    data.NS = v;
                    break;
                case 5:
                    data.EW = v;
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// Holds the survey parameter offsets: the named properties take and return display values and
    /// store algorithm values in Data.
    /// </summary>
    public class SvyParamProxy : SvyCalcDataProxy<SurveyCalcParam>
    {
        /// <summary>
        /// Scratch values shared by the NS and EW getters and setters; every call overwrites both
        /// of them.
        /// </summary>
        private double ns;
        private double ew;
        public double MD
        {
            get => unitConverter.ConvertToVisualMeasure(unitConverter.DEPTH, Data.MD);
            set => Data.MD = unitConverter.ConvertToAlgoMeasure(unitConverter.DEPTH, value);
        }
        /// <summary>
        /// MD and TVD both use the depth unit.
        /// </summary>
        public double TVD
        {
            get => unitConverter.ConvertToVisualMeasure(unitConverter.DEPTH, Data.TVD);
            set => Data.TVD = unitConverter.ConvertToAlgoMeasure(unitConverter.DEPTH, value);
        }
        public double INC
        {
            get => unitConverter.ConvertToVisualMeasure(unitConverter.INC, Data.INC);
            set => Data.INC = unitConverter.ConvertToAlgoMeasure(unitConverter.INC, value);
        }
        /// <summary>
        /// Azimuth is stored in algorithm form and shown in the datum reference's query form.
        /// </summary>
        public double AZI
        {
            get => datumReference.AlgoAzimToQuery(Data.AZI);
            set => Data.AZI = datumReference.AzimToAlgo(value);
        }
        public double NS
        {
            // Stored NS and EW are grid values: they are turned to true north and given the visual
            // offset, and then the north part is returned.
            get
            {
                datumReference.GridNorthToTrueNorth(Data.NS, Data.EW, out ns, out ew);
                datumReference.CoordVisualOffset(ns, ew, out ns, out ew);
                return ns;
            }
            set
            {
                // The stored EW is read back first, so the point keeps its EW while NS is set;
                // both stored grid values change with the rotation.
                ew = EW;
                // Set only after the EW getter has run, because that getter overwrites ns as well.
                ns = value;
                datumReference.CoordDbOffset(ns, ew, out ns, out ew);
                datumReference.TrueNorthToGridNorth(ns, ew, out double gridNs, out double gridEw);
                Data.NS = gridNs;
                Data.EW = gridEw;
            }
        }
        public double EW
        {
            get
            {
                datumReference.GridNorthToTrueNorth(Data.NS, Data.EW, out ns, out ew);
                datumReference.CoordVisualOffset(ns, ew, out ns, out ew);
                return ew;
            }
            set
            {
                // The NS getter overwrites both scratch fields, so it must run before ew takes the
                // new value.
                ns = NS;
                ew = value;
                datumReference.CoordDbOffset(ns, ew, out ns, out ew);
                datumReference.TrueNorthToGridNorth(ns, ew, out double gridNs, out double gridEw);
                Data.NS = gridNs;
                Data.EW = gridEw;
            }
        }
        /// <summary>
        /// The base reader only reads a SurveyCalcData, so this override returns SurveyCalcParam's
        /// stored algorithm values directly; Caculator adds these to converted fields. Writes still
        /// go through the base setter.
        /// </summary>
        protected override double getValue(int index)
        {
            switch (index)
            {
                case 0:
                    return Data.MD;
                case 1:
                    return Data.INC;
                case 2:
                    return Data.AZI;
                case 3:
                    return Data.TVD;
                case 4:
                    return Data.NS;
                case 5:
                    return Data.EW;
                default:
                    return double.NaN;
            }
        }

        protected DatumReferenceManager datumReference = DatumReferenceManager.Instance;
        protected StdUnitConverter unitConverter = StdUnitConverter.Instance();

    }
}
