/*
 * Shows an optional prefix and the name of the signed-in user, with a spacer, inside a div that
 * carries the control's ID and CssClass. The child spans are built on every request, but Render
 * writes nothing when the request user has no name.
 */
using System;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Talbenor.Web.UI.Controls.Security
{
    [ToolboxData("<{0}:CurrentlyLoggedInControl runat=server></{0}:CurrentlyLoggedInControl>")]
    public class CurrentlyLoggedInControl : ControlBase
    {
        /// <summary>
        /// Placed into InnerHtml, so any markup in the prefix is rendered as-is. The user name, by
        /// contrast, goes through InnerText, which HTML-encodes it.
        /// </summary>
        private string m_prefixText;

        public string PrefixText
        {
            get { return m_prefixText; }
            set { m_prefixText = value; }
        }


        protected override void Render(HtmlTextWriter writer)
        {
            if (this.Visible == true)
            {
                // This is the same test used in CreateChildControls. An anonymous request, or a
                // null user or identity, produces no output at all.
                if (HttpContext.Current.User != null && HttpContext.Current.User.Identity != null && !String.IsNullOrEmpty(HttpContext.Current.User.Identity.Name))
                {

                    writer.WriteLine(@"<div id=""{0}"" class=""{1}"" >", ID, CssClass);

                    RenderChildren(writer);

                    writer.WriteLine(@"</div>");
                }
            }
        }

        protected override void CreateChildControls()
        {
            HtmlGenericControl NamePrefix = new HtmlGenericControl("span");
            NamePrefix.ID = "namePrefix";
            NamePrefix.Attributes.Add("class", "namePrefix");
            NamePrefix.InnerHtml = m_prefixText;
            Controls.Add(NamePrefix);

            // When there is no name, the span stays empty rather than being left out.
            string name = "";
            if (HttpContext.Current.User != null && HttpContext.Current.User.Identity != null && !String.IsNullOrEmpty(HttpContext.Current.User.Identity.Name))
            {
                name = HttpContext.Current.User.Identity.Name;
            }

            HtmlGenericControl UserName = new HtmlGenericControl("span");
            UserName.ID = "userName";
            UserName.Attributes.Add("class", "userName");
            UserName.InnerText = name;
            Controls.Add(UserName);

            // An empty div with class "spacer" follows the two spans.
            HtmlGenericControl Spacer = new HtmlGenericControl("div");
            Spacer.Attributes.Add("class", "spacer");
            Controls.Add(Spacer);
        }
    }//Class
}//Namespace
