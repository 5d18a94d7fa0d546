// The first commit imports these namespaces of the configuration assembly with using directives but uses no
// type from them. A namespace exists in an assembly only through a type, so each holds one internal marker.

namespace Talbenor.Configuration.AdminTypes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Talbenor.Configuration.Config
{
    internal static class NamespaceMarker
    {
    }
}

namespace Talbenor.Configuration.Config.Elements
{
    internal static class NamespaceMarker
    {
    }
}

namespace Talbenor.Configuration.ConfigResources
{
    internal static class NamespaceMarker
    {
    }
}

namespace Talbenor.Configuration.ConfigurationDataSetTableAdapters
{
    internal static class NamespaceMarker
    {
    }
}

namespace Talbenor.Configuration.Connectors.GFB
{
    internal static class NamespaceMarker
    {
    }
}

namespace Talbenor.Configuration.GIS
{
    internal static class NamespaceMarker
    {
    }
}

namespace Talbenor.Configuration.MapHub
{
    internal static class NamespaceMarker
    {
    }
}

namespace Talbenor.Configuration.WPS
{
    internal static class NamespaceMarker
    {
    }
}
