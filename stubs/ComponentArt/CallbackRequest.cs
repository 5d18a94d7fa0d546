// Part of the stand-in for ComponentArt.Web.UI (outside code no registry serves). Own code: how the stand-in's
// controls find a request meant for them and answer it instead of the page.
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// Finds the fields of a request addressed to one control and answers that request in place of the page.
    /// A control's fields are named <c>Cart_&lt;ClientID&gt;_&lt;Name&gt;</c> and come as form fields (POST) or in
    /// the query string.
    /// </summary>
    internal static class CallbackRequest
    {
        /// <summary>
        /// The name of the request field <paramref name="name"/> addressed to <paramref name="control"/>.
        /// </summary>
        internal static string FieldName(Control control, string name)
        {
            return string.Format("Cart_{0}_{1}", control.ClientID, name);
        }

        /// <summary>
        /// The form fields or the query string of the current request when they carry the field
        /// <paramref name="marker"/>; null when the request does not carry it.
        /// </summary>
        internal static NameValueCollection Find(HttpContext context, string marker)
        {
            if (context == null)
                return null;

            HttpRequest request = context.Request;

            if (request.Form[marker] != null)
                return request.Form;

            if (request.QueryString[marker] != null)
                return request.QueryString;

            return null;
        }

        /// <summary>
        /// Makes <paramref name="text"/> the whole answer to the request: what was written so far is dropped and
        /// the page renders the text in place of its controls.
        /// </summary>
        internal static void Answer(Page page, int statusCode, string contentType, string text)
        {
            HttpResponse response = page.Response;
            response.Clear();
            response.StatusCode = statusCode;
            response.ContentType = contentType;
            page.SetRenderMethodDelegate((writer, container) => writer.Write(text));
        }
    }
}
