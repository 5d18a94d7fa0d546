/*
 * Base for admin controls that edit one map layer. It builds a display view and an add/edit view
 * side by side, and AddState decides which of the two is shown. GetConfig passes the delete-dialog
 * text and the layer's database id to the client script. CreateChildControls must run, directly or
 * through EnsureControls, before AddControlToDisplayView or AddControlToEditView, because those
 * methods add into the two view divs it creates. DatabaseIdValue, NameValue and AddState are read
 * while the children are built, so they must be set before that happens.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// INamingContainer makes ASP.NET prefix child IDs such as DeleteButton with this control's ID,
    /// so several layer controls can sit on one page without clashing IDs.
    /// </summary>
    public class EditableControlBase : AdminControlBase, INamingContainer
    {
        /// <summary>
        /// When true, the control starts in add mode: the edit view is shown, the display view and
        /// Cancel are hidden, and the Update button is labelled Add.
        /// </summary>
        private bool m_addState = false;
        /// <summary>
        /// Stays -1 until a layer id is assigned. The value goes into the hidden field, into the
        /// display view's data-id and into the databaseId config entry.
        /// </summary>
        private int m_dbIdValue = -1;
        private string m_nameValue = "";
        private string m_textBoxCssClass = "";
        private string m_comboBoxCssClass = "";
        private HiddenField m_layerIdHiddenField;
        private HtmlGenericControl m_displayViewDiv;
        private HtmlGenericControl m_addEditViewDiv;
        private Literal m_layerNameDisplayLiteral;
        private HtmlGenericControl m_editButton;
        private HtmlGenericControl m_deleteButton;
        private HtmlGenericControl m_updateButton;
        private HtmlGenericControl m_editCancelButton;

        /// <summary>
        /// The four dialog texts start empty so GetDialogText can tell unset values apart and fill
        /// them.
        /// </summary>
        private string m_deleteDialogText = "";
        private string m_deleteDialogTitle = "";
        private string m_deleteDialogConfirmButtonText = "";
        private string m_deleteDialogCancelButtonText = "";

        /// <summary>
        /// Calls GetDialogText again so any dialog text reset to empty after construction is
        /// refilled. The output continues the base config with comma-separated entries: each text
        /// is escaped and quoted, while databaseId is a bare integer, e.g. databaseId:42.
        /// </summary>
        public override string GetConfig()
        {
            GetDialogText();

            return String.Format("{0}, deleteDialogText: {1},  deleteDialogTitle: {2}, deleteDialogConfirmationText:{3}, deleteDialogCancelText:{4}, databaseId:{5}",
                                 base.GetConfig(),
                                 GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogText)),
                                 GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogTitle)),
                                 GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogConfirmButtonText)),
                                 GetJsonString(EscapeInvalidJavascriptChars(DeleteDialogCancelButtonText)),
                                 DatabaseIdValue
                                 );
        }

        /// <summary>
        /// Registers the numeric-input plugin and this control's client script under their keys,
        /// and takes the saving message from resources with Saving as the fallback.
        /// </summary>
        public EditableControlBase()
        {
            GetDialogText();
            ControlScriptCollection.Add("jquery.numeric.js", "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");
            ControlScriptCollection.Add("EditableControlBase.js", "Talbenor.Web.UI.Controls.Admin.Resources.EditableControlBase.js");

            LoadingText = GetTextFromResources("", "LayersAdmin_Saving_Text", "Saving");
        }

        ///<summary>
        ///Exposes EnsureChildControls, which is protected, so the ManageAdditionalLayersControl can build the child controls
        ///</summary> 
        public void EnsureControls()
        {
            EnsureChildControls();
        }

        /// <summary>
        /// Writes only the children, with no wrapping element of its own, and writes nothing when
        /// Visible is false.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if (Visible)
            {
                RenderChildren(writer);
            }
        }

        ///<summary>
        ///This method creates a floated container with clearing div at the end
        ///</summary> 
        public Control GetFloatContainer(Control floatLeft, Control floatRight)
        {
            // Either side may be null and is then skipped. The clearing div is always appended
            // last so the container wraps its floated children.
            HtmlGenericControl container = new HtmlGenericControl("div");

            container.Attributes.Add("class", "adminFormField adminFloat");

            if (floatLeft != null)
            {
                container.Controls.Add(floatLeft);
            }
            if (floatRight != null)
            {
                container.Controls.Add(floatRight);
            }

            HtmlGenericControl clear = new HtmlGenericControl("div");
            clear.Attributes.Add("class", "adminClear");
            container.Controls.Add(clear);
            return container;
        }
        
        /// <summary>
        /// Fills each dialog text only when it is null or empty, preferring the resource value and
        /// falling back to a fixed English string. Non-empty values set by the page or a subclass
        /// are kept.
        /// </summary>
        public virtual void GetDialogText()
        {
            if (string.IsNullOrEmpty(m_deleteDialogText))
            {
                m_deleteDialogText = (!string.IsNullOrEmpty(GetValue("LayersAdmin_Dialog_DeleteText")) ? GetValue("LayersAdmin_Dialog_DeleteText") : "Are you sure you want to delete this layer?");  
            }
            if (string.IsNullOrEmpty(m_deleteDialogTitle))
            {
                m_deleteDialogTitle = (!string.IsNullOrEmpty(GetValue("LayersAdmin_Dialog_DeleteTitle")) ? GetValue("LayersAdmin_Dialog_DeleteTitle") : "Delete layer");
            }
            if (string.IsNullOrEmpty(m_deleteDialogConfirmButtonText))
            {
                m_deleteDialogConfirmButtonText = (!string.IsNullOrEmpty(GetValue("LayersAdmin_Dialog_DeleteConfirm")) ? GetValue("LayersAdmin_Dialog_DeleteConfirm") : "Delete layer");
            }
            if (string.IsNullOrEmpty(m_deleteDialogCancelButtonText))
            {
                m_deleteDialogCancelButtonText = (!string.IsNullOrEmpty(GetValue("LayersAdmin_Dialog_DeleteCancel")) ? GetValue("LayersAdmin_Dialog_DeleteCancel") : "Cancel");
            }
        }

        public void AddControlToDisplayView(Control formControl)
        {
            AddControlToDisplayView(formControl, null);
        }

        ///<summary>
        ///Wrapper for DisplayView that associates a label with a field
        ///</summary> 
        public void AddControlToDisplayView(Control formControl, Label labelControl)
        {
            // add this control to the display (not add view) div
            if (labelControl != null)
            {
                m_displayViewDiv.Controls.Add(labelControl);
            }
            // Appended after the name block and the Edit/Delete buttons already in the div.
            // m_displayViewDiv exists only once CreateChildControls has run.
            m_displayViewDiv.Controls.Add(formControl);

            // set the labels control to be associated with the BaseField control
            if (labelControl != null)
            {
                // Uses the server ID, so formControl needs its ID set before this call for the
                // label to point at it.
                labelControl.AssociatedControlID = formControl.ID;
            }
        }

        public void AddControlToEditView(Control formControl)
        {
            AddControlToEditView(formControl, null);
        }

        ///<summary>
        ///wrapper for adding a control to a add/edit view with a form field div
        ///</summary> 
        public void AddControlToEditView(Control formControl, Label labelControl)
        {

            // Each field gets its own adminFormField div holding the optional label and the
            // control.
            HtmlGenericControl fieldContainer = new HtmlGenericControl("div");
            fieldContainer.Attributes.Add("class", "adminFormField");

            if (labelControl != null)
            {
                fieldContainer.Controls.Add(labelControl);
            }

            fieldContainer.Controls.Add(formControl);

            // Inserts before the last child, which after CreateChildControls is the button row, so
            // fields stay above Update and Cancel. Example: with children [buttons] the index is
            // 0, and with [field1, buttons] it is 1. An empty div uses index 0.
            m_addEditViewDiv.Controls.AddAt((m_addEditViewDiv.Controls.Count == 0 ? 0 : (m_addEditViewDiv.Controls.Count - 1)), fieldContainer);
        }
        

        /// <summary>
        /// Hook for subclasses. Its string is placed unencoded after the layer name, and null adds
        /// nothing.
        /// </summary>
        protected virtual string GetControlTypeSpan()
        {
            return null;
        }

        ///<summary>
        ///Creates the standard form controls that relate to any editable element/layer
        ///</summary> 
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The hidden field carries the layer id in the form under a name scoped by this naming
            // container.
            m_layerIdHiddenField = new HiddenField
            {
                ID = "IDHiddenField",
                Value = DatabaseIdValue.ToString()
            };

            Controls.Add(m_layerIdHiddenField);

            m_displayViewDiv = new HtmlGenericControl("div")
            {
                ID = "DisplayView"
            };
            // data-id and data-layertype let client script read the layer's id and type from the
            // display view element.
            m_displayViewDiv.Attributes.Add("data-id", DatabaseIdValue.ToString());
            m_displayViewDiv.Attributes.Add("data-layertype", GetLayerType());

            m_displayViewDiv.Attributes.Add("class", "adminLayerDisplayView");
            // Add mode hides the display view, and the edit view is hidden in the opposite case,
            // so exactly one of the two is visible.
            if (AddState)
            {
                m_displayViewDiv.Style.Add("display", "none");
            }

            Controls.Add(m_displayViewDiv);

            // The name is HTML-encoded, while the GetControlTypeSpan output is inserted as is. The
            // id is built from ClientID so script can locate this name block.
            m_layerNameDisplayLiteral = new Literal
            {
                Text = string.Format("<div class=\"adminLayerNameContainer\" id=\"{0}_DisplayLiteral\"><span class=\"adminLayerName\">{1}</span>{2}</div>", ClientID, HttpUtility.HtmlEncode(NameValue), GetControlTypeSpan())
            };

            m_displayViewDiv.Controls.Add(m_layerNameDisplayLiteral);

            // The explicit EditButtonText is passed to GetTextFromResources together with the
            // resource key and the Edit fallback; the other buttons follow the same pattern.
            m_editButton = new HtmlGenericControl("button")
            {
                ID = "EditButton",
                InnerText = GetTextFromResources(EditButtonText, "LayersAdmin_Buttons_EditButtonText", "Edit")
            };
 
            m_displayViewDiv.Controls.Add(m_editButton);

            m_deleteButton = new HtmlGenericControl("button")
            {
                ID = "DeleteButton",
                InnerText = GetTextFromResources(DeleteButtonText, "LayersAdmin_Buttons_DeleteButtonText", "Delete")
            };
           
            m_displayViewDiv.Controls.Add(m_deleteButton);

            m_addEditViewDiv = new HtmlGenericControl("div")
            {
                ID = "AddEditView"
            };
            m_addEditViewDiv.Attributes.Add("class", "adminLayerEditView");
            if (!AddState)
            {
                m_addEditViewDiv.Style.Add("display", "none");
            }

            Controls.Add(m_addEditViewDiv);

            // The label depends on the mode: Add in add mode, Update otherwise.
            m_updateButton = new HtmlGenericControl("button")
            {
                ID = "UpdateButton",
                InnerText = (AddState ? GetTextFromResources(AddButtonText, "LayersAdmin_Buttons_AddButtonText", "Add") : GetTextFromResources(UpdateButtonText, "LayersAdmin_Buttons_UpdateButtonText", "Update"))
            };
            m_updateButton.Attributes.Add("class", "adminFloatLeft");

            m_editCancelButton = new HtmlGenericControl("button")
            {
                ID = "CancelButton",
                InnerText = GetTextFromResources(CancelButtonText, "LayersAdmin_Buttons_CancelButtonText", "Cancel")
            };
            // Cancel is hidden in add mode, since there is no display view to return to.
            if (AddState)
            {
                m_editCancelButton.Style.Add("display", "none");
            }
            m_editCancelButton.Attributes.Add("class", "adminFloatRight");

            HtmlGenericControl buttonContainer = new HtmlGenericControl("div");
            buttonContainer.Attributes.Add("class", "adminFormField");
            buttonContainer.Controls.Add(AddFormButtons(m_updateButton, m_editCancelButton));
            
            // Added last so AddControlToEditView can insert fields in front of it.
            m_addEditViewDiv.Controls.Add(buttonContainer);

            // The separator follows existing layers only, not the add form.
            if (!AddState)
            {
                this.Controls.Add(new LiteralControl
                {
                    Text = "<hr class=\"separator\" />"
                });
            }            
        }

        /// <summary>
        /// Hook for subclasses. The empty default produces an empty data-layertype attribute.
        /// </summary>
        protected virtual string GetLayerType()
        {
            return "";
        }

        /// <summary>
        /// Replacing the div here does not move it in Controls, but later AddControlToDisplayView
        /// calls go into the new div.
        /// </summary>
        public HtmlGenericControl DisplayViewDiv
        {
            get
            {
                return m_displayViewDiv;
            }
            set
            {
                m_displayViewDiv = value;
            }
        }

        public HtmlGenericControl AddEditViewDiv 
        { 
            get
            {
                return m_addEditViewDiv;
            }
            set
            {
                m_addEditViewDiv = value;
            }
        }

        public bool AddState
        {
            get
            {
                return m_addState;
            }
            set
            {
                m_addState = value;
            }
        }

        public int DatabaseIdValue
        {
            get
            {
                return m_dbIdValue;
            }
            set
            {
                m_dbIdValue = value;
            }
        }

        public string NameValue
        {
            get
            {
                return m_nameValue;
            }
            set 
            {
                m_nameValue = value;
            }
        }

        /// <summary>
        /// Virtual hook; the base returns an empty script.
        /// </summary>
        public virtual string GetControlJavascript()
        {
            return "";
        }

        /// <summary>
        /// A non-empty value set before GetConfig is kept by GetDialogText.
        /// </summary>
        public string DeleteDialogText
        {
            get
            {
                return m_deleteDialogText;
            }
            set
            {
                m_deleteDialogText = value;
            }
        }

        public string DeleteDialogTitle
        {
            get
            {
                return m_deleteDialogTitle;
            }
            set
            {
                m_deleteDialogTitle = value;
            }
        }

        public string DeleteDialogConfirmButtonText
        {
            get
            {
                return m_deleteDialogConfirmButtonText;
            }
            set
            {
                m_deleteDialogConfirmButtonText = value;
            }
        }

        public string DeleteDialogCancelButtonText
        {
            get
            {
                return m_deleteDialogCancelButtonText;
            }
            set
            {
                m_deleteDialogCancelButtonText = value;
            }
        }

        /// <summary>
        /// Stored here for subclasses; ManageAdditionalLayersControl copies its own class into this
        /// property.
        /// </summary>
        public string TextBoxCssClass
        {
            get
            {
                return m_textBoxCssClass;
            }
            set
            {
                m_textBoxCssClass = value;
            }
        }

        public string ComboBoxCssClass
        {
            get
            {
                return m_comboBoxCssClass;
            }
            set
            {
                m_comboBoxCssClass = value;
            }
        }
    }
}
