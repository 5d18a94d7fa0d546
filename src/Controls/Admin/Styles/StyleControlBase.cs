/*
 * Lays out the frame shared by the drawing style editors. CreateChildControls adds a title div
 * holding the ControlTitle text, then a content div that subclasses fill through ContentContainer
 * after calling the base. AddPickerContainer builds a left and right picker row closed by a
 * spacer. OnPreRender emits jQuery, jQuery UI and JSON script references for a visible control,
 * plus minified bundles when debugging is off. The CSS class properties are read while the
 * containers are created, so they take effect only when set before CreateChildControls.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Talbenor.Web.UI.Controls.Admin.Styles
{
    /// <summary>
    /// Base class which can be used by all drawing style controls.
    /// </summary>
    public class StyleControlBase : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// Created in CreateChildControls and null until then.
        /// </summary>
        private HtmlGenericControl m_titleContainer;
        private HtmlGenericControl m_contentContainer;
        
        /// <summary>
        /// Filled by subclasses from stored settings; StyleControl writes it into its config
        /// literal as styleMapId.
        /// </summary>
        private int m_styleMapId;
        
        private string m_controlTitle;
        private string m_titleContainerCssClass;
        private string m_titleSubContainerCssClass;
        private string m_contentContainerCssClass;
        private string m_pickerLeftCssClass;
        private string m_pickerRightCssClass;
        private string m_styleContainerCssClass;

        public StyleControlBase()
            : base()
        {
        }

        /// <summary>
        /// Writes only the child controls, with no wrapping tag.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            RenderChildren(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // A hidden control emits no script references.
            if (this.Visible)
            {
                // ADD REFERENCES TO REQUIRED SCRIPT FILES
                // REQUIRES PATH TRANSLATION SO USE METHODS DEFINED IN COLLECTION CLASS
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
                EmitJavascriptFrom("json2Mini.js", "Talbenor.Web.UI.Script.json2.json2Mini.js");
                // The minified bundles are added only when the application is not running with
                // debugging enabled.
                if (!System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    EmitJavascriptFrom("Talbenor.JQueryMini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Talbenor.JQueryMini.js");
                    EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
                }
            }

        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            m_titleContainer = new HtmlGenericControl("div");
            m_titleContainer.ID = "StyleTitleContainer";
            // Class values are read at this point, so setting TitleContainerCssClass afterwards
            // does not change the rendered div.
            m_titleContainer.Attributes.Add("class", m_titleContainerCssClass);
            this.Controls.Add(m_titleContainer);

            HtmlGenericControl titleSubContainer = new HtmlGenericControl("div");
            titleSubContainer.Attributes.Add("class", m_titleSubContainerCssClass );
            m_titleContainer.Controls.Add(titleSubContainer);

            Literal controlTitle = new Literal();
            controlTitle.Text = m_controlTitle;
            titleSubContainer.Controls.Add(controlTitle);

            m_contentContainer = new HtmlGenericControl("div");
            m_contentContainer.ID = "StyleContentContainer";
            m_contentContainer.Attributes.Add("class", m_contentContainerCssClass);
            // The title div is added first, so it always renders before the content div that
            // subclasses add into.
            this.Controls.Add(m_contentContainer);
        }

        /// <summary>
        /// Adds a div with ID pickerName and class containerCssClass to parentControl, holding a
        /// left div, a right div and a spacer div, in that order. Either control may be null, which
        /// leaves its div empty; the left and right divs take PickerLeftCssClass and
        /// PickerRightCssClass as they stand at the time of the call.
        /// </summary>
        public void AddPickerContainer(Control parentControl, String containerCssClass, Control leftControl, Control rightControl, String pickerName)
        {
            HtmlGenericControl pickerContainer = new HtmlGenericControl("div");
            pickerContainer.ID = pickerName;
            pickerContainer.Attributes.Add("class", containerCssClass);
            parentControl.Controls.Add(pickerContainer);

            HtmlGenericControl pickerContainerLeft = new HtmlGenericControl("div");
            pickerContainerLeft.Attributes.Add("class", m_pickerLeftCssClass);
            pickerContainer.Controls.Add(pickerContainerLeft);

            if (leftControl != null)
            {
                // add the left control to the container
                pickerContainerLeft.Controls.Add(leftControl);
            }

            HtmlGenericControl pickerContainerRight = new HtmlGenericControl("div");
            pickerContainerRight.Attributes.Add("class", m_pickerRightCssClass);
            pickerContainer.Controls.Add(pickerContainerRight);

            if (rightControl != null)
            {
                // add the right control to the container
                pickerContainerRight.Controls.Add(rightControl);
            }

            //ADD SPACER TO FLOAT CONTENTS IN PICKER - CLEARS LEFT AND RIGHT FLOATS
            HtmlGenericControl spacer = new HtmlGenericControl("div");
            spacer.Attributes.Add("class", "spacer");
            pickerContainer.Controls.Add(spacer);
        }

        /// <summary>
        /// Null until CreateChildControls has run; the setter only replaces the field that
        /// subclasses add into, not the div already in Controls.
        /// </summary>
        public HtmlGenericControl ContentContainer
        {
            get
            {
                return m_contentContainer;
            }

            set
            {
                m_contentContainer = value;
            }
        }

        public string ControlTitle
        {
            get
            {
                return m_controlTitle;
            }

            set
            {
                m_controlTitle = value;
            }
        }

        public string TitleContainerCssClass
        {
            get
            {
                return m_titleContainerCssClass;
            }

            set
            {
                m_titleContainerCssClass = value;
            }
        }

        public string TitleSubContainerCssClass
        {
            get
            {
                return m_titleSubContainerCssClass;
            }

            set
            {
                m_titleSubContainerCssClass = value;
            }
        }

        public string ContentContainerCssClass
        {
            get
            {
                return m_contentContainerCssClass;
            }

            set
            {
                m_contentContainerCssClass = value;
            }
        }

        public int StyleMapId
        {
            get
            {
                return m_styleMapId;
            }

            set
            {
                m_styleMapId = value;
            }
        }

        public string PickerLeftCssClass
        {
            get
            {
                return m_pickerLeftCssClass;
            }

            set
            {
                m_pickerLeftCssClass = value;
            }
        }

		public string PickerRightCssClass
        {
            get
            {
                return m_pickerRightCssClass;
            }

            set
            {
                m_pickerRightCssClass = value;
            }
        }

        public string StyleContainerCssClass
        {
            get
            {
                return m_styleContainerCssClass;
            }

            set
            {
                m_styleContainerCssClass = value;
            }
        }
    }
}
