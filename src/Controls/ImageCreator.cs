/*
 * Builds the page-side part of an image-download dialog. Render writes a hidden container div with
 * a fixed ID and an inner body div. OnPreRender registers a script that creates a
 * Talbenor.UI.ImageCreatorUI and stores it as Talbenor.{ID}. The script hands it the container ID,
 * the ID of the triggering button and every configurable dialog text. The dialog, print and image
 * scripts are emitted only when the control is licensed and debugging is enabled.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls
{
    [ToolboxData("<{0}:ImageCreator runat=server></{0}:ImageCreator>")]
    [PersistChildren(false)]
    [ParseChildren(ChildrenAsProperties = false)]
    [ToolboxItem(true)]
    public class ImageCreator : ControlBase, INamingContainer
    {
        public string GetImageButton { get; set; }
        public string DialogTitleText { get; set; }
        public string DialogText { get; set; }
        public string OKButtonText { get; set; }
        public string DownloadLinkText { get; set; }
        /// <summary>
        /// Id of the container that will contain the text and buttons
        /// </summary>
        public string DialogContainerId { get{ return "imageCreatorDialogContainer";}}
        public string LoadingText { get; set; }
        public string NoGeognoSISErrorText { get; set; }
        public string DownloadingText { get; set; }
        public string ExtraDownloadInstructions { get; set; }
        public string ErrorText { get; set; }



        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender( e );

            //if in debug mode just use the js files directly
            if (IsLicenced() && HttpContext.Current.IsDebuggingEnabled)
            {
                EmitJavascriptFrom("ModalDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ModalDialog.js");
                EmitJavascriptFrom("ConfirmDialog.js", "Talbenor.Web.UI.Controls.Dialog.Resources.ConfirmDialog.js");
                EmitJavascriptFrom("ImageCreator.js", "Talbenor.Web.UI.Controls.Print.Resources.ImageCreator.js");
                EmitJavascriptFrom("ImageCreatorUI.js", "Talbenor.Web.UI.Controls.Print.Resources.ImageCreatorUI.js");
                EmitJavascriptFrom("PrintUI.js", "Talbenor.Web.UI.Controls.Print.Resources.PrintUI.js");
            }

            // Each value lands inside single quotes in the script literal. The text properties go
            // through EscapeInvalidJavascriptChars, while ID, DialogContainerId and GetImageButton
            // are inserted unchanged. The script is built and registered whether or not IsLicenced
            // is true.
            string js = string.Format("<script type='application/javascript'>Talbenor.{0} = new Talbenor.UI.ImageCreatorUI( {{ id:'{0}', dialogContainerId:'{1}', getImageButton:'{2}', dialogTitleText:'{3}', dialogText:'{4}', okButtonText:'{5}', downloadLinkText:'{6}', loadingText:'{7}', noGeognoSISErrorText:'{8}', downloadingText:'{9}', extraDownloadInstructions:'{10}', errorText:'{11}' }});</script>",
                                      ID,
                                      DialogContainerId,
                                      GetImageButton,
                                      EscapeInvalidJavascriptChars(DialogTitleText),
                                      EscapeInvalidJavascriptChars(DialogText),
                                      EscapeInvalidJavascriptChars(OKButtonText),
                                      EscapeInvalidJavascriptChars(DownloadLinkText),
                                      EscapeInvalidJavascriptChars(LoadingText),
                                      EscapeInvalidJavascriptChars(NoGeognoSISErrorText),
                                      EscapeInvalidJavascriptChars(DownloadingText),
                                      EscapeInvalidJavascriptChars(ExtraDownloadInstructions),
                                      EscapeInvalidJavascriptChars(ErrorText));

            if (!RenderJavascript(ID, js))
            {
                if (!Page.ClientScript.IsClientScriptBlockRegistered(typeof(ControlBase), ID)) Page.ClientScript.RegisterClientScriptBlock(typeof(ControlBase), ID, js);
            }
        }


        protected override void Render(HtmlTextWriter writer)
        {
            // Writes a div imageCreatorDialogContainer holding imageCreatorDialogContainer_body,
            // and the HTML hidden attribute keeps it out of view. Render checks neither Visible
            // nor licensing.
            writer.WriteLine(string.Format("<div id='{0}' hidden><div id='{1}_body' style='margin-top: 10px; text-align: center'></div></div>", DialogContainerId, DialogContainerId));
        }
    }
}
