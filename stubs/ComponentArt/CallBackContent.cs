// Stand-in for ComponentArt.Web.UI.CallBackContent (outside code no registry serves). Own code written from this
// product's callers, which only declare a persisted inner property of this type: the controls a page's markup puts
// inside a callback area.
using System.Web.UI;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// A container for the controls shown in a callback area before any callback has answered.
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class CallBackContent : Control
    {
    }
}
