/*
 * Base for label sets that read localised strings. A subclass supplies ResourcePrefix, and GetText
 * looks up prefix plus labelId under ResourceBase, then escapes the result for JavaScript.
 */
using System.Web;
using Talbenor.Web.UI.Common.Interfaces;
using Newtonsoft.Json;
using System.Web.UI;
using Talbenor.Web.UI.Util;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.Controls
{
	public abstract class LabelBase : IControlLabel
	{
		[JsonIgnore]
		public abstract string ResourcePrefix { get; }
		
		[JsonIgnore]
		public virtual string ResourceBase { get { return "Talbenor.Web.Resources"; } }

		/// <summary>
		/// With ResourcePrefix "Btn_", GetText("Zoom") reads the key "Btn_Zoom" from ResourceBase.
		/// </summary>
		public string GetText( string labelId )
		{
			return Utilities.EscapeInvalidJavascriptChars(Utilities.GetResourceString(ResourceBase, ResourcePrefix + labelId));
		}

		public string GetText( string labelId, string defaultValue)
		{
			return Utilities.EscapeInvalidJavascriptChars(Utilities.GetResourceString(ResourceBase, ResourcePrefix + labelId, defaultValue));
		}
	}
}
