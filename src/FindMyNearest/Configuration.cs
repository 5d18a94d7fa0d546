/*
 * Reads a custom XML configuration section into a QueryConfiguration that holds map icon
 * definitions, query dropdown items, comparison operators, display settings and drawing styles.
 * The .NET configuration system calls SQConfigHandler.Create with the section node. Create walks
 * the child elements in order, builds ImageInfo, ListItem and OperatorListItem objects from them,
 * and passes the drawingstyles node to DrawingStyles. ImageInfo can also write its values as a
 * JavaScript object literal or as an OpenLayers.Icon constructor string for client script. The
 * handler's icon parsing throws on a missing or non-numeric attribute, while the XML constructors
 * of ImageInfo and OperatorListItem skip such attributes and keep their defaults.
 */
using System;
using System.Configuration;
using System.Xml;
using System.Collections.Generic;
using Talbenor.Configuration;
namespace Talbenor.Web.UI.FindMyNearest
{
	/// <summary>
	/// Describes a marker image: its file, its pixel size, and the offset that anchors it on the
	/// map point.
	/// </summary>
	[Serializable]
	public class ImageInfo
	{
        public ImageInfo(string fileName, int width, int height, int offsetX, int offsetY)
        {
            FileName = fileName;
            Width = width;
            Height = height;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public ImageInfo(Configuration.ConfigurationDataSet.IconsRow dataRow)
        {
            FileName = dataRow.IconFile;
            Width = dataRow.IconWidth;
            Height = dataRow.IconHeight;
            OffsetX = dataRow.OffsetX;
            OffsetY = dataRow.OffsetY;
        }
		/// <summary>
		/// Each attribute is optional. A missing attribute, or one that does not parse as an int,
		/// leaves the property at its default: null for FileName and 0 for the numbers. For
		/// example, height="abc" leaves Height at 0.
		/// </summary>
		public ImageInfo(XmlNode imageNode)
		{
			XmlAttribute att = null;
			
			att = imageNode.Attributes["file"];
			if (att != null)
				this.FileName = att.Value;
			att = imageNode.Attributes["height"];
			int num;
			if (att!=null) 
			{
				if (int.TryParse(att.Value, out num))
				{
					Height = num;
				}
			}
			att = imageNode.Attributes["width"];
			if (att!=null) 
			{
				if (int.TryParse(att.Value, out num))
				{
					Width = num;
				}	
			}
			att = imageNode.Attributes["offsetx"];
			if (att!=null)
			{
				if (int.TryParse(att.Value, out num))
				{
					OffsetX = num;
				}	
			}
			att = imageNode.Attributes["offsety"];
			if (att!=null)
			{
				if (int.TryParse(att.Value, out num))
				{
					OffsetY = num;
				}	
			}
			
		}
		
		/// <summary>
		/// Doubled braces are escapes that produce literal braces in string.Format. Height is
		/// written before width here. For example, a.png at 20x30 with offsets -10,-30 gives "{
		/// file:'a.png', height:30, width:20, offsetx:-10, offsety:-30 }".
		/// </summary>
		public string ToJSON()
		{
			return string.Format(
				"{{ file:'{0}', height:{1}, width:{2}, offsetx:{3}, offsety:{4} }}",
				FileName,Height,Width,OffsetX,OffsetY
				);

		}
	
		/// <summary>
		/// Width comes before Height here, in the order OpenLayers.Size takes them, and the two
		/// offsets become the OpenLayers.Pixel anchor.
		/// </summary>
		public string GetIconJSON()
		{
			return string.Format(
				"new OpenLayers.Icon('{0}',new OpenLayers.Size({1},{2}),new OpenLayers.Pixel({3},{4}))",
				FileName,Width,Height,OffsetX,OffsetY
				);
		}
		
		public string FileName{get; set;}
		public int Width{get;set;}
		public int Height{get;set;}
		public int OffsetX{get;set;}
		public int OffsetY{get;set;}
	}

	#region " Section Handler "
	public class SQConfigHandler : IConfigurationSectionHandler
	{
		public object Create(object parent, object configContext, System.Xml.XmlNode section)
		{
			
			// search for icons
            XmlNodeList listOfIcons = section.SelectNodes("icon");
			QueryConfiguration conf = new QueryConfiguration();

            Dictionary<string,ImageInfo> icons = new Dictionary<string,ImageInfo>();
            if (listOfIcons != null && listOfIcons.Count > 0)
			{
				foreach (XmlNode icon in listOfIcons)
				{
                    // Every icon element must have overlay, file, width, height, offsetx and
                    // offsety. A missing attribute throws NullReferenceException and a non-numeric
                    // value makes int.Parse throw FormatException. A repeated overlay name makes
                    // Dictionary.Add throw ArgumentException. Any of these stops the whole section
                    // from loading.
                    icons.Add(icon.Attributes["overlay"].Value, new ImageInfo(icon.Attributes["file"].Value,
                        int.Parse(icon.Attributes["width"].Value),
                        int.Parse(icon.Attributes["height"].Value),
                        int.Parse(icon.Attributes["offsetx"].Value),
                        int.Parse(icon.Attributes["offsety"].Value)));
				}
			}
            // Icons is assigned even when there are no icon elements, so callers get an empty
            // dictionary, not null.
            conf.Icons = icons;
	
			// search for queries
			XmlNodeList queries = section.SelectNodes("queries/query");
			if (queries != null && queries.Count > 0)
			{
				// The array is sized to the number of query nodes and filled in document order.
				// When there are no queries, QueryItems stays null.
				conf.QueryItems = new System.Web.UI.WebControls.ListItem[queries.Count];
				for(int i=0;i<queries.Count;i++)
				{
					XmlNode query = queries[i];
					
					// The text and value attributes are required; a missing one throws
					// NullReferenceException.
					string text = query.Attributes["text"].Value;
					string val = query.Attributes["value"].Value;
					bool selected = false;
					XmlAttribute att = query.Attributes["selected"];
					if (att!=null)
						selected = bool.Parse(att.Value);
	
					conf.QueryItems[i] = new System.Web.UI.WebControls.ListItem(text,val);
					conf.QueryItems[i].Selected = selected;
				}
			}

			// search for operators
            XmlNodeList operators = section.SelectNodes("operators/operator");
			if (operators != null && operators.Count > 0)
			{
                // When there are no operator elements, Operators stays null.
                conf.Operators = new OperatorListItem[operators.Count];
                for (int i = 0; i < operators.Count; i++)
                {                    
                    conf.Operators[i] = new OperatorListItem(operators[i]);
                }
			}

			XmlAttribute showAttributeAtt = section.Attributes["showAttribute"];
			// ShowAttribute defaults to true only when the attribute is absent. When it is present
			// but unparseable, TryParse leaves showAtt false, so the setting becomes false.
			conf.ShowAttribute = true;
			if (showAttributeAtt != null)
			{
				bool showAtt = false;
				bool.TryParse(showAttributeAtt.Value, out showAtt);
				conf.ShowAttribute = showAtt;
			}

			// MaxValues is -1 when the attribute is absent or is not an integer. For example,
			// maxValues="50" gives 50 and maxValues="many" gives -1.
			XmlAttribute maxValuesAtt = section.Attributes["maxValues"];
			if (maxValuesAtt == null)
				conf.MaxValues = -1;
			else
			{
				int maxValues = 0;
				if (!int.TryParse(maxValuesAtt.Value, out maxValues))
					maxValues = -1;
				conf.MaxValues = maxValues;
			}

			// Drawing Styles
			XmlNode drawingStyleNode = section.SelectSingleNode("drawingstyles");
			// drawingStyleNode is null when there is no drawingstyles element, and it is passed to
			// DrawingStyles unchanged.
			conf.DrawingStyles = new DrawingStyles(drawingStyleNode);
			
			return conf;                                                     
		}
	}
	#endregion

	#region" Bean "
	/// <summary>
	/// Holds the values that SQConfigHandler.Create fills in. Create sets Icons but never sets the
	/// single Icon property.
	/// </summary>
	public class QueryConfiguration
	{
		private ImageInfo m_Icon;
        private System.Collections.Generic.Dictionary<string, ImageInfo> m_Icons;
		private System.Web.UI.WebControls.ListItem[] m_queryItems;
        private OperatorListItem[] m_operators;
        /// <summary>
        /// Starts false, but Create always sets it: true by default and otherwise the parsed value.
        /// </summary>
        private bool m_showAttribute = false;
		private DrawingStyles m_drawingStyles = null;

		public QueryConfiguration()
		{}
		
		public ImageInfo Icon
		{
			get{ return m_Icon;}
			set{ m_Icon = value;}
		}

		public System.Web.UI.WebControls.ListItem[] QueryItems
		{
			get{return m_queryItems;}
			set{m_queryItems = value;}
		}

        public OperatorListItem[] Operators
        {
            get { return m_operators; }
            set { m_operators = value; }
        }

        public Dictionary<string, ImageInfo> Icons
        {
            get { return m_Icons; }
            set { m_Icons = value; }
        }

		public int MaxValues
		{
			get { return m_maxValues; }
			set { m_maxValues = value; }
		}

		public bool ShowAttribute
		{
			get { return m_showAttribute ; }
			set { m_showAttribute = value; }
		}

		public DrawingStyles DrawingStyles
		{
			get {return m_drawingStyles;}
			set {m_drawingStyles = value;}
		}

        /// <summary>
        /// Stays 0 until it is set. Create sets it on both of its branches.
        /// </summary>
        int m_maxValues;
    }

    
    /// <summary>
    /// One comparison operator, with flags that say which value types it applies to and resource
    /// keys for each type. Text is only ever set through its setter, since the constructor does not
    /// read it.
    /// </summary>
    public class OperatorListItem
    {
        private string m_text;
        public string Text
        {
            get { return m_text; }
            set { m_text = value; }
        }
        private string m_value;
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }
        private string m_booleanResourceKey;
        public string BooleanResourceKey
        {
            get { return m_booleanResourceKey; }   
            set { m_booleanResourceKey = value; }
        }
        private string m_stringResourceKey;
        public string StringResourceKey
        {
            get { return m_stringResourceKey; }
            set { m_stringResourceKey = value; }
        }
        private string m_dateResourceKey;
        public string DateResourceKey
        {
            get { return m_dateResourceKey; }
            set { m_dateResourceKey = value; }
        }
        private bool m_canBeUsedForDates;
        public bool CanBeUsedForDates
        {
            get { return m_canBeUsedForDates; }
            set { m_canBeUsedForDates = value; }
        }
        private bool m_canBeUsedForStrings;
        public bool CanBeUsedForStrings
        {
            get { return m_canBeUsedForStrings; }
            set { m_canBeUsedForStrings = value; }
        }
        private bool m_canBeUsedForBooleans;
        public bool CanBeUsedForBooleans
        {
            get { return m_canBeUsedForBooleans; }
            set { m_canBeUsedForBooleans = value; }
        }
        private string m_resourcekey;
        public string ResourceKey
        {
            get { return m_resourcekey; }
            set { m_resourcekey = value; }
        }

        /// <summary>
        /// Each attribute is optional, so a missing one leaves its field null or false. Note that
        /// the date resource key is read from the attribute named dateresoursestring.
        /// </summary>
        public OperatorListItem(XmlNode Operator)
        {
            XmlAttribute att = Operator.Attributes["value"];
            if (att != null)
                this.m_value = att.Value;

            att = Operator.Attributes["resourcekey"];
            if (att != null)
               this.m_resourcekey = att.Value;
            att = Operator.Attributes["dateresoursestring"];
            if (att != null)
               this.m_dateResourceKey = att.Value;
            att = Operator.Attributes["stringresourcekey"];
            if (att != null)
               this.m_stringResourceKey = att.Value;
            att = Operator.Attributes["booleanresourcekey"];
            if (att != null)
                this.m_booleanResourceKey = att.Value;
            att = Operator.Attributes["canbeusedforboolean"];
            // The boolean flag reads canbeusedforboolean, which is singular, unlike the other two
            // flags. bool.TryParse writes false to its out field when parsing fails, so an invalid
            // value leaves the flag false.
            if (att != null)
                bool.TryParse(att.Value, out this.m_canBeUsedForBooleans);
            att = Operator.Attributes["canbeusedforstrings"];
            if (att != null)
                bool.TryParse(att.Value, out this.m_canBeUsedForStrings);
            att = Operator.Attributes["canbeusedfordates"];
            if (att != null)
                bool.TryParse(att.Value, out this.m_canBeUsedForDates);
        }
    }
	#endregion

}
