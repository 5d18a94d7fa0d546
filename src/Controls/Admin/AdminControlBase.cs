using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// Base Control for Admin Controls
    /// </summary>
    public class AdminControlBase : ControlBase
    {
        #region private members

        //messages and resources
        private string m_updateSuccessText;
        private string m_addSuccessText;
        private string m_addFailedText;
        private string m_updateFailedText;
        private string m_removeSuccessText;
        private string m_removeFailedText;
        private string m_loadingText;
        private string m_updatingText;
        private string m_addingText;
        private string m_removingText;
        //container for the javascript control
        private HtmlGenericControl m_contents;
        //class for the javascript control for this control
        private string m_controlClass;
        private string m_mapName;
        private Label m_instructionLabel;
        //button texts shared by all subclasses
        private string m_editButtonText;
        private string m_deleteButtonText;
        private string m_updateButtonText;
        private string m_addButtonText;
        private string m_cancelButtonText;
        #endregion // private members

        #region properties

        /// <summary>
        /// property to say wether this control will allow its parent to be rendered
        /// on a prerender of the dialog
        /// </summary>
        public bool AllowParentToRender { get; set; }

        /// <summary>
        /// a collection of all relative paths for scripts (contains both scripts for debug and non debug)
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> m_controlScriptCollection = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// a collection of scripts that should be included if not in debug mode, note to save time this should be the maxified
        /// versions
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> m_nonDebugScriptCollection = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// the prefix of all javascript classes (should be mirooring js namespaces)
        /// </summary>
        private string m_idPrefix = "Talbenor.UI.Admin.";
        #endregion // properties

        #region constructors/destructors

        /// <summary>
        /// Builds the container div and the instruction label, then resolves the default message
        /// texts. This runs before any markup property is applied, so values set later replace the
        /// texts resolved here.
        /// </summary>
        public AdminControlBase()
        {
            m_mapName = Talbenor.Configuration.ConfigurationManager.GetDefaultMapName();
            AllowParentToRender = false;
            //the container for the javascript controls and instructions
            m_contents = new HtmlGenericControl("div")
            {
                ID = "container"
            };
            // base.Controls is required here. The Controls override returns m_contents.Controls,
            // so Controls.Add would try to add the container to itself.
            base.Controls.Add(m_contents);

            //add an instruction control above all other controls
            m_instructionLabel = new Label()
            {
                ID = "instructionLabel"
            };
            m_instructionLabel.Attributes.Add("class", "instructionLabel");
            HtmlGenericControl container = new HtmlGenericControl("div");
            container.ID = "instructionLabelContainer";
            container.Controls.Add(m_instructionLabel);
            // The instruction label is the container's first child, so it always renders above the
            // controls that subclasses add later.
            m_contents.Controls.Add(container);

            // At this point the message properties are still unset, so each text comes from the
            // resource entry or its default.
            m_loadingText = GetTextFromResources(LoadingText, "LayersAdmin_Loading_Text", "Loading");
            m_updatingText = GetTextFromResources(UpdatingText, "LayersAdmin_Updating_Text", "Updating");
            m_addingText = GetTextFromResources(AddingText, "LayersAdmin_Adding_Text", "Adding");
            m_removingText = GetTextFromResources(RemovingText, "LayersAdmin_Removing_Text", "Removing");

            m_updateSuccessText = GetTextFromResources(UpdateSuccessText, "LayersAdmin_Update_Success_Text", "update successful");
            m_updateFailedText = GetTextFromResources(UpdateFailedText, "LayersAdmin_Update_Failed_Text", "update failed");
            m_addSuccessText = GetTextFromResources(AddSuccessText, "LayersAdmin_Add_Success_Text", "add successful");
            m_addFailedText = GetTextFromResources(AddFailedText, "LayersAdmin_Add_Failed_Text", "add failed");
            m_removeSuccessText = GetTextFromResources(RemoveSuccessText, "LayersAdmin_Remove_Success_Text", "remove successful");
            m_removeFailedText = GetTextFromResources(RemoveFailedText, "LayersAdmin_Remove_Failed_Text", "remove failed");
        }
        #endregion //constructors/destructors

        #region methods

        /// <summary>
        /// A function to get the contructor of the control for javascript
        /// </summary>
        /// <returns>a string with the contructor of the javascript control</returns>
        public virtual string GetJSObject()
        {
            // The doubled braces produce literal braces. For example, with ID "AddLayer" and class
            // "C" the result is "Talbenor.UI.Admin.AddLayer = new C({ id:'AddLayer', ... } );".
            return string.Format("{0}{1} = new {2}({{ {3} }} );", m_idPrefix, ID, m_controlClass, GetConfig());
        }

        /// <summary>
        /// a tidyer way of getting the JSON string handling escapes and quotes.
        /// </summary>
        /// <returns>the JSON representation of this control, all data passed from C# to Javascript is either passed as a JSON object
        /// or a JSON array of objects</returns>
        public virtual string GetConfig()
        {
            // Returns the body of a JavaScript object literal without braces, ending in the button
            // texts. Subclasses that append to it must add a leading comma. Each message is
            // escaped for JavaScript and then quoted as JSON.
            return string.Format("id:'{0}', parentControl:'{1}', updateSuccessMessage: {2}, loadingText: {3}, updateFailedMessage: {4}, addSuccessMessage:{5}, addFailedMessage:{6}, removeSuccessMessage:{7},removeFailedMessage:{8}, addingText:{9}, updatingText:{10}, removingText:{11}, {12}",
                this.ID,
                this.ClientID,
                GetJsonString(EscapeInvalidJavascriptChars(UpdateSuccessText)),
                GetJsonString(EscapeInvalidJavascriptChars(LoadingText)),
                GetJsonString(EscapeInvalidJavascriptChars(UpdateFailedText)),
                GetJsonString(EscapeInvalidJavascriptChars(AddSuccessText)),
                GetJsonString(EscapeInvalidJavascriptChars(AddFailedText)),
                GetJsonString(EscapeInvalidJavascriptChars(RemoveSuccessText)),
                GetJsonString(EscapeInvalidJavascriptChars(RemoveFailedText)),
                GetJsonString(EscapeInvalidJavascriptChars(AddingText)),
                GetJsonString(EscapeInvalidJavascriptChars(UpdatingText)),
                GetJsonString(EscapeInvalidJavascriptChars(RemovingText)),
                GetButtonTextJS());
        }

        /// <summary>
        /// The button texts are resolved when this is called, so values set after construction are
        /// used. The key "removeButtonText" takes its value from DeleteButtonText.
        /// </summary>
        public virtual string GetButtonTextJS()
        {
            return string.Format("addButtonText: {0}, editButtonText:{1}, removeButtonText: {2}, updateButtonText:{3}, cancelButtonText: {4}",
            GetText(m_addButtonText, "LayersAdmin_GenericButtons_AddButton_Text", "Add"),
            GetText(m_editButtonText, "LayersAdmin_GenericButtons_EditButton_Text", "Edit"),
            GetText(m_deleteButtonText, "LayersAdmin_GenericButtons_RemoveButton_Text", "Remove"),
            GetText(m_updateButtonText, "LayersAdmin_GenericButtons_UpdateButton_Text", "Update"),
            GetText(m_cancelButtonText, "LayersAdmin_GenericButtons_CancelButton_Text", "Cancel"));
        }

        /// <summary>
        /// Resolves the text, escapes it for JavaScript and quotes it, so the result can go
        /// straight into the config.
        /// </summary>
        public virtual string GetText(string originalValue, string resourceId, string defaultValue)
        {
            return GetJsonString(EscapeInvalidJavascriptChars(GetTextFromResources(originalValue, resourceId, defaultValue)));
        }

        /// <summary>
        /// A prerender helper to link the javascript controls in if this control isn't going to call ToJSOBject
        /// from another control
        /// </summary>
        /// <param name="e">the event arguments (ignored)</param>
        protected override void OnPreRender(EventArgs e)
        {
            // Emits nothing when the control is hidden or unlicensed, matching Render, which also
            // outputs nothing in that case.
            base.OnPreRender(e);
            if (Visible && IsLicenced())
            {
                EmitJavascriptFrom("JQuery.js", "Talbenor.Web.UI.Script.jquery.jquery.min.js");
                EmitJavascriptFrom("jquery-ui-min.js", "Talbenor.Web.UI.Script.jquery.jquery-ui-min.js");
                EmitJavascriptFrom("json2Mini.js", "Talbenor.Web.UI.Script.json2.json2Mini.js");
                
                // In debug mode each script is emitted separately, including every entry in
                // ControlScriptCollection. Otherwise only the bundled admin script and
                // NonDebugScriptCollection are used, so a script a subclass needs outside debug
                // mode must be listed in NonDebugScriptCollection too.
                if (System.Web.HttpContext.Current.IsDebuggingEnabled)
                {
                    //add the open layers scripts
                    EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.debug.js");
                    //add the supporting javascript controls
                    EmitJavascriptFrom("AjaxLoading.js", "Talbenor.Web.UI.Controls.Resources.AjaxLoading.js");
                    EmitJavascriptFrom("UserMessage.js", "Talbenor.Web.UI.Controls.Resources.UserMessage.js");
                    EmitJavascriptFrom("ModalDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ModalDialog.js");
                    EmitJavascriptFrom("ConfirmDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ConfirmDialog.js");
                    EmitJavascriptFrom("ErrorDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ErrorDialog.js");

                    //go through all scripts for each subclass of admin control base
                    EmitJavascriptFrom("AdminControlBase.js", "Talbenor.Web.UI.Controls.Admin.Resources.AdminControlBase.js");
                    foreach (System.Collections.Generic.KeyValuePair<string,string> script in ControlScriptCollection)
                    {
                        EmitJavascriptFrom(script.Key, script.Value);
                    }

                }
                else
                {
                    //if not debugging include the main open layers scripts and the minimised admin scripts
                    EmitJavascriptFrom("talbenorOpenLayers", "Talbenor.Web.UI.Script.openlayers.OpenLayers.js");
                    EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
                    //also include the compressed versions of my own scripts
                    foreach (System.Collections.Generic.KeyValuePair<string, string> script in NonDebugScriptCollection)
                    {
                        EmitJavascriptFrom(script.Key, script.Value);
                    }
                }
                // When AllowParentToRender is true, the hosting dialog writes this control's
                // object into its own script instead, so writing it here as well would create it
                // twice.
                if (!AllowParentToRender)
                {
                    //add the JS object to the page
                    string jsObject = string.Format("<script type=\"text/javascript\">\r\n//<![CDATA[\r\n {0} \r\n//]]\r\n</script>", GetJSObject());
                    // If the script cannot be placed through RenderJavascript, it falls back to a
                    // page script block keyed by ID. The IsClientScriptBlockRegistered check means
                    // two controls sharing an ID register only the first block.
                    if (!RenderJavascript(ID, jsObject))
                    {
                        if (!Page.ClientScript.IsClientScriptBlockRegistered(typeof(Talbenor.Web.UI.ControlBase), ID))
                            Page.ClientScript.RegisterClientScriptBlock(typeof(Talbenor.Web.UI.ControlBase), ID, jsObject);
                    }
                }
            }
        }

        #endregion // methods

        /// <summary>
        /// add a control to a panel div with a specified id, this is used by the add map layer control 
        /// to show tab like acccordions without page refresh
        /// </summary>
        /// <param name="index">the id to add this css and this container with</param>
        /// <param name="control">the control to add</param>
        protected void AddControlToIndexedPanel(int index, Control control)
        {
            // The div ID is the index as text, and the div starts hidden. Client script shows the
            // panel whose ID matches the selected type.
            HtmlGenericControl div = new HtmlGenericControl("div") { ID = index.ToString() };
            div.Style.Add("display", "none");
            div.Attributes.Add("class", "adminIndexPanel");
            div.Controls.Add(control);
            Controls.Add(div);
        }

        public void AddControlWithContainer(Control formControl, Label labelControl)
        {
            AddControlWithContainer(formControl, labelControl, null, null);
        }

        /// <summary>
        /// A null containerId leaves the ID to ASP.NET, and a null controlToAddTo adds the field to
        /// this control. The label is given the form control's ID as AssociatedControlID, so the
        /// form control needs an ID set before this call.
        /// </summary>
        public void AddControlWithContainer(Control formControl, Label labelControl, string containerId, Control controlToAddTo)
        {
            HtmlGenericControl containerDiv = new HtmlGenericControl("div") { ID = containerId };
            containerDiv.Attributes.Add("class", "adminFormField");
            if (labelControl != null)
            {
                containerDiv.Controls.Add(labelControl);
            }
            containerDiv.Controls.Add(formControl);
            if (labelControl != null)
            {
                labelControl.AssociatedControlID = formControl.ID;
            }
            if (controlToAddTo == null)
            {
                Controls.Add(containerDiv);
            }
            else
            {
                controlToAddTo.Controls.Add(containerDiv);
            }
        }

        public void AddControlsWithContainer(Control[] formControl, Label labelControl)
        {
            AddControlsWithContainer(formControl, labelControl, null, null);
        }

        /// <summary>
        /// With a null or empty array nothing is added at all, not even the label. The label is
        /// associated with the first control only.
        /// </summary>
        public void AddControlsWithContainer(Control[] formControl, Label labelControl, string containerId, Control controlToAddTo)
        {
            HtmlGenericControl containerDiv = new HtmlGenericControl("div") { ID = containerId };
            containerDiv.Attributes.Add("class", "adminFormField");
            if (labelControl != null)
            {
                containerDiv.Controls.Add(labelControl);
            }
            if (formControl != null && formControl.Length > 0)
            {
                for (int i = 0; i < formControl.Length; i++)
                {
                    containerDiv.Controls.Add(formControl[i]);
                }

                if (labelControl != null)
                {
                    labelControl.AssociatedControlID = formControl[0].ID;
                }
                if (controlToAddTo == null)
                {
                    Controls.Add(containerDiv);
                }
                else
                {
                    controlToAddTo.Controls.Add(containerDiv);
                }
            }
        }

        /// <summary>
        /// Add a set of controls where any Label groups on the right edge, or controls are floated left
        /// </summary>
        /// <param name="floatLeft"></param>
        /// <param name="floatRight"></param>
        /// <returns></returns>
        public HtmlGenericControl AddFloatControls(Control floatLeft, Control floatRight)
        {
            // The trailing "adminClear" div ends the floats, so later fields start below this row.
            // The container is returned so callers can change it further.
            HtmlGenericControl floatContainer = new HtmlGenericControl("div");
            floatContainer.Attributes.Add("class", "adminFormField adminFloat");
            if (floatLeft != null)
            {
                floatContainer.Controls.Add(floatLeft);
            }
            if (floatRight != null)
            {
                floatContainer.Controls.Add(floatRight);
            }
            HtmlGenericControl clear = new HtmlGenericControl("div");
            clear.Attributes.Add("class", "adminClear");
            floatContainer.Controls.Add(clear);
            Controls.Add(floatContainer);
            return floatContainer;
        }

        /// <summary>
        /// Add a set of controls where any Label groups on the right edge, or controls are floated left
        /// </summary>
        /// <param name="floatLeft"></param>
        /// <param name="floatRight"></param>
        /// <returns></returns>
        public HtmlGenericControl AddFloatControls(Control[] floatLeft, Control[] floatRight)
        {
            // Null or empty arrays just leave that side empty. The clearing div and the container
            // are still added.
            HtmlGenericControl floatContainer = new HtmlGenericControl("div");
            floatContainer.Attributes.Add("class", "adminFormField adminFloat");
            if (floatLeft != null && floatLeft.Length > 0)
            {
                for (int i = 0; i < floatLeft.Length; i++)
                {
                    floatContainer.Controls.Add(floatLeft[i]);
                }
            }
            if (floatRight != null && floatRight.Length > 0)
            {
                for (int i = 0; i < floatRight.Length; i++)
                {
                    floatContainer.Controls.Add(floatRight[i]);
                }
            }
            HtmlGenericControl clear = new HtmlGenericControl("div");
            clear.Attributes.Add("class", "adminClear");
            floatContainer.Controls.Add(clear);
            Controls.Add(floatContainer);
            return floatContainer;
        }

        /// <summary>
        /// Add a set of controls to the right (the standard for forms is the cancel button on the left and
        /// apply buttons on the right)
        /// </summary>
        /// <param name="controlsToAdd">the set of controls to add to the right</param>
        /// <returns>the containing control</returns>
        public HtmlGenericControl AddFormButtons(params Control[] controlsToAdd)
        {
            return AddFormButtons(null, controlsToAdd);
        }

        /// <summary>
        /// Add a set of controls to the right (the standard for forms is the cancel button on the left and
        /// apply buttons on the right)
        /// </summary>
        /// <param name="leftControlsToAdd">the set of controls to add to the left</param>
        /// <param name="rightControlsToAdd">the set of controls to add to the right</param>
        /// <returns>the containing control</returns>
        public HtmlGenericControl AddFormButtons(Control[] leftControlsToAdd, Control[] rightControlsToAdd)
        {
            // Both boxes are always created, even when their control list is null, so the left and
            // right layout keeps its shape.
            HtmlGenericControl leftBox = new HtmlGenericControl("div");
            leftBox.Attributes.Add("class", "adminFormLeftContainer");
            if (leftControlsToAdd != null)
            {
                foreach (Control formControl in leftControlsToAdd)
                {
                    leftBox.Controls.Add(formControl);
                }
            }
            HtmlGenericControl rightBox = new HtmlGenericControl("div");
            rightBox.Attributes.Add("class", "adminFormRightContainer");
            if (rightControlsToAdd != null)
            {
                foreach (Control formControl in rightControlsToAdd)
                {
                    rightBox.Controls.Add(formControl);
                }
            }

            return AddFloatControls(leftBox, rightBox);
        }

        /// <summary>
        /// Implement the render override smothering the render to uniquely style each control
        /// </summary>
        /// <param name="writer">the writer to output the html to (the location of this control)</param>
        /// 
        protected override void Render(HtmlTextWriter writer)
        {
            // Writes the wrapper itself, with CssClass and ID, instead of the default tag. When
            // hidden or unlicensed, nothing is written at all, children included.
            if (Visible && IsLicenced())
            {
                writer.WriteLine("<div class=\"adminControlContanier {0}\" id=\"{1}\">", CssClass, ID);
                RenderChildren(writer);
                writer.WriteLine("</div>");
            }
        }

        /// <summary>
        /// This gets the controls defined in the UI for the admin control base,
        /// which creates child controls that are placed inside a container div
        /// </summary>
        public override ControlCollection Controls
        {
            // Every child added through Controls goes inside the container div, after the
            // instruction label.
            get { return m_contents.Controls; }
        }
        #region properties

        /// <summary>
        /// Message localizations
        /// </summary>
        public string AddingText
        {
            get { return m_addingText; }
            set { m_addingText = value; }
        }
        public string UpdatingText
        {
            get { return m_updatingText; }
            set { m_updatingText = value; }
        }
        public string RemovingText
        {
            get { return m_removingText; }
            set { m_removingText = value; }
        }

        public string UpdateSuccessText
        {
            get { return m_updateSuccessText; }
            set { m_updateSuccessText = value; }
        }
        public string AddSuccessText
        {
            get { return m_addSuccessText; }
            set { m_addSuccessText = value; }
        }
        public string RemoveSuccessText
        {
            get { return m_removeSuccessText; }
            set { m_removeSuccessText = value; }
        }
        public string LoadingText
        {
            get { return m_loadingText; }
            set { m_loadingText = value; }
        }
        public string UpdateFailedText
        {
            get { return m_updateFailedText; }
            set { m_updateFailedText = value; }
        }
        public string AddFailedText
        {
            get { return m_addFailedText; }
            set { m_addFailedText = value; }
        }
        public string RemoveFailedText
        {
            get { return m_removeFailedText; }
            set { m_removeFailedText = value; }
        }

        /// <summary>
        /// The javascript class for this server control
        /// </summary>
        public string ControlClass
        {
            get { return m_controlClass; }
            set { m_controlClass = value; }
        }

        /// <summary>
        /// a list of scripts to include in the page for this control along with its representative javascript class
        /// </summary>
        public System.Collections.Generic.Dictionary<string,string> ControlScriptCollection
        {
            get { return m_controlScriptCollection; }
            set { m_controlScriptCollection = value; }
        }
        /// <summary>
        /// a list of minimised scripts to include if not in debugging mode
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> NonDebugScriptCollection
        {
            get { return m_nonDebugScriptCollection; }
            set { m_nonDebugScriptCollection = value; }
        }

        /// <summary>
        /// the id to prepend to all javascript classes to create the namespaces
        /// </summary>
        public string IdPrefix
        {
            get { return m_idPrefix; }
            set { m_idPrefix = value; }
        }

        /// <summary>
        /// the protected property to tell each child class what map they will be adding 
        /// overlays,any custom styles or terrain items for, included in the main config
        /// </summary>
        public string MapName
        {
            get { return m_mapName; }
            set { m_mapName = value; }
        }
        public string InstructionText
        {
            get { return m_instructionLabel.Text; }
            set { m_instructionLabel.Text = value; }
        }
        #endregion // properties
        /// <summary>
        /// Every admin control and page is gated on this check in both OnPreRender and Render.
        /// </summary>
        public override bool IsLicenced()
        {
            //webmap express = exp
            //middleware/webmap light = light
            //geognosis/mfg/webmap standard = webmap
            return IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }

        #region button texts
        public string EditButtonText
        {
            get { return m_editButtonText; }
            set { m_editButtonText = value; }
        }
        public string DeleteButtonText
        {
            get { return m_deleteButtonText; }
            set { m_deleteButtonText = value; }
        }
        public string UpdateButtonText
        {
            get { return m_updateButtonText; }
            set { m_updateButtonText = value; }
        }
        public string AddButtonText
        {
            get { return m_addButtonText; }
            set { m_addButtonText = value; }
        }
        public string CancelButtonText
        {
            get { return m_cancelButtonText; }
            set { m_cancelButtonText = value; }
        }
        
        #endregion //button texts
    }
}
