/*
 * Supplies the design-surface markup for a Map control: GetDesignTimeHtml casts the designed
 * component to Map and writes one bordered div carrying its ID and CssClass. The private helpers
 * convert colours to web strings and build handler entries for an XML configuration document.
 */
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.Design;
using System.IO;
using System.Xml;
using Talbenor.Web.UI.OpenLayers;

namespace Talbenor.Web.UI
{
    class MapDesigner : System.Web.UI.Design.ControlDesigner  
    {    
        public MapDesigner() 
        {
        }
     
        public override void Initialize(IComponent component) 
        {
            base.Initialize(component);    
        }
    
        public override string GetDesignTimeHtml() 
        {
            // The cast throws InvalidCastException if this designer is attached to anything other
            // than a Map.
            Map myMap = (Map)this.Component;
            
            StringWriter sw = new StringWriter();
            
            HtmlTextWriter writer = new HtmlTextWriter(sw);

            // Height and width of 100% make the placeholder fill whatever area the designer gives
            // the control.
            writer.Write("<div id=\"" + myMap.ID + "\"class=\"" + myMap.CssClass + "\" style=\"height:100%;width:100%;border: solid 1px black\">" + "</div>");

            return sw.ToString();
        }

        private string ColorToWebColorString( System.Drawing.Color theColour)
        {
            string strWebColour = null;

            // An unnamed colour's Name is its ARGB hex, e.g. "ff336699", so dropping the first two
            // characters removes alpha and yields "#336699".
            if (theColour.IsNamedColor)
                strWebColour = theColour.Name;
            else
                strWebColour = "#" + theColour.Name.Substring(2);
            
            return strWebColour;
        }

        private void AddHTTPHandlerSectionToConfig()
        { 
        }

        private void AddHTTPHandler(XmlNode Parent, XmlDocument doc)
        {
            // Builds <add verb path type/> under Parent; doc must own Parent, since XmlDocument
            // rejects appending nodes created by another document.
            XmlNode node = doc.CreateElement("add");

            XmlAttribute attr = doc.CreateAttribute("verb");            
            attr.Value = "GET";
            node.Attributes.Append( attr );

            attr = doc.CreateAttribute("path");            
            attr.Value = "TalbenorImageService.axd";
            node.Attributes.Append( attr );

            attr = doc.CreateAttribute("type");
            attr.Value = "Talbenor.WebControls.MapHTTPHandler,Talbenor.WebControls";
            node.Attributes.Append(attr);

            Parent.AppendChild(node);

        }
    }
}
