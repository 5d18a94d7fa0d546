/*
 * Checks the template editors against templates saved through AdminPage.AddUpdateTemplate. The
 * constructor writes a one-byte image with a random name into the Uploads folder under the
 * application base. It then makes a POST to the refresh page method the current request and resets
 * the cached templates, so each test sees that file and no stale templates. Dispose clears the
 * request, deletes the file and drops the database.
 */
using System;
using System.IO;
using System.Web;
using Talbenor.Configuration;
using Talbenor.Web.UI.Controls.Admin;
using Talbenor.Web.UI.Controls.Admin.Templates;
using Talbenor.Web.UI.Tests.Configuration;
using Xunit;

namespace Talbenor.Web.UI.Tests.Admin.Layers
{
    /// <summary>
    /// The template editors as the admin page shows them, offering the files under UploadHandler.StorageRoot.
    /// </summary>
    [Collection("Configuration database")]
    public class TemplateJobTests : IDisposable
    {
        private readonly ConfigDatabase m_db = new ConfigDatabase();
        /// <summary>
        /// Eight hex characters of a new GUID give the file a name that no earlier run or other
        /// file in the folder is likely to share.
        /// </summary>
        private readonly string m_image = "tpl-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".png";
        private readonly string m_folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Uploads");

        public TemplateJobTests()
        {
            Directory.CreateDirectory(m_folder);
            File.WriteAllBytes(Path.Combine(m_folder, m_image), new byte[] { 1 });
            new HandlerRequest("POST", "Admin.aspx/RefreshTemplatesControl", "").MakeCurrent();
            // The reset runs after the request is current, so templates are read again from this
            // test's database.
            ConfigurationManager.ResetTemplates();
        }

        public void Dispose()
        {
            HttpContext.Current = null;
            File.Delete(Path.Combine(m_folder, m_image));
            m_db.Dispose();
        }

        [Fact]
        public void StoredTemplatesAreShownInTheirEditorsWithTheUploadedImages()
        {
            TemplateData saved = AdminPage.AddUpdateTemplate(new TemplateData { TemplateId = -1, TemplateName = "Summary", TemplateHtml = "<b>{NAME}</b> <% x %>" });

            string html = AdminPage.RefreshTemplatesControl("templates", "ph");
            Assert.Contains("Talbenor.UI.Admin.ManageTemplates" + saved.TemplateId + " = new Talbenor.UI.Admin.Templates.TemplateControl(", html);
            Assert.Contains("value=\"Summary\"", html);
            // The random image name appearing as a title shows that the editor offers the file
            // written by the constructor.
            Assert.Contains("title:\"" + m_image + "\"", html);
            Assert.Contains("addMode:false", html);
            // The textarea holds the stored text HTML-encoded, so the browser gives the editor that same text back.
            Assert.Contains(">&lt;b&gt;{NAME}&lt;/b&gt; &lt;% x %&gt;</textarea>", html);

            string panel = new ManageTemplatesControl { ID = "manage" }.GetConfig();
            Assert.Contains("\"TemplateName\":\"Summary\"", panel);
            // The panel's JSON carries the template text with its angle brackets encoded, as it
            // does in the textarea.
            Assert.Contains("&lt;% x %&gt;", panel);
            Assert.Contains(m_image, panel);
        }

        [Fact]
        public void TheAddFormIsEmptyAndInAddMode()
        {
            // A TemplateId of -1 together with AddState describes a template that is not yet
            // stored.
            var control = new TemplateControl { ID = "addTemplate", AddState = true, TemplateId = -1 };
            string html = LayerEditorTests.RenderLicensedBranch(control);

            Assert.Contains("<textarea", html);
            Assert.Contains("value=\"-1\"", html);
            Assert.Contains("addMode:true", control.GetJSObject());
        }
    }
}
