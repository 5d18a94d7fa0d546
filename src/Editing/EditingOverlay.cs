using System;

namespace Talbenor.Web.UI.Editing
{
    /// <summary>
    /// An overlay that the spatial query control searches with or for; the control keeps the
    /// chosen ones in session between requests.
    /// </summary>
    [Serializable]
    public class EditingOverlay
    {
    }
}
