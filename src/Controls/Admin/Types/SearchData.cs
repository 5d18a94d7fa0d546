/*
 * Property bag pairing a search id and name with map-name and search-class strings.
 */
namespace Talbenor.Web.UI.Controls.Admin.Types
{
    public class SearchData
    {
        public int searchId { get; set; }
        public string searchName { get; set; }
        public string mapName { get; set; } 
        public string searchClass { get; set; }
    }
}
