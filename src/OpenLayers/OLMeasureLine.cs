using System.ComponentModel;
using System.Web.UI;

namespace Talbenor.Web.UI.OpenLayers
{   
	/// <summary>
	/// This class is used for the line measurement control. The control display a popup box that indicates 
	/// the current length of the line being measured.
	/// </summary>
        [ToolboxData("<{0}:OLMeasureLine runat=server></{0}:OLMeasureLine>")]
        [ToolboxItem(true)]
        public class OLMeasureLine : OLMeasureBase
	{
		/// <summary>
		/// The contructor. Passes the Path JavaScript handler to the base.
		/// </summary>
		public OLMeasureLine() : base("OpenLayers.Handler.Path")
		{}
	}
}
