// Stand-in for the host platform's configuration and datum reference (TGS.Config), which are
// absent here. The settings of the datum reference are properties that the program sets; display
// units come from the active project's unit system.
using System;
using System.Collections.Generic;
using TGS.Config.UnitSystem;
using TGSProjectManage;

namespace TGS.Config
{
    public enum SysConfigType
    {
        WELLADMIN
    }

    public enum NorthType
    {
        True,
        Grid
    }

    public class SCItem
    {
        public object value { get; set; }
    }

    public class BaseSysConfig
    {
        /// <summary>The host's settings by kind, group and name: the track table kind.</summary>
        private static readonly Dictionary<(SysConfigType, string, string), SCItem> Items = new Dictionary<(SysConfigType, string, string), SCItem>
        {
            [(SysConfigType.WELLADMIN, "IWD", "TrackTableName")] = new SCItem { value = TGSProject.TrackTable }
        };

        private readonly SysConfigType _type;

        private BaseSysConfig(SysConfigType type)
        {
            _type = type;
        }

        public static BaseSysConfig getInstance(SysConfigType type) => new BaseSysConfig(type);

        public SCItem getConfigItem(string group, string name) => Items.TryGetValue((_type, group, name), out SCItem item) ? item : null;
    }

    /// <summary>
    /// Moves values between the stored frame (metres and degrees, depths from the stored datum,
    /// azimuths from true north, offsets from the project's local origin) and the display frame.
    /// </summary>
    public class DatumReferenceManager
    {
        private const int Md = 2, Tvd = 3, Azimuth = 4;

        public static DatumReferenceManager Instance { get; } = new DatumReferenceManager();

        /// <summary>Metres from the stored depth datum down to the display datum.</summary>
        public double DatumShift { get; set; }
        /// <summary>Degrees from true north to grid north.</summary>
        public double Convergence { get; set; }
        /// <summary>The project's local origin, in stored metres.</summary>
        public double OriginNorth { get; set; }
        public double OriginEast { get; set; }
        /// <summary>The north that displayed azimuths refer to.</summary>
        public NorthType NorthType { get; set; }

        private static UnitSystemManager Units => ProjectManager.ActiveProject.UnitSysMgr();

        private double NorthShift => NorthType == NorthType.Grid ? Convergence : 0;

        /// <summary>type is 2 for MD, 3 for TVD and 4 for azimuth.</summary>
        public double ValueToQuery(int type, double value)
        {
            if (type == Azimuth)
            {
                return ToVisual(UnitSystemManager.AngleClass, Normalize(value - NorthShift));
            }
            return ToVisual(UnitSystemManager.LengthClass, value - DatumShift);
        }

        public double ValueToDb(int type, double value)
        {
            if (type == Azimuth)
            {
                return Normalize(ToBase(UnitSystemManager.AngleClass, value) + NorthShift);
            }
            return ToBase(UnitSystemManager.LengthClass, value) + DatumShift;
        }

        /// <summary>The survey engine takes azimuths in degrees from the displayed north.</summary>
        public double AzimToAlgo(double azimuth) => Normalize(ToBase(UnitSystemManager.AngleClass, azimuth));

        public double AlgoAzimToQuery(double azimuth) => ToVisual(UnitSystemManager.AngleClass, azimuth);

        public void TrueNorthToGridNorth(double north, double east, out double gridNorth, out double gridEast)
        {
            Rotate(north, east, Convergence, out gridNorth, out gridEast);
        }

        public void GridNorthToTrueNorth(double gridNorth, double gridEast, out double north, out double east)
        {
            Rotate(gridNorth, gridEast, -Convergence, out north, out east);
        }

        public void CoordVisualOffset(double north, double east, out double visualNorth, out double visualEast)
        {
            visualNorth = ToVisual(UnitSystemManager.LengthClass, north - OriginNorth);
            visualEast = ToVisual(UnitSystemManager.LengthClass, east - OriginEast);
        }

        public void CoordDbOffset(double visualNorth, double visualEast, out double north, out double east)
        {
            north = ToBase(UnitSystemManager.LengthClass, visualNorth) + OriginNorth;
            east = ToBase(UnitSystemManager.LengthClass, visualEast) + OriginEast;
        }

        /// <summary>Adds the local origin, in display units, to display coordinates.</summary>
        public void LocalDbOffset(ref double north, ref double east)
        {
            north += ToVisual(UnitSystemManager.LengthClass, OriginNorth);
            east += ToVisual(UnitSystemManager.LengthClass, OriginEast);
        }

        /// <summary>An offset well's N/E, measured from its own location, in the display frame.</summary>
        public void ConvertOffsetWellCoord(double locX, double locY, double north, double east, out double visualNorth, out double visualEast)
        {
            CoordVisualOffset(locY + north, locX + east, out visualNorth, out visualEast);
        }

        /// <summary>The coordinates of a point in axes turned clockwise by degrees.</summary>
        private static void Rotate(double north, double east, double degrees, out double newNorth, out double newEast)
        {
            double angle = degrees * Math.PI / 180;
            newNorth = north * Math.Cos(angle) + east * Math.Sin(angle);
            newEast = east * Math.Cos(angle) - north * Math.Sin(angle);
        }

        private static double Normalize(double degrees) => (degrees % 360 + 360) % 360;

        private static double ToVisual(int classId, double value) => Units.BaseValueToOtherMeausre(Units.GetVisualMeasure(classId).MEASURE_ID, value);

        private static double ToBase(int classId, double value) => value * Units.GetVisualMeasure(classId).FACTOR;
    }
}
