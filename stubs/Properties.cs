// Stand-in for the host platform's property manager (TGS.ModuleInterface.PropertyManager), which
// is absent here: per project, each well's active track table, its well properties and the marker
// folders, which the program that loads the library fills.
using System.Collections.Generic;
using TGS.ModuleInterface.PropertyManager.Property;

namespace TGS.ModuleInterface.PropertyManager.Property
{
    public class TrackProperty
    {
        public string TableName { get; set; }
    }

    public class WellProperty
    {
        /// <summary>The marker folder whose markers give TVT and TST.</summary>
        public string CalculateTvtMarkGuid { get; set; }
    }

    public class MarkFolderProperty
    {
        public string TableName { get; set; }
    }
}

namespace TGS.ModuleInterface.PropertyManager
{
    public class PropertyHelper
    {
        private readonly Dictionary<string, PropertyInfo> _infos = new Dictionary<string, PropertyInfo>();

        public static PropertyHelper Instance { get; } = new PropertyHelper();

        public PropertyInfo GetPropertyInfo(string projectPath)
        {
            if (!_infos.TryGetValue(projectPath, out PropertyInfo info))
            {
                info = new PropertyInfo();
                _infos.Add(projectPath, info);
            }
            return info;
        }
    }

    public class PropertyInfo
    {
        /// <summary>The active track of each well, by well code.</summary>
        public Dictionary<string, TrackProperty> ActiveTracks { get; } = new Dictionary<string, TrackProperty>();
        public Dictionary<string, WellProperty> WellProperties { get; } = new Dictionary<string, WellProperty>();
        /// <summary>Marker folders by GUID.</summary>
        public Dictionary<string, MarkFolderProperty> MarkFolders { get; } = new Dictionary<string, MarkFolderProperty>();

        public bool GetActivationTrack(string wellCode, out TrackProperty track) => ActiveTracks.TryGetValue(wellCode, out track);

        public string GetActivationTrackTabName(string wellCode) => ActiveTracks.TryGetValue(wellCode, out TrackProperty track) ? track.TableName : null;

        /// <summary>A well without properties of its own has the defaults.</summary>
        public WellProperty GetWellPropertyByWellCode(string wellCode) => WellProperties.TryGetValue(wellCode, out WellProperty well) ? well : new WellProperty();

        public MarkFolderProperty GetMarkFolderProperty(string guid) => MarkFolders.TryGetValue(guid, out MarkFolderProperty folder) ? folder : null;
    }
}
