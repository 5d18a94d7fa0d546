/*
 * Drives UploadHandler without a web server. MultipartUpload, an HttpWorkerRequest, supplies a
 * preloaded multipart/form-data POST with a "type" field and one CSV file, and it captures the
 * body the handler writes. Post wraps it in an HttpContext, makes that context current, and
 * registers the managers in Federated mode over the shared fixture database. The tests check the
 * status code, the JSON success and failure counts, and that imported principals carry marker text
 * in PasswordHash or Description.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Talbenor.Web.Security.ClaimsAware;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;
using Talbenor.Web.UI.Controls.Admin.Security;
using Xunit;

namespace Talbenor.Web.UI.Tests.Security
{
    /// <summary>
    /// The federated users' and roles' CSV import (UploadHandler.ashx).
    /// </summary>
    public class UploadHandlerTests : IClassFixture<SecurityDatabaseFixture>
    {
        private readonly SecurityDatabaseFixture m_db;

        public UploadHandlerTests(SecurityDatabaseFixture db)
        {
            m_db = db;
        }

        [Theory]
        [InlineData("ImportFederatedUsers", "\"User\"\r\n\"erin\"\r\nfrank\r\n\r\nerin\r\n", "{\"successCount\":2,\"failedCount\":1}")]
        [InlineData("ImportFederatedRoles", "Group\r\n\"GIS Team\"\r\n", "{\"successCount\":1,\"failedCount\":0}")]
        public void CsvLinesBecomeFederatedPrincipals(string type, string csv, string expected)
        {
            var upload = new MultipartUpload(type, csv);
            HttpContext context = Post(upload);

            new UploadHandler().ProcessRequest(context);
            // Flush pushes the buffered output through SendResponseFromMemory into the captured
            // stream, which ResponseBody reads.
            context.Response.Flush();

            Assert.Equal(200, context.Response.StatusCode);
            // Trim removes any trailing line break after the JSON.
            Assert.Equal(expected, upload.ResponseBody.Trim());
            var owin = context.GetOwinContext();
            if (type == "ImportFederatedUsers")
            {
                // A federated user has no password; the text "Federated User" is stored in
                // PasswordHash instead.
                Assert.Equal("Federated User", owin.Get<ApplicationUserManager>().FindByName("frank").PasswordHash);
            }
            else
            {
                // A lowercase lookup finds the role imported as "GIS Team", so role names match
                // regardless of case.
                Assert.Equal("Federated Role", owin.Get<ApplicationRoleManager>().FindByName("gis team").Description);
            }
        }

        [Fact]
        public void WrongHeaderLineIsRefusedWithNothingImported()
        {
            // A users import whose header line reads Group is rejected.
            HttpContext context = Post(new MultipartUpload("ImportFederatedUsers", "Group\r\nmallory\r\n"));

            new UploadHandler().ProcessRequest(context);

            // The handler answers 500, and the row after the bad header was never added.
            Assert.Equal(500, context.Response.StatusCode);
            Assert.Null(context.GetOwinContext().Get<ApplicationUserManager>().FindByName("mallory"));
        }

        private HttpContext Post(MultipartUpload upload)
        {
            var context = new HttpContext(upload);
            HttpContext.Current = context;
            // Unlike the fixture's NewRequest, this registers the managers in Federated mode.
            IdentityOwinModule.Register(context, m_db.ConnectionString, AuthenticationType.Federated);
            return context;
        }

        /// <summary>
        /// A POST of one CSV file and the "type" field, as the import dialog's upload sends it.
        /// </summary>
        private sealed class MultipartUpload : HttpWorkerRequest
        {
            /// <summary>
            /// The same boundary is used in the Content-Type header and in the body, so the form
            /// parser can split the parts.
            /// </summary>
            private const string Boundary = "----csvboundary";
            private readonly byte[] m_body;
            private readonly MemoryStream m_response = new MemoryStream();

            public MultipartUpload(string type, string csv)
            {
                var text = new StringBuilder();
                // The first part carries the type field, and the second carries the CSV as a file
                // field named files[].
                text.Append("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"type\"\r\n\r\n" + type + "\r\n");
                text.Append("--" + Boundary + "\r\nContent-Disposition: form-data; name=\"files[]\"; filename=\"principals.csv\"\r\nContent-Type: text/csv\r\n\r\n");
                // The CSV is followed by a line break and the closing boundary with its two
                // trailing dashes.
                text.Append(csv + "\r\n--" + Boundary + "--\r\n");
                m_body = Encoding.UTF8.GetBytes(text.ToString());
            }

            public string ResponseBody
            {
                get { return Encoding.UTF8.GetString(m_response.ToArray()); }
            }

            public override string GetKnownRequestHeader(int index)
            {
                // Only Content-Type and Content-Length are reported; every other known header is
                // absent.
                if (index == HeaderContentType) return "multipart/form-data; boundary=" + Boundary;
                if (index == HeaderContentLength) return m_body.Length.ToString();
                return null;
            }

            /// <summary>
            /// The whole body is handed over as preloaded, so ReadEntityBody has nothing left to
            /// return.
            /// </summary>
            public override byte[] GetPreloadedEntityBody() { return m_body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override int GetTotalEntityBodyLength() { return m_body.Length; }
            public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
            public override string GetHttpVerbName() { return "POST"; }
            public override string GetHttpVersion() { return "HTTP/1.0"; }
            public override string GetUriPath() { return "/UploadHandler.ashx"; }
            public override string GetRawUrl() { return "/UploadHandler.ashx"; }
            public override string GetQueryString() { return ""; }
            public override string GetLocalAddress() { return "127.0.0.1"; }
            public override int GetLocalPort() { return 80; }
            public override string GetRemoteAddress() { return "127.0.0.1"; }
            public override int GetRemotePort() { return 50000; }
            /// <summary>
            /// Status and headers are discarded; only the body bytes are kept.
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription) { }
            public override void SendKnownResponseHeader(int index, string value) { }
            public override void SendUnknownResponseHeader(string name, string value) { }
            public override void SendResponseFromMemory(byte[] data, int length) { m_response.Write(data, 0, length); }
            public override void SendResponseFromFile(string filename, long offset, long length) { }
            public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
            public override void FlushResponse(bool finalFlush) { }
            public override void EndOfRequest() { }
        }
    }
}
