namespace Talbenor.Web.Security.AccessAuthority
{
    /// <summary>
    /// The first commit imports this namespace (Controls/Admin/LayerControls/WMSFromCapabilitiesLayerControl.cs)
    /// but uses none of its types, so it only has to exist.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
