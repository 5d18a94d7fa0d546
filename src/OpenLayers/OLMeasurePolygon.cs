using System.ComponentModel;
using System.Web.UI;

namespace Talbenor.Web.UI.OpenLayers
{
	/// <summary>
	/// This class is used for the polygon measurement control. The control display a popup box that indicates 
	/// the current area of the polygon being measured.
	/// </summary>
        [ToolboxData("<{0}:OLMeasurePolygon runat=server></{0}:OLMeasurePolygon>")]
        [ToolboxItem(true)]
        public class OLMeasurePolygon : OLMeasureBase
	{
		/// <summary>
		/// The contructor. Passes the Polygon JavaScript handler to the base.
		/// </summary>
		public OLMeasurePolygon() : base("OpenLayers.Handler.Polygon")
		{}
	}
}
