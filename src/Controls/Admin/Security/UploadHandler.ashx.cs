/*
 * Takes one CSV file uploaded by POST and creates federated user or role accounts from it,
 * choosing which by the "type" request value. ProcessRequest checks the method and file count,
 * hands the file to ImportUsers or ImportGroups, and writes the returned UploadResult counts as
 * JSON. Both importers need a header line of "User" or "Group" after StripQuotes, then treat each
 * later line as one name, creating only names the manager cannot find. Importer failures are
 * logged, wrapped and rethrown, so the catch in ProcessRequest turns them into a 500 response.
 */
using System;
using System.Linq;
using System.Web;
using System.IO;
using Talbenor.Configuration;
using System.Web.Hosting;
using Newtonsoft.Json;
using Microsoft.AspNet.Identity.Owin;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;
using Microsoft.AspNet.Identity;
using Talbenor.Util;
using Talbenor.Web.UI.Common.Util;

namespace Talbenor.Web.UI.Controls.Admin.Security
{
    public class UploadHandler : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            if(context.Request.HttpMethod.ToUpper() == "POST")
            {
                try
                {
                    // Exactly one file must be posted; zero or several files get a 500 with a
                    // description and no body.
                    if(HttpContext.Current.Request.Files.Count == 1)
                    {
                        HttpPostedFile uploadedFile = HttpContext.Current.Request.Files[0];
                        // The indexer on Request looks through the query string, form fields,
                        // cookies and server variables for "type".
                        string fileType = context.Request["type"];

                        UploadResult uploadResult = null;
                        // Only these two exact, case-sensitive values are dispatched; any other
                        // value throws, and the catch below turns that into a 500 "An error
                        // occurred".
                        if(fileType == "ImportFederatedUsers")
                        {
                            uploadResult = ImportUsers(uploadedFile, context);
                        }
                        else if(fileType == "ImportFederatedRoles")
                        {
                            uploadResult = ImportGroups(uploadedFile, context);
                        }
                        else
                        {
                            throw new Exception("Incorrect parameter Type");
                        }

                        // A body is written only on this success path; every error path sets just
                        // the status code and description.
                        context.Response.StatusCode = 200;
                        context.Response.ContentType = "text/json";
                        context.Response.Output.WriteLine(JsonConvert.SerializeObject(uploadResult));
                    }
                    else
                    {
                        context.Response.StatusCode = 500;
                        context.Response.StatusDescription = "Only 1 file can be uploaded";
                    }
                }
                catch(Exception exception)
                {
                    // This catch logs under the same label whichever import type failed.
                    ErrorReporter.WriteError("ImportFederatedUsers failed", exception, Utilities.GetErrorLogFolder());
                    context.Response.StatusCode = 500;
                    context.Response.StatusDescription = "An error occurred";
                }
            }
            else
            {
                // Any method other than POST, compared after upper-casing, is logged and rejected
                // without reading the request.
                ErrorReporter.WriteError(this.GetType().FullName, "Only POST is accepted", Utilities.GetErrorLogFolder());
                context.Response.StatusCode = 500;
                context.Response.StatusDescription = "Only POST is accepted";
            }
        }

        private UploadResult ImportUsers(HttpPostedFile uploadedFile, HttpContext context)
        {
            UploadResult uploadResult = new UploadResult();

            try
            {
                // With a null file, the result is returned with both counts at their default of 0.
                if(uploadedFile != null)
                {
                    StreamReader stream = new StreamReader(uploadedFile.InputStream);

                    // The header must match exactly once quotes are stripped: "User" and
                    // "\"User\"" pass, while "user" or "User,Email" do not.
                    string firstLine = StripQuotes(stream.ReadLine());

                    if(firstLine == "User")
                    {
                        var userManager = HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>();

                        uploadResult.SuccessCount = 0;
                        uploadResult.FailedCount = 0;

                        // Every remaining line is taken as one user name, with no further column
                        // splitting.
                        while(!stream.EndOfStream)
                        {
                            string userName = StripQuotes(stream.ReadLine());

                            // check it exists already;
                            var match = userManager.FindByName(userName);
                            // Names that already exist are skipped and counted in neither total,
                            // so SuccessCount plus FailedCount can be less than the number of data
                            // lines; with lines "a" and "b" where "a" exists, only "b" is
                            // attempted.
                            if(match == null)
                            {
                                // Create is called without a password; the fixed PasswordHash text
                                // is what marks the account.
                                var user = new ApplicationUser
                                {
                                    UserName = userName,
                                    Id = Guid.NewGuid().ToString(), // guid
                                    Comment = "Federated User",
                                    PasswordHash = "Federated User" // signifies a user created from a federation
                                };

                                var result = userManager.Create(user);
                                if(result.Succeeded)
                                {
                                    uploadResult.SuccessCount += 1;
                                }
                                else
                                {
                                    uploadResult.FailedCount += 1;
                                    // Only the first error reported by Create is written to the
                                    // log, and the loop goes on with the next line.
                                    ErrorReporter.WriteError("ImportFederatedUsers", string.Format("Failed to add user {0}\r\n{1}", userName, result.Errors.FirstOrDefault()), Utilities.GetErrorLogFolder());
                                }
                            }
                        }
                    }
                    else
                    {
                        ErrorReporter.WriteError("ImportFederatedUsers failed", "The the first row in the csv file did not contain User", Utilities.GetErrorLogFolder());
                        // This throw is inside the try, so the catch below logs the failure a
                        // second time before wrapping it.
                        throw new Exception("ImportFederatedUsers failed. The the first row in the csv file did not contain users");
                    }
                }
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("ImportFederatedUsers failed", e, Utilities.GetErrorLogFolder());
                // The original exception becomes the inner exception; ProcessRequest catches the
                // wrapper and answers 500.
                throw new Exception("ImportFederatedUsers failed", e);
            }

            return uploadResult;
        }

        /// <summary>
        /// Removes at most one quote from each end: "\"a\"" gives "a", a lone "\"" gives "", and
        /// "\"a\",\"b\"" gives a","b because inner quotes and commas are left alone.
        /// </summary>
        private string StripQuotes(string stringToStrip)
        {
            if(stringToStrip.StartsWith("\""))
            {
                stringToStrip = stringToStrip.Substring(1);
            }

            if(stringToStrip.EndsWith("\""))
            {
                stringToStrip = stringToStrip.Substring(0, stringToStrip.Length - 1);
            }

            return stringToStrip;
        }

        private UploadResult ImportGroups(HttpPostedFile uploadedFile, HttpContext context)
        {
            UploadResult uploadResult = new UploadResult();

            try
            {
                if(uploadedFile != null)
                {
                    StreamReader stream = new StreamReader(uploadedFile.InputStream);

                    string firstLine = StripQuotes(stream.ReadLine());

                    // Same header rule as the user import, but the expected text is "Group".
                    if(firstLine == "Group")
                    {
                        var roleManager = HttpContext.Current.GetOwinContext().Get<ApplicationRoleManager>();
                        uploadResult.SuccessCount = 0;
                        uploadResult.FailedCount = 0;

                        while(!stream.EndOfStream)
                        {
                            string roleName = StripQuotes(stream.ReadLine());

                            // check it exists already;
                            var match = roleManager.FindByName(roleName);
                            // As with users, roles that FindByName returns are skipped and not
                            // counted.
                            if(match == null)
                            {
                                // LoweredRoleName is filled with the current-culture lower-case
                                // form of the name.
                                var role = new ApplicationRole
                                {
                                    Name = roleName,
                                    Id = Guid.NewGuid().ToString(), // guid
                                    LoweredRoleName = roleName.ToLower(),
                                    Description = "Federated Role"
                                };

                                var result = roleManager.Create(role);
                                if(result.Succeeded)
                                {
                                    uploadResult.SuccessCount += 1;
                                }
                                else
                                {
                                    uploadResult.FailedCount += 1;
                                    // Only the first error is logged; a failed role raises
                                    // FailedCount and the loop continues.
                                    ErrorReporter.WriteError("ImportFederatedRoles", string.Format("Failed to add role {0}\r\n{1}", roleName, result.Errors.FirstOrDefault()), Utilities.GetErrorLogFolder());
                                }
                            }
                        }
                    }
                    else
                    {
                        ErrorReporter.WriteError("ImportFederatedRoles failed", "The the first row in the csv file did not contain Group", Utilities.GetErrorLogFolder());
                        throw new Exception("ImportFederatedRoles failed. The the first row in the csv file did not contain Group");
                    }
                }
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("ImportFederatedRoles failed", e, Utilities.GetErrorLogFolder());
                throw new Exception("ImportFederatedRoles failed", e);
            }

            return uploadResult;
        }

        /// <summary>
        /// Returning true lets ASP.NET reuse one instance for many requests; the handler keeps no
        /// fields, so nothing carries over between requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Serialised by ProcessRequest as {"successCount":n,"failedCount":m}, the names set by the
    /// JsonProperty attributes.
    /// </summary>
    public class UploadResult
    {
        [JsonProperty(PropertyName = "successCount")]
        public int SuccessCount
        {
            get; set;
        }

        [JsonProperty(PropertyName = "failedCount")]
        public int FailedCount
        {
            get; set;
        }
    }
}
