/*
 * Carries a success flag and an integer icon id as one result.
 */
namespace Talbenor.Web.UI.Controls.Admin.FileUpload
{
    using System.Web;

    public class RequestResult
    {
            public bool succeeded { get; set; }
            public int iconId { get; set; }
    
    }
}
