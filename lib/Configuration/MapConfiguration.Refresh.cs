using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Util;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Reloading of a map's overlays from the configuration database.
    /// </summary>
    public partial class MapConfiguration
    {
        partial void OnRefreshOverlays(string mapName)
        {
            IDBConfigReader reader = Utilities.GetConfigConnector();
            Overlays = reader.GetOverlays(mapName, false);
            AdditionalOverlays = reader.GetOverlays(mapName, true);
        }
    }
}
