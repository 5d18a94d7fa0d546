using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Button
{
	/// <summary>
	/// <para>
    /// Server control that renders an &lt;input type="button"/&gt; tag with a Talbenor.UI.DialogButton attached.
    /// The control is specifically designed to be a button that opens a dialog.
    /// </para><para>
	/// Inherits Talbenor.Web.UI.Button and adds DialogId and DialogControllerId properties.
    /// </para>
	/// </summary>
	[ToolboxData("<{0}:DialogButton runat=server></{0}:DialogButton>")]	
	public class DialogButton : Button
	{
		/// <summary>
		/// Targets the Talbenor.UI.DialogButton client class while keeping Button's click handler
		/// config.
		/// </summary>
		public DialogButton() :  base ("Talbenor.UI.DialogButton") {}

		public override bool IsLicenced()
		{
			return base.IsLicenced("GeognoSIS|Webmap|EXP","9.0");
		}

		public string DialogId{get;set;}
		public string DialogControllerId {get;set;}
		#region Control Override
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
					this.EmitJavascriptFrom("DialogButton.js", "Talbenor.Web.UI.Controls.Button.Resources.DialogButton.js");
				}
			}
		}
		/// <summary>
		/// Adds the dialog and controller ids after Button's config, so both clickHandler and the
		/// dialog ids reach the client.
		/// </summary>
		protected override string GetConfig()
		{
			return string.Format("{0},dialogControllerId:{1}, dialogId:{2}", base.GetConfig(), GetJsonString(DialogControllerId), GetJsonString(DialogId));   
		}
		#endregion

	}
}
