using System;
using System.Web;
using Talbenor.Web.UI.Controls.Dialog;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// Base Class for Admin Dialog boxes
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    public class AdminDialogBase : DialogBase
    {
        /// <summary>
        /// When this is set and its AllowParentToRender is true, the dialog emits that control's
        /// script object and links it in its own config.
        /// </summary>
        public AdminControlBase AdminControl { get; set; }

        #region constructors/destructors

        // Constructor
        public AdminDialogBase(string dialogClass)
            : base(dialogClass)
        {
		}  

        /// <summary>
        /// Only the dialog script is chosen by debug mode here. Any scripts the hosted admin
        /// control needs come from that control's own OnPreRender.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            //include the base control
            if(HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("AdminDialogBase.js", "Talbenor.Web.UI.Controls.Admin.Dialogs.Resources.AdminDialogBase.js");
            }
            else
            {
                //if not debugging include the minimised admin scripts
                EmitJavascriptFrom("Admin.Mini.js", "Talbenor.Web.UI.Script.MinimisedScripts.Admin.Mini.js");
            }
        }
        #endregion // constructors/destructors
      
        #region overridden methods
        /// <summary>
        /// A function to get the contructor of the control for javascript
        /// </summary>
        /// <returns>a string with the contructor of the javascript control</returns>
        public override string GetJSObject()
        {
            // The admin control's object is written before the dialog's constructor, so the name
            // used in the dialog config already exists. When it is not written, the result starts
            // with a blank line.
            string adminControl = null;
            if (AdminControl != null && AdminControl.AllowParentToRender)
            {
                adminControl = AdminControl.GetJSObject();
            }
            string dialog = base.GetJSObject();
            return string.Format("{0}\r\n{1}",adminControl,dialog);
        }

        /// <summary>
        /// creates a json representation of the javascript settings  for this control
        /// </summary>
        /// <returns>a string with the json representation of this control</returns>
        public override string GetConfig()
        {
            string config = base.GetConfig();
            if (AdminControl != null && AdminControl.AllowParentToRender)
            {
                // The reference is written without quotes, so it is the admin control's global
                // variable name, for example "Talbenor.UI.Admin.AddLayer". This must match the name
                // used in GetJSObject of the admin control.
                config = string.Format("{0},adminControl:{1}{2}",config, AdminControl.IdPrefix,AdminControl.ID);
            }
            return config;
        }

        #endregion //overide methods
    }
}
