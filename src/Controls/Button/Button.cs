using System;
using System.Web;
using System.Web.UI;

namespace Talbenor.Web.UI.Controls.Button
{
	/// <summary>
    /// <para>
    /// Server control simply renders a &lt;input type="button"/&gt; tag with a Talbenor.UI.Button attached.
    /// </para><para>
    /// Supported properties are :-
    /// </para><para>
	/// ClickHandler - string (Required)
    /// </para><para>
	/// ButtonCssClass - string (optional)
    /// </para><para>
	/// IconCssClass - string (optional)
    /// </para><para>
	/// ShowText - bool (false)
    /// </para><para>
	/// IconPosition - IconPositionEnum
    /// </para><para>
	/// LabelText - string
	/// </para>
	/// </summary>
	[ToolboxData("<{0}:Button runat=server></{0}:Button>")]	
    public class Button : ButtonBase
	{
		#region properties
		private string m_clickHandler = null;
		/// <summary>
		/// Script for the click handler, passed through GetJsonFunction into the client config.
		/// </summary>
		public string ClickHandler
		{
			get { return  m_clickHandler;}
			set { m_clickHandler = value;}
		}
		#endregion

		#region helper methods
		/// <summary>
		/// The default client class is Talbenor.UI.Button; subclasses pass their own class name
		/// through the second constructor.
		/// </summary>
		public Button() : base("Talbenor.UI.Button") {}
		public Button(string jsClass) :  base (jsClass){}

        /// <summary>
        /// the css class for the icon
        /// </summary>
		public string IconCssClass
		{
			get;set;
		}
        /// <summary>
        /// css class for the button
        /// </summary>
		public string ButtonCssClass
		{
			get;set;
		}
        /// <summary>
        /// if the button should show text as wll as icon
        /// </summary>
		public Boolean ShowText
		{
			get;set;
		}
        /// <summary>
        /// text for the button that will be rendered with icon
        /// </summary>
		public string LabelText
		{
			get; set;
		}

        /// <summary>
        /// the position of the icon relative to the labeltext
        /// </summary>
		public IconPositionEnum IconPosition
		{
			get; set;
		}
		#endregion

		#region Control Override
		public override bool IsLicenced()
		{
			return base.IsLicenced("GeognoSIS|Webmap|EXP","9.0");
		}
		/// <summary>
		/// javascript (only renders in debug mode)
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (this.Visible && this.IsLicenced())
			{
				if (HttpContext.Current.IsDebuggingEnabled)
				{
					this.EmitJavascriptFrom("Button.js", "Talbenor.Web.UI.Controls.Button.Resources.Button.js");
				}
			}
		}
		/// <summary>
        /// Button config props
		/// </summary>
		/// <returns></returns>
		protected override string GetConfig()
		{
			// Appends to the base config text, so the result is an object-literal fragment, not
			// standalone JSON.
			return string.Format("{0}, clickHandler:{1}", base.GetConfig(),GetJsonFunction(ClickHandler));
		}

        /// <summary>
        /// jQuery ui button config
        /// </summary>
        /// <returns>returns a json string for jqe UI button</returns>
        protected override string GetButtonConfig()
        {
            // Doubled braces are literal braces for string.Format. CssClass maps to "ui-button"
            // and ButtonCssClass to "ui-button-icon". IconPosition is written by enum name inside
            // single quotes, and ShowText is lower-cased to true or false for JavaScript.
            return string.Format("classes:{{\"ui-button\":{0}, \"ui-button-icon\":{1} }}" +
                                ",icon:{2},iconPosition:'{3}'"+
                                ",showLabel:{4},label:{5}",
                                GetJsonString(CssClass), GetJsonString(ButtonCssClass),
                                GetJsonString(IconCssClass),
                                Enum.GetName(typeof(IconPositionEnum), IconPosition),
                                ShowText.ToString().ToLower(), GetJsonString(EscapeInvalidJavascriptChars(LabelText)));
        }
		#endregion

	}
}
