/*
 * Request-body fields that SearchByAreaQueryHandler reads; overlayId stays a string until GetUrl
 * parses it.
 */
namespace Talbenor.Web.UI.Controls.Dialog.SearchByArea
{
    public sealed class SearchByAreaQueryHandlerParams
    {
        public string endpoint { get; set; }
        public string mapName { get; set; }
        public string overlayId { get; set; }
    }
}
