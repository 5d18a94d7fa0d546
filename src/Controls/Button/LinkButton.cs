using Talbenor.Configuration;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
namespace Talbenor.Web.UI.Controls.Button
{
	/// <summary>
	/// <para>
    /// Server control that renders an &lt;input type="button"/&gt; tag with a Talbenor.UI.LinkButton attached.
    /// </para><para>
	/// Inherits Talbenor.Web.UI.Button and adds LinkUrlID's link url config options.
	/// LinkUrlID is the id of a url defined in the configuration.
    /// </para>
	/// </summary>
	[ToolboxData("<{0}:LinkButton runat=server></{0}:LinkButton>")]	
	public class LinkButton : Button
	{
		#region properties
		/// <summary>
		/// LinkUrlID defaults to 0, so it is looked up as key 0 unless set.
		/// </summary>
		public LinkButton() : base("Talbenor.UI.LinkButton") {}

		private int m_linkUrlID;
		public int LinkUrlID
		{
			get {return m_linkUrlID; }
			set { m_linkUrlID = value;}

		}
		#endregion
	
		#region override control
		public override bool IsLicenced()
		{
			return base.IsLicenced("GeognoSIS|Webmap|EXP","9.0");
		}
		/// <summary>
		/// javascript (only renders in debug mode)
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);
			if (this.Visible && this.IsLicenced())
			{
				if (HttpContext.Current.IsDebuggingEnabled)
				{
					this.EmitJavascriptFrom("LinkButton.js", "Talbenor.Web.UI.Controls.Button.Resources.LinkButton.js");
				}
			}
		}
		/// <summary>
		/// The url dictionary is fetched from configuration on every call.
		/// </summary>
		protected override string GetConfig()
        {
            Dictionary<int, string> dict = ConfigurationManager.GetUrls();
            // default to null when no url is configured for LinkUrlID
            string url = null;
            // An id with no configured url yields linkUrl:null instead of throwing.
            if (dict.ContainsKey(LinkUrlID))
                url = dict[LinkUrlID];
            return string.Format("{0},linkUrl:{1} ", base.GetConfig(), GetJsonString(url));
		}
		#endregion

	}
}
