using System;
using System.Collections.Generic;
using Talbenor.Web.UI.Controls;
using Talbenor.Web.UI.Controls.Dialog;
using Talbenor.Web.UI.Controls.Menu;
using Talbenor.Web.UI.OpenLayers;

namespace Talbenor.Web.UI.Interfaces
{
    /// <summary>
    /// Component that extends the map layout with a menu item, dialog, toolbar button and map control
    /// </summary>
    public interface IWMLExtenderComponent
    {
        /// <summary>
        /// Members can return null when the component does not provide that part.
        /// </summary>
        MenuItem ControlMenuItem { get; }
        DialogBase ControlDialog { get; }
        ButtonBase ToolStripButton { get; }
        OLControlBase MapControl { get; }
        bool IsAdminControl { get; }
        bool IsAuthenticated { get; }
        string DialogControllerID { get; }
        string MapId { get; }
        string FooterId { get; }
        string MenuId { get; }
        /// <summary>
        /// Keys are script URLs; each value is the type used to locate that script.
        /// </summary>
        Dictionary<string, Type> WebScriptUrls { get; }
        string FriendlyName { get; }
    }
}
