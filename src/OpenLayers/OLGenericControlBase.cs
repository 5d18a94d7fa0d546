/*
 * Common option and event building for the generic map controls, which are hidden from the
 * designer toolbox. GetOptionsJS and GetClientEventHandlers each build a comma-separated member
 * list for a JavaScript object literal, which subclasses wrap in braces. Render only checks that
 * ID is set, so subclasses call it before producing their own script.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace Talbenor.Web.UI.OpenLayers
{
    [ToolboxItem(false)]
    public class OLGenericControlBase : OLControlBase
    {
        public string title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        /// <summary>
        /// Options is inserted verbatim into the option list, so it must already be valid object
        /// members such as "autoActivate: true".
        /// </summary>
        public string Options
        {
            get { return m_options; }
            set { m_options = value; }
        }

        public string ClientControlActivated
	    {
		    get { return m_clientControlActivated;}
		    set { m_clientControlActivated = value;}
	    }


        public string ClientControlDeactivated
        {
            get { return m_clientControlDeactivated; }
            set { m_clientControlDeactivated = value; }
        }

        /// <summary>
        /// Example: activated "onA" and deactivated "onD" give "activate: onA,deactivate: onD".
        /// With neither set, the result is empty and callers skip events.on.
        /// </summary>
        protected virtual string GetClientEventHandlers()
        {
            StringBuilder options = new StringBuilder();

            if (!string.IsNullOrEmpty(m_clientControlActivated))
            {
                options.AppendFormat("activate: {0},", m_clientControlActivated);
            }
    
            if (!string.IsNullOrEmpty(m_clientControlDeactivated))
            {
                options.AppendFormat("deactivate: {0},", m_clientControlDeactivated);
            }

            // Each entry ends in a comma, so the last comma is dropped to keep the object literal
            // valid.
            if (options.Length > 0 && options[options.Length - 1] == ',')
            {
                options.Remove(options.Length - 1, 1);
            }

            return options.ToString();
        }

        protected virtual string GetOptionsJS()
        {
            StringBuilder options = new StringBuilder();

            if (!string.IsNullOrEmpty(ID))
            {
                options.AppendFormat("id:'{0}',", this.ID);
            }

            if (!string.IsNullOrEmpty(m_title))
            {
                options.AppendFormat("title:'{0}',", title);
            }

            if (!string.IsNullOrEmpty(m_options))
            {
                options.AppendFormat("{0},", Options);
            }

            if (!string.IsNullOrEmpty(CssClass))
            {
                // CssClass becomes the OpenLayers displayClass option.
                options.AppendFormat("displayClass: '{0}',", CssClass);
            }
  
            if (options.Length > 0 && options[options.Length - 1] == ',')
            {
                options.Remove(options.Length - 1, 1);
            }

            return options.ToString();
        }

        /// <summary>
        /// this method generates the javascript that defines the control
        /// </summary>
        /// <param name="mapID"></param>
        /// <returns></returns>
        public override string Render(string mapID)
        {
            // Subclasses rely on this check; they discard the empty return value.
            if (string.IsNullOrEmpty(this.ID))
                throw new ArgumentException("Id cannot be null or empty", "ID");

            return "";
        }

        private string m_title;
        private string m_options;
        private string m_clientControlActivated;
        private string m_clientControlDeactivated;
    }
}
