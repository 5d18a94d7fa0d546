using System;
using System.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;
using System.Reflection;

namespace Talbenor.Web.UI.Controls.Menu
{
    /// <summary>
    /// holds information about a single menu item
    /// </summary>
    public class MenuItemConfiguration
    {
        /// <summary>
        /// the config xmlNode
        /// </summary>
        private XmlNode m_configNode;

        /// <summary>
        /// the menu text
        /// </summary>
        private string m_text;

        /// <summary>
        /// the menu id
        /// </summary>
        private string m_id;

        /// <summary>
        /// the menu class
        /// </summary>
        private string m_class;

        /// <summary>
        /// no args constructor
        /// </summary>
        public MenuItemConfiguration()
        {
        }

        /// <summary>
        /// constructor that parses node from config xmlNode
        /// </summary>
        /// <param name="menuItemConfig"></param>
        public MenuItemConfiguration(XmlNode menuItemConfig)
        {
            // The id, text and class attributes are all required and must be non-empty; a missing
            // or empty one stops configuration loading with the offending node attached to the
            // error.
            XmlAttribute idAttribute = menuItemConfig.Attributes["id"];
            if (idAttribute == null) throw new ConfigurationErrorsException("id attribute is missinig", menuItemConfig);
            
            string id = idAttribute.Value;
            if (string.IsNullOrEmpty(id)) throw new ConfigurationErrorsException("id attribute is empty", menuItemConfig);
            m_id = id;

            // The text is checked only after the id, so a node missing both reports the id first.
            XmlAttribute textAttribute = menuItemConfig.Attributes["text"];
            if (textAttribute == null) throw new ConfigurationErrorsException("text attribute is missinig", menuItemConfig);

            string text = textAttribute.Value;
            if (string.IsNullOrEmpty(text)) throw new ConfigurationErrorsException("text attribute is empty", menuItemConfig);
            m_text = text;

            // The class value is resolved later by GetMenuItem, so this check only proves it is
            // non-empty, not that the type exists.
            XmlAttribute classAttribute = menuItemConfig.Attributes["class"];
            if (classAttribute == null) throw new ConfigurationErrorsException("class attribute is missinig", menuItemConfig);

            string menuClass = classAttribute.Value;
            if (string.IsNullOrEmpty(menuClass)) throw new ConfigurationErrorsException("class attribute is empty", menuItemConfig);
            m_class = menuClass;

            // The node itself is kept so that GetMenuItem can pass the whole element, including
            // any extra attributes or children, to the menu item constructor.
            m_configNode = menuItemConfig;
        }

        /// <summary>
        /// gets or sets the menu text
        /// </summary>
        public string Text
        {
            get
            {
                return m_text;
            }

            set
            {
                m_text = value;
            }
        }

        /// <summary>
        /// gets sets the id
        /// </summary>
        public string Id
        {
            get
            {
                return m_id;
            }

            set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// gets or sets the menu class
        /// </summary>
        public string MenuClass
        {
            get
            {
                return m_class;
            }

            set
            {
                m_class = value;
            }
        }

        /// <summary>
        /// invoke the constructor of m_class that takes an XmlNode parameter
        /// and return the instance as a MenuItem
        /// </summary>
        /// <returns></returns>
        public MenuItem GetMenuItem()
        {
            // Type.GetType resolves an assembly-qualified name, or a bare name only from the
            // calling assembly or mscorlib; any other unresolved name returns null.
            Type t = Type.GetType(m_class);
            // The target type must expose a public constructor taking exactly one XmlNode.
            ConstructorInfo ci = t.GetConstructor(new Type[] {typeof(XmlNode)});
            if (ci == null) throw new System.Exception(string.Format("{0} does not have a constructor that accepts an XmlNode", m_class));

            // The "as" cast returns null rather than throwing when the constructed object is not a
            // MenuItem, which the next check turns into an error.
            MenuItem menuItem = ci.Invoke(new object[] { m_configNode }) as MenuItem;
            if (menuItem == null) throw new System.Exception(string.Format("{0} does not inherit MenuItem", m_class));

            return menuItem;
        }
    }
}
