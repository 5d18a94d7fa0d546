/*
 * Serves EmbeddableSearch.css from the site's css folder as text/css, after first running the base
 * request processing.
 */
namespace Talbenor.Web.UI.Controls.NoticeBoard.EmbeddedSearch
{
	using System.Web;
	using Talbenor.Web.UI.Common.Util;
	using Talbenor.Util;
	using Talbenor.Configuration;
	using System.Security.Claims;
 
	public class StyleSheetHandler : TextFileHandler
	{
 		
 		public override void ProcessRequest(HttpContext context)
		{
			base.ProcessRequest(context);
			ProcessRequest(context,context.Server.MapPath("~/css"),"EmbeddableSearch.css","text/css");
		}
	}
}
