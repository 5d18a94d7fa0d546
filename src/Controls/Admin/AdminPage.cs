/*
 * Serves the admin page's script-callable endpoints. Each static member marked [WebMethod,
 * ScriptMethod] is called from client script and writes through the writer config connector, the
 * ConfigurationManager, or the ASP.NET Identity user and role managers taken from the OWIN
 * context; it returns plain or anonymous objects serialised to JSON. After a successful write,
 * most map-related methods call UpdateConfiguration, which reloads that map's configuration and
 * refreshes its overlays. Report, notice-board, template and local-knowledge writes reset the
 * matching ConfigurationManager caches instead, while search and CRS writes refresh every map.
 * Tile-cache metadata and OGC capabilities documents are fetched over HTTP and parsed here into
 * resolutions, extents and layer lists. Errors go through ErrorReporter to the configured log
 * folder and are then either rethrown or turned into a false, null or error-state result,
 * depending on the method.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.Services;
using System.Web.Script.Services;
using System.Web.UI.WebControls;
using Talbenor.Configuration;
using Talbenor.Util;
using Talbenor.Configuration.Connectors;
using Talbenor.Configuration.Configuration.Exceptions;
using Talbenor.Web.UI.Controls.Admin.ReportIt;
using Talbenor.Web.UI.Controls.Admin.Templates;
using Talbenor.Web.UI.Controls.Admin.Types;
using Bookmark = Talbenor.Web.UI.Controls.Admin.Types.Bookmark;
using AddIn = Talbenor.Configuration.AddIn;
using Talbenor.Web.UI.Controls.Admin.DatabaseConnections;
using Talbenor.Configuration.ConnectionStrings;
using System.Net;
using System.IO;
using Talbenor.Configuration.Proxy;
using System.Collections.Generic;
using Talbenor.Configuration.Parser;
using Talbenor.Web.UI.Util;
using Talbenor.Web.UI.GazetteerControl;
using Talbenor.Web.UI.Admin;
using System.Reflection;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.Security;
using Talbenor.Web.Security.ClaimsAware.Identity.Models;
using Microsoft.AspNet.Identity;
using System.Web;
using Microsoft.AspNet.Identity.Owin;
using System.Xml;
using System.Text.RegularExpressions;
using TalbenorUtilities = Talbenor.Configuration.Util.Utilities;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// Lets the static page methods below be called from client script with JSON request and
    /// response bodies.
    /// </summary>
    [ScriptService]
    public class AdminPage : WebMapLayersPage
    {
        /// <summary>
        /// Times the base page's pre-load work when ASP.NET tracing is on; otherwise it simply
        /// delegates.
        /// </summary>
        protected override void OnPreLoad(EventArgs e)
        {
            // The stopwatch is created only while tracing is enabled, so ordinary requests pay no
            // timing cost; the second IsEnabled check below is what keeps the null stopwatch from
            // being used.
            System.Diagnostics.Stopwatch stopwatch = null;
            if (this.Context.Trace.IsEnabled) stopwatch = System.Diagnostics.Stopwatch.StartNew();

            // All of the real pre-load work happens in the base page; this override only measures
            // how long it takes.
            base.OnPreLoad(e);

            if (this.Context.Trace.IsEnabled)
            {
                stopwatch.Stop();
                // The trace category is this control's ID, and the message reads, for example,
                // "AdminPage OnPreLoad took 42 ms".
                this.Context.Trace.Write(this.ID, $"AdminPage OnPreLoad took {stopwatch.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// Saves a report definition and returns the object the connector hands back, so a new
        /// report reaches the client carrying whatever identifiers the save assigned. The report
        /// cache is reset only after the save returns; on failure the error is logged and rethrown,
        /// and the cache is left as it was.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static Talbenor.Configuration.ReportItData AddUpdateReportIt(ReportItData report)
        {
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                report = cCon.AddUpdateReportIt(report);
                // Without this reset, later reads of the report list would keep serving the cached
                // list that lacks the change.
                ConfigurationManager.ResetReports();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("AddUpdateReportIt", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw;
            }
            return report;
        }

        //Methods for dealing with notice boards
        [WebMethod, ScriptMethod]
        public static NoticeBoardData AddUpdateNoticeBoard(NoticeBoardData updateObject)
        {
            // Add-or-update for a notice board. The connector's result replaces the argument, so
            // the client receives any id assigned on insert. The shared admin notice-board cache
            // is reset after each write that returns, and an exception is logged and rethrown.
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                updateObject = cCon.AddUpdateNoticeBoard(updateObject);
                ConfigurationManager.ResetAdminNoticeBoardData();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("AddUpdateNoticeBoard", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw;
            }
            return updateObject;
        }

        /// <summary>
        /// Unlike the add/update methods, the notice-board remove methods swallow exceptions after
        /// logging them. The client therefore gets false both when the connector declines the
        /// delete and when the call throws.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveNoticeBoard(int itemId)
        {
            bool returnValue = false;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                returnValue = cCon.RemoveNoticeBoard(itemId);
                // The cache is reset whatever bool the connector returned; only an exception skips
                // the reset.
                ConfigurationManager.ResetAdminNoticeBoardData();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("RemoveNoticeBoard", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return returnValue;
        }

        /// <summary>
        /// Same write-then-reset pattern as AddUpdateNoticeBoard, applied to one column. Columns,
        /// notices and layers all reset the same admin notice-board cache.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static NoticeBoardColumnData AddUpdateNoticeBoardColumn(NoticeBoardColumnData updateObject)
        {
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                updateObject = cCon.AddUpdateNoticeBoardColumn(updateObject);
                ConfigurationManager.ResetAdminNoticeBoardData();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("AddUpdateNoticeBoardColumn", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw;
            }
            return updateObject;
        }
        
        /// <summary>
        /// Removes one column by id; this returns false on an exception as well as on a declined
        /// delete.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveNoticeBoardColumn(int itemId)
        {
            bool returnValue = false;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                returnValue = cCon.RemoveNoticeBoardColumn(itemId);
                ConfigurationManager.ResetAdminNoticeBoardData();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("RemoveNoticeBoardColumn", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return returnValue;
        }

        /// <summary>
        /// Saves a single notice; the returned object carries the stored state, and failures are
        /// rethrown after logging.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static NoticeBoardNoticeData AddUpdateNoticeBoardNotice(NoticeBoardNoticeData updateObject)
        {
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                updateObject = cCon.AddUpdateNoticeBoardNotice(updateObject);
                ConfigurationManager.ResetAdminNoticeBoardData();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("AddUpdateNoticeBoardNotice", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw;
            }
            return updateObject;
        }

        /// <summary>
        /// Removes one notice by id and resets the notice-board cache; errors are logged and
        /// reported as false.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveNoticeBoardNotice(int itemId)
        {
            bool returnValue = false;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                returnValue = cCon.RemoveNoticeBoardNotice(itemId);
                ConfigurationManager.ResetAdminNoticeBoardData();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("RemoveNoticeBoardNotice", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return returnValue;
        }

        /// <summary>
        /// Saves a layer entry of a notice board, following the same write, reset and rethrow order
        /// as the other notice-board savers.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static NoticeBoardLayerData AddUpdateNoticeBoardLayer(NoticeBoardLayerData updateObject)
        {
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                updateObject = cCon.AddUpdateNoticeBoardLayer(updateObject);
                ConfigurationManager.ResetAdminNoticeBoardData();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("AddUpdateNoticeBoardLayer", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw;
            }
            return updateObject;
        }

        /// <summary>
        /// Removes a notice-board layer by id; a thrown error gives false instead of a fault at the
        /// client.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveNoticeBoardLayer(int itemId)
        {
            bool returnValue = false;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                returnValue = cCon.RemoveNoticeBoardLayer(itemId);
                ConfigurationManager.ResetAdminNoticeBoardData();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("RemoveNoticeBoardLayer", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return returnValue;
        }

        /// <summary>
        /// Returns a response object rather than a bool so that a report still linked to maps can
        /// be described. ReportInUseException fills UsedByMaps and leaves Success false without
        /// logging. Any other exception is logged and also leaves Success false. ReportId always
        /// echoes the request.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static RemoveReportResponse RemoveReportIt(int reportId)
        {
            var response = new RemoveReportResponse() { Success = false, ReportId = reportId };

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                response.Success = cCon.RemoveReportIt(reportId);
                // This reset is reached only when the connector call returns without throwing,
                // including when it returns false.
                ConfigurationManager.ResetReports();
            }
            catch(ReportInUseException e)
            {
                response.UsedByMaps = e.UsedByMaps;
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("RemoveReportIt", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }

            return response;
        }

        /// <summary>
        /// Lists the tables reachable through the named connection with the report database helper.
        /// There is no catch, so any failure reaches the client unlogged.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string[] GetTablesForConnection(string connectionName)
        {
            var reportItDb = new ReportItDBFunctionality();
            return reportItDb.GetAvailableTables(connectionName);
        }

        /// <summary>
        /// Lists the columns of one table over the named connection; like GetTablesForConnection,
        /// errors propagate unhandled.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string[] GetColumnsForTable(string connectionName, string tableName)
        {
            var reportItDb = new ReportItDBFunctionality();
            return reportItDb.GetAvailableColumns(connectionName, tableName);
        }

        /// <summary>
        /// Saves a local-knowledge entry with its three template ids and its per-layer templates.
        /// It returns the saved id, which is new for an insert, together with the layer templates
        /// reloaded from the configuration manager, so the client sees any ids the save produced.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object AddUpdateLocalKnowledge(int localKnowledgeId, string name, string swdPath, int nothingFoundTemplateId, int fullTemplateId, int summaryTemplateId, LayerTemplateData[] layerTemplates)
        {
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                // The id is overwritten with the connector's result, so every reset below targets
                // the stored record rather than the id the client sent.
                localKnowledgeId = cCon.AddUpdateLocalKnowledge(localKnowledgeId, name, swdPath, nothingFoundTemplateId, fullTemplateId, summaryTemplateId, layerTemplates);
                // The flag is false after a save and true in RemoveLocalKnowledge; otherwise the
                // two calls for a single id are the same.
                ConfigurationManager.ResetLocalKnowledge(localKnowledgeId, false);

                ConfigurationManager.ResetAdminLocalKnowledgeData();
                // This must run after the save, so that the GetLocalKnowledgeLayerTemplates call
                // in the return statement reads the new templates.
                ConfigurationManager.ResetLocalKnowledgeLayerTemplates(localKnowledgeId);
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("AddUpdateLocalKnowledge", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw e;
            }
            return new {
                localKid = localKnowledgeId,
                layerTemplates = ConfigurationManager.GetLocalKnowledgeLayerTemplates(localKnowledgeId)
            };
        }

        /// <summary>
        /// A read-only check that uses the plain config connector rather than the writer. Any
        /// positive count means the entry is in use. Errors are logged and reported as false.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool CheckIfLocalKnowledgeIsInUse(int localKnowledgeId)
        {
            bool returnValue = false;
            try
            {
                var cCon = TalbenorUtilities.GetConfigConnector();
                returnValue = cCon.CheckIfLocalKnowledgeIsInUse(localKnowledgeId) > 0;
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("CheckIfLocalKnowledgeIsInUse", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return returnValue;
        }

        /// <summary>
        /// Deletes a local-knowledge entry and clears both its single-entry cache and the admin
        /// list. This happens even when the connector returned false; only an exception skips it.
        /// An exception also yields false.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveLocalKnowledge(int localKnowledgeId)
        {
            bool returnValue = false;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                returnValue = cCon.RemoveLocalKnowledge(localKnowledgeId);
                ConfigurationManager.ResetLocalKnowledge(localKnowledgeId, true);

                ConfigurationManager.ResetAdminLocalKnowledgeData();
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("RemoveLocalKnowledge", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return returnValue;
        }

        /// <summary>
        /// Saves a template and returns the connector's version of it. The caches are cleared only
        /// when the returned TemplateId is positive, so a result with zero or a negative id leaves
        /// every cache untouched. Exceptions are logged and rethrown.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static TemplateData AddUpdateTemplate(TemplateData template)
        {
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();

                template = cCon.AddUpdateTemplate(template);

                if (template.TemplateId > 0)
                {
                    //reset local knowledge index
                    ConfigurationManager.ResetLocalKnowledge();

                    //update notice boards
                    ConfigurationManager.ResetAdminNoticeBoardData();

                    // The local knowledge and notice-board caches are reset along with the admin
                    // template list, since the code's own notes tie both to templates.
                    ConfigurationManager.ResetAdminTemplateData();
                }
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("AddUpdateTemplate", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw;
            }
            return template;
        }

        /// <summary>
        /// Returns the rebuilt admin template list after a successful delete. It returns an empty
        /// array when the connector declines the delete or anything throws, so the client always
        /// receives an array.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static TemplateData[] RemoveTemplate(int templateId)
        {
            TemplateData[] returnValue = new TemplateData[0];
            bool success = false;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                success = cCon.RemoveTemplate(templateId);
                if(success)
                {
                    var cRCon = TalbenorUtilities.GetConfigConnector();
                    // ResetTemplates clears the shared template cache first.
                    // ResetAdminTemplateData then rebuilds the admin list, and its return value
                    // becomes the result.
                    ConfigurationManager.ResetTemplates();
                    returnValue = ConfigurationManager.ResetAdminTemplateData();
                }
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("RemoveTemplate", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return returnValue;
        }

        /// <summary>
        /// Creates an Identity role with a fresh GUID id and an empty description, and returns the
        /// IdentityResult's Succeeded flag. A rejected name comes back as false, and a thrown
        /// exception is logged and also gives false.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddGroup(string groupName)
        {
            bool result = false;

            try
            {

                var roleManager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationRoleManager>();

                var role = new ApplicationRole() { Id = System.Guid.NewGuid().ToString(), Name = groupName, Description = "" };

                var roleResult = roleManager.Create(role);
                result = roleResult.Succeeded;
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddGroup", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return result;
        }

        /// <summary>
        /// Adds the named user to the named role and, on success, returns the role's current member
        /// list by calling GetUsersFromGroup. There is no catch: a failed AddToRole is logged and
        /// then thrown as a bare exception, and any lookup failure also reaches the client.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string[] AddUserToGroup(string userName, string groupName)
        {
            string[] users = null;

            var manager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>();
            var user = manager.FindByName(userName);
            // AddToRole takes the user id, which is why the user is first looked up by name.
            var result = manager.AddToRole(user.Id, groupName);
            if(result.Succeeded)
            {
                users = GetUsersFromGroup(groupName);
            }
            else
            {
                ErrorReporter.WriteError("AddUserToGroup", $"Failed to add user: {userName} to role: {groupName}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception();
            }

            return users;
        }

        /// <summary>
        /// Mirror of AddUserToGroup: removes the role membership and returns the remaining members,
        /// or logs and throws when the manager reports failure.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string[] RemoveUserFromGroup(string userName, string groupName)
        {
            string[] users = null;
            var manager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>();
            var user = manager.FindByName(userName);
            var result = manager.RemoveFromRole(user.Id, groupName);
            if(result.Succeeded)
            {
                users = GetUsersFromGroup(groupName);
            }
            else
            {
                ErrorReporter.WriteError("RemoveUserFromGroup", $"Failed to remove user: {userName} from role: {groupName}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception();
            }
            return users;
        }

        /// <summary>
        /// Deletes the role with the given name. It returns the outcome together with the names of
        /// all roles left, so the client can redraw its list. If anything throws, Result stays
        /// false and Groups is null.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object RemoveGroup(string principalName)
        {
            string[] groups = null;
            bool result = false;
            try
            {
                var manager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationRoleManager>();
                var user = manager.FindByName(principalName);
                var results = manager.Delete(user);
                // The names are read after the delete, so a successfully removed role is no longer
                // in the list.
                groups = manager.Roles.Select(x => x.Name).ToArray();
                result = results.Succeeded;
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveGroup", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }

            return new { Result = result, Groups = groups };
        }

        /// <summary>
        /// Returns the member entries of the named role as a string array, or an empty array when
        /// the role has none. A role that cannot be found, or any other failure, is logged and
        /// rethrown, wrapped in a new exception whose message is the method name.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string[] GetUsersFromGroup(string groupName)
        {
            string[] users = null;
            try
            {
                var roleManager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationRoleManager>();
                var role = roleManager.FindByName(groupName);

                // Users may be null or empty. Both cases map to an empty array, so a successful
                // call never returns null.
                if((role.Users != null) && (role.Users.Any()))
                {
                    users = role.Users.ToArray();
                }
                else
                    users = new string[] { };
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetUsersFromGroup", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception("GetUsersFromGroup", ex);
            }

            return users;
        }

        /// <summary>
        /// Finds the user by id and overwrites the email, user name and lock flag. Error in the
        /// result is always an empty string; a failed update or an exception is only logged, and
        /// Result then carries false.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object UpdateUserData(string userName, string email, bool isLocked, string userId)
        {
            var result = false;

            try
            {
                var userManager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>();
                var user = userManager.FindById(userId);

                user.Email = email;
                // The lowered copies are kept in step with the originals. A null email makes
                // ToLower throw, and the catch turns that into a false result.
                user.LoweredEmail = email.ToLower();
                user.IsLockedOut = isLocked;
                user.UserName = userName;
                user.LoweredUserName = userName.ToLower();

                var r = userManager.Update(user);
                result = r.Succeeded;
                if(!result)
                {
                    ErrorReporter.WriteError("UpdateUserData", r.Errors.FirstOrDefault(), Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("UpdateUserData", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }

            return new
            {
                Result = result,
                Error = "",
                UserName = userName,
                UserId = userId
            };

        }

        /// <summary>
        /// Deletes a user found by name and returns the delete's Succeeded flag. A failed
        /// IdentityResult is logged with its first error, but there is no catch, so exceptions
        /// reach the client unlogged.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveUserData(string principalName)
        {
            var manager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>();
            var user = manager.FindByName(principalName);
            var result = manager.Delete(user);
            if(!result.Succeeded)
            {
                ErrorReporter.WriteError("RemoveUserData", result.Errors.FirstOrDefault(), Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return result.Succeeded;
        }

        /// <summary>
        /// The common refresh step after a write to one map. GetMapConfig reloads the named map's
        /// configuration through ResetMapConfiguration, then RefreshOverlays rebuilds its overlay
        /// data. Most writers call this only after the connector reports success; search and CRS
        /// changes call it once per map.
        /// </summary>
        private static void UpdateConfiguration(string name)
        {
            var map = GetMapConfig(name);
            map.RefreshOverlays(name);
        }

        /// <summary>
        /// Creates an approved, unlocked Identity user with a new GUID id and security stamp, and
        /// sets the three date fields to the server's local time. Create with a password runs the
        /// manager's password handling and validators. A failed result is logged. The first error,
        /// or null, is returned along with the generated id, which is sent back even when nothing
        /// was stored.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object CreateUser(string userName, string password, string email)
        {
            var manager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>();
            var user = new ApplicationUser() 
            { 
                Id = Guid.NewGuid().ToString(), 
                SecurityStamp = Guid.NewGuid().ToString(),
                UserName = userName, 
                IsApproved = true, 
                IsLockedOut = false, 
                CreateDate = DateTime.Now, 
                LastActivityDate = DateTime.Now, 
                LastPasswordChangeDate = DateTime.Now, 
                Comment = "", 
                Email = email 
            };
            var result = manager.Create(user, password);

            if(!result.Succeeded)
            {
                ErrorReporter.WriteError("CreateUser", result.Errors.FirstOrDefault(), Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return new
            {
                Result = result.Succeeded,
                Error = result.Errors.FirstOrDefault(),
                UserName = userName,
                UserId = user.Id
            };
        }

        /// <summary>
        /// Returns whether the delete succeeded, along with the map's resolutions. The map is
        /// refreshed only on success, but the resolution list is read afterwards in either case, so
        /// the client always gets the current list.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object DeleteResolution(string mapConfiguration, double resolution)
        {
            var result = ConfigurationManager.DeleteResolution(mapConfiguration, resolution);

            if(result)
            {
                UpdateConfiguration(mapConfiguration);
            }

            // Read after the optional refresh, so after a successful delete the removed value no
            // longer appears in updatedResolutions.
            var map = GetMapConfig(mapConfiguration);

            return new { result, updatedResolutions = map.Resolutions };
        }

        /// <summary>
        /// Counterpart of DeleteResolution: adds one resolution value, refreshes the map on
        /// success, and returns the outcome with the current list.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object AddResolution(string mapConfiguration, double resolution)
        {
            var result = ConfigurationManager.AddResolution(mapConfiguration, resolution);

            if(result)
            {
                UpdateConfiguration(mapConfiguration);
            }

            var map = GetMapConfig(mapConfiguration);

            return new { result, updatedResolutions = map.Resolutions };
        }

        /// <summary>
        /// The intent arrives as a string and is converted with Enum.Parse, which is
        /// case-sensitive. A name that matches no IntentTypeEnum member throws ArgumentException to
        /// the caller.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static DefaultStyleSettings GetDefaultStyleSettings(string mapConfiguration, string intent, StyleTypeEnum styleType)
        {
            var connector = TalbenorUtilities.GetConfigConnector();
            var styles = connector.GetAllStylesByMapNameAndIntent(mapConfiguration, (IntentTypeEnum)Enum.Parse(typeof(IntentTypeEnum), intent), styleType);

            return styles;
        }

        /// <summary>
        /// Writes every style attribute in one ConfigurationManager call and refreshes the map only
        /// when that call reports success. Here the intent is already an enum, unlike in
        /// GetDefaultStyleSettings.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool UpdateStyle(string mapConfiguration, IntentTypeEnum intent, StyleTypeEnum styleType, int styleMapId, string lineColour, string fillColour, int lineStyleID, int pinID, double strokeOpacity, double fillOpacity, int lineWidth, string textColour, int fontSize, int pointRadius)
        {
            var result = ConfigurationManager.UpdateStyle(mapConfiguration, intent, styleType, styleMapId, lineColour, fillColour, lineStyleID, pinID, strokeOpacity, fillOpacity, lineWidth, textColour, fontSize, pointRadius);
            if(result)
            {
                UpdateConfiguration(mapConfiguration);
            }
            return result;
        }

        /// <summary>
        /// Shortcut for the drawing-intent layer styles. The same call fills entry 0 of
        /// GetStyleConfig and the styles field of GetUpdatedMapSettings.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static DefaultStyleSettings GetDrawingStyleConfig(string mapName)
        {
            var connector = TalbenorUtilities.GetConfigConnector();
            var styles = connector.GetAllStylesByMapNameAndIntent(mapName, IntentTypeEnum.drawing, StyleTypeEnum.layer);

            return styles;
        }
        
        /// <summary>
        /// Returns four style sets in a fixed order that callers index by position: 0 drawing
        /// layer, 1 marker layer, 2 highlight layer, 3 drawing font. Inserting or reordering
        /// entries shifts every index the client depends on.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static DefaultStyleSettings[] GetStyleConfig(string mapName)
        {
            var connector = TalbenorUtilities.GetConfigConnector();
            var styles = new DefaultStyleSettings[]
            {
                connector.GetAllStylesByMapNameAndIntent(mapName, IntentTypeEnum.drawing, StyleTypeEnum.layer),
                connector.GetAllStylesByMapNameAndIntent(mapName, IntentTypeEnum.marker, StyleTypeEnum.layer),
                connector.GetAllStylesByMapNameAndIntent(mapName, IntentTypeEnum.highlight, StyleTypeEnum.layer),
                connector.GetAllStylesByMapNameAndIntent(mapName, IntentTypeEnum.drawing, StyleTypeEnum.font)
            };

            return styles;
        }

        /// <summary>
        /// Exposed as a page method and also used internally by UpdateConfiguration, the resolution
        /// methods and GetUpdatedMapSettings. It returns what ResetMapConfiguration produces,
        /// whereas GetMapId reads through GetMapConfiguration.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static MapConfiguration GetMapConfig(string name)
        {
            return ConfigurationManager.ResetMapConfiguration(name);
        }

        /// <summary>
        /// Gathers everything the map settings screen needs into one anonymous object. The object
        /// uses short property names, such as lX, dpi, bm and res, that the client reads by name,
        /// so renaming one changes the client contract. Bookmarks, add-ins and resolutions come
        /// back as null rather than empty arrays when there are none.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object GetUpdatedMapSettings(string name)
        {
            //Refresh check in case tile cache did not exist when map was originally created
            var resolutionsControl = new ResolutionsControl();
            resolutionsControl.CheckTileCacheResolutions(name);

            //get the map configuration
            var map = GetMapConfig(name);

            Bookmark[] bookmarks = null;
            // Each stored bookmark is wrapped in the admin Bookmark type, aliased in the using
            // list, so the client gets that shape. With no bookmarks, bm stays null.
            if(map.Bookmarks != null && map.Bookmarks.Length > 0)
            {
                bookmarks = new Bookmark[map.Bookmarks.Length];

                for(int i = 0; i < map.Bookmarks.Length; i++)
                {
                    bookmarks[i] = new Bookmark(map.Bookmarks[i]);
                }
            }

            //determin whether the maximum extent control is required
            bool findMaxExtent = false;
            // The flag becomes true as soon as any overlay is exactly an XYZOverlay,
            // TileCacheOverlay or WMTS. Because the test compares GetType, subclasses of these
            // types do not count. A map whose overlays are all of other types gives false.
            foreach(var overlay in map.Overlays)
            {
                if(overlay.GetType() == typeof(XYZOverlay)) {
                    findMaxExtent = true;
                }
                if(overlay.GetType() == typeof(TileCacheOverlay))
                {
                    findMaxExtent = true;
                }
                if(overlay.GetType() == typeof(WMTS))
                {
                    findMaxExtent = true;
                }
            }

            //get the connectors and configuration for the map
            var connector = TalbenorUtilities.GetConfigConnector();
            // config may be null; embeddableMapIcon below then becomes null instead of throwing.
            var config = ConfigurationManager.GetEmbeddableMapConfiguration(name);

            //Get the addins for the map
            //Table returned will return the addins that are enabled for the map from the table. All addins might not be enabled for the map, so if the addin is not found in the table,
            //then it isn't in the MapAddInServers table for the map and shouldn't be set as enabled for the map. It will be in in the addins list with all the settings though...
            var addinData = connector.GetAddInsForMap(name);
            // Each row from GetAddInsForMap is an add-in enabled for this map, and AddinLoader
            // supplies its display name from its Name. With no rows, addedAddins stays null.
            AddIn[] addedAddIns = null;
            if(addinData != null && addinData.Rows.Count > 0)
            {
                addedAddIns = new AddIn[addinData.Rows.Count];
                for(int i = 0; i < addinData.Rows.Count; i++)
                {
                    addedAddIns[i] = new AddIn(addinData[i]);
                    addedAddIns[i].FriendlyName = AddinLoader.GetFriendlyName(addedAddIns[i].Name);
                }
            }

            //get all the searches for this map
            var searches = ConfigurationManager.GetSearchesForMapName(name);

            //get resolutions for this map
            var resDict = ConfigurationManager.GetResolutions(name);
            // Each dictionary entry becomes { res, index }, with the key escaped for JavaScript
            // and the value used as index. For example, key "896" with value 0 becomes { res:
            // "896", index: 0 }. Entries appear in the dictionary's enumeration order.
            object[] resolutions = null;
            if(resDict != null && resDict.Count > 0)
            {
                resolutions = new object[resDict.Count];
                int index = 0;
                foreach(var k in resDict)
                {
                    resolutions[index] = new { res = Talbenor.Web.UI.Common.Util.Utilities.EscapeInvalidJavascriptChars(k.Key), index = k.Value };
                    index++;
                }
            }

            // InitialLocation, its Marker, SearchByAreaIcon, ZoomToCoordinateIcon and Watermark
            // may each be null. The null-conditional reads then produce null fields instead of
            // throwing.
            var mapData = new
            {
                lX = map.InitialLocation?.X,
                lY = map.InitialLocation?.Y,
                lSc = map.InitialLocation?.Scale,
                lRes = map.InitialLocation?.Resolution,
                lShowMarker = map.InitialLocation?.ShowMarker,
                lMarkerIcon = map.InitialLocation?.Marker == null ? null : map.InitialLocation?.Marker.FileName,
                ePan = map.EnableKineticPan,
                dpi = map.DPI,
                proj = map.Projection,
                dProj = map.DisplayProjection,
                units = map.Units,
                proxy = map.ProxyHost,
                bm = bookmarks,
                styles = connector.GetAllStylesByMapNameAndIntent(name, IntentTypeEnum.drawing, StyleTypeEnum.layer),
                res = resolutions,
                default_map = map.DefaultMap,
                anon_access = map.AllowAnonymousAccess,
                ext = connector.GetMapExtent(name),
                mapOverLays = ConfigurationManager.GetControls(name),
                findMaxExtent = findMaxExtent,
                mapDescription = map.Description,
                embeddableMapIcon = (config == null ? null : config.ImageName) ,
                frontPage = ConfigurationManager.GetMapFrontPage(name),
                localKnowledgeId = map.LocalKnowledgeID,
                searchByAreaIconId = map.SearchByAreaIcon?.id,
                zoomToCoordinateIconId = map.ZoomToCoordinateIcon?.id,
                watermarkEnabled = map.EnableWatermark,
                watermarkName = map.Watermark?.Name,
                mapId = map.MapID,
                addedAddins = addedAddIns,
                mapSearches = searches,
                reportName = map.ReportName,
                reportId = map.ReportId,
                annotationLayerEnabled = map.AnnotationLayerEnabled,
                geolocationResolution = map.GeolocationResolution
            };

            return mapData;
        }

        /// <summary>
        /// Stores the front-page content and its width and height. The map is refreshed only when
        /// the connector confirms the write, and errors are logged and rethrown.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool UpdateFrontPageContent(string mapConfiguration, string content, int width, int height)
        {
            var result = false;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.UpdateFrontPageContent(mapConfiguration, content, width, height);
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("UpdateFrontPageContent", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// bookmarkID is passed by ref, so after the call it holds the id the connector settled on,
        /// such as a new id when adding, and the returned Bookmark carries that id. The Bookmark is
        /// built from the request values even when the connector returned false; only the map
        /// refresh depends on that result.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static Bookmark UpdateBookmark(string mapConfiguration, string bookmarkName, int bookmarkID, double minX, double minY, double maxX, double maxY)
        {
            Bookmark bm = null;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                var resp = cCon.UpdateBookmark(mapConfiguration, bookmarkName, ref bookmarkID, minX, minY, maxX, maxY);

                if(resp)
                {
                    UpdateConfiguration(mapConfiguration);
                }

                bm = new Bookmark(bookmarkName, minX, minY, maxX, maxY, bookmarkID);
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("UpdateBookmark", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
            return bm;
        }

        /// <summary>
        /// The error is logged under the name DeleteBookmark. The map is refreshed only when the
        /// connector confirms the removal, and errors are rethrown after logging.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static void RemoveBookmark(string mapConfiguration, int bookmarkId)
        {
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                var resp = cCon.RemoveBookmark(mapConfiguration, bookmarkId);
                if(resp)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("DeleteBookmark", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
        }

        /// <summary>
        /// extentId is passed by ref and may be changed by the connector. On success, a
        /// non-negative id returns the saved extent, while a negative id returns a placeholder with
        /// a null title and all coordinates set to -1. When the connector returns false, the result
        /// is null.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static MapExtent UpdateMaxExtent(string mapConfiguration, int extentId, string extentTitle, double minX, double minY, double maxX, double maxY)
        {
            MapExtent me = null;
            try
            {
                bool resp = false;
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                
                resp = cCon.UpdateMaxExtent(mapConfiguration, ref extentId, extentTitle, minX, minY, maxX, maxY);

                // The map is refreshed before resp is checked, so this refresh happens whether or
                // not the save reported success.
                UpdateConfiguration(mapConfiguration);

                if(resp)
                {
                    if(extentId >= 0)
                        me = new MapExtent(extentTitle, extentId, minX, minY, maxX, maxY);
                    else
                        me = new MapExtent(null, extentId, -1, -1, -1, -1);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("UpdateMaxExtent", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
            return me;
        }

        /// <summary>
        /// Reads the tile-cache metadata of each XYZ or TileCache overlay and returns the four
        /// numbers after "Tile Cache Extent:" as [minX, minY, maxX, maxY]. Each successful parse
        /// overwrites the previous one, so with several such overlays the last parsable one wins.
        /// null means none was found.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static double[] GetExtentsFromTileCache(string mapConfiguration)
        {
            double[] extent = null;
            try
            {
                //get the overlays for the map
                var map = ConfigurationManager.ResetMapConfiguration(mapConfiguration);

                //loop through overlays
                foreach(Overlay overlay in map.Overlays)
                {
                    // The URL stays empty for other overlay types, which the IsNullOrEmpty check
                    // below then skips.
                    string url = "";

                    //generate cache UR
                    if(overlay.GetType() == typeof(XYZOverlay))
                    {
                        XYZOverlay xyz = overlay as XYZOverlay;
                        // Only the first base URL is used. The XYZ URL is taken as stored, so the
                        // metadata file name is appended directly to it.
                        url = xyz.BaseUrl[0].GetFullUrl();
                    }
                    if(overlay.GetType() == typeof(TileCacheOverlay))
                    {
                        TileCacheOverlay tileCache = overlay as TileCacheOverlay;
                        url = tileCache.BaseUrl[0].GetFullUrl();
                        // TileCache URLs get a trailing slash and the layer folder; for example,
                        // base "tiles" with layer "roads" gives "tiles/roads/".
                        if(!url.EndsWith("/")) url += "/";
                        url = url + tileCache.Layer + "/";
                        //LayerTileCache<layer> resolutions will differ from 
                        //cache resolutions so need to load one of the other. 
                    }

                    if(!string.IsNullOrEmpty(url))
                    {
                        //remove any token details
                        var tokenPos = url.IndexOfAny(new char[] { '$' });
                        // Everything from the first '$' on is dropped, so "tiles/$token/" becomes
                        // "tiles/" and the metadata request uses the plain path.
                        if(tokenPos >= 0)
                        {
                            url = url.Substring(0, url.IndexOfAny(new char[] { '$' }));
                        }

                        //first we'll try to load the text file
                        var textUrl = url + "CacheMetadata.txt";
                        //next try getting the json file
                        var jsonUrl = url + "CacheMetadata.json";

                        // The code treats the strings "404" and "ERROR" from
                        // ResolutionsControl.GetWebResponse as failure markers, so the JSON file
                        // is requested only when the text file produced one of them.
                        var r = ResolutionsControl.GetWebResponse(textUrl);
                        if(r == "404" || r == "ERROR")
                        {
                            r = ResolutionsControl.GetWebResponse(jsonUrl);
                        }

                        if(r != "404" && r != "ERROR")
                        {
                            // The pattern matches "Tile Cache Extent:", an optional space, then
                            // repeated runs of digits and dots, each followed by an optional comma
                            // and optional whitespace. For example, "Tile Cache Extent:
                            // 0,0,700000,1300000" loses its label, becomes " 0,0,700000,1300000",
                            // and splits into four parts.
                            System.Text.RegularExpressions.Regex regex = new Regex("Tile\\sCache\\sExtent\\:\\s?([0-9\\.]*\\,?\\s?)*");
                            var match = regex.Match(r);

                            if(match.Success)
                            {
                                var ext = match.Value;
                                ext = ext.Replace("\r\n", "").Replace("Tile Cache Extent:", "");
                                var s = ext.Split(',');
                                double minx, miny, maxx, maxy;
                                // TryParse uses the current culture and leaves 0 for any part it
                                // cannot parse instead of failing. Fewer than four parts makes
                                // s[3] throw, and the outer catch logs and rethrows that.
                                double.TryParse(s[0], out minx);
                                double.TryParse(s[1], out miny);
                                double.TryParse(s[2], out maxx);
                                double.TryParse(s[3], out maxy);

                                extent = new double[] { minx, miny, maxx, maxy };
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("UpdateMaxExtent", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
            return extent;
        }

        /// <summary>
        /// Builds the same per-overlay cache URL as GetExtentsFromTileCache and hands it to
        /// GetResolutionsFromURL. Because of the ?? on each pass, a later overlay that yields
        /// resolutions replaces an earlier result. Overlays that yield null, including non-tile
        /// ones whose URL stays empty, leave the result unchanged.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static double[] GetResolutionsFromTileCache(string mapConfiguration)
        {
            double[] returnValue = null;

            try
            {
                //get the configuration
                var map = ConfigurationManager.ResetMapConfiguration(mapConfiguration);

                //loop through overlays
                foreach(Overlay overlay in map.Overlays)
                {
                    string url = "";

                    //generate cache UR
                    if(overlay.GetType() == typeof(XYZOverlay))
                    {
                        XYZOverlay xyz = overlay as XYZOverlay;
                        url = xyz.BaseUrl[0].GetFullUrl();
                    }
                    if(overlay.GetType() == typeof(TileCacheOverlay))
                    {
                        TileCacheOverlay tileCache = overlay as TileCacheOverlay;
                        url = tileCache.BaseUrl[0].GetFullUrl();
                        if(!url.EndsWith("/")) url += "/";
                        // Same URL shape as in GetExtentsFromTileCache: base, a slash if missing,
                        // then the layer and a closing slash.
                        url = $"{url}{tileCache.Layer}/";
                        //LayerTileCache<layer> resolutions will differ from 
                        //cache resolutions so need to load one of the other. 
                    }
                    returnValue = GetResolutionsFromURL(url) ?? returnValue;
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetResolutionssFromTileCache", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// Fetches CacheMetadata.txt under the given cache URL, falls back to CacheMetadata.json
        /// only when the text request throws, and returns the numbers listed after "Resolutions:".
        /// It returns null for an empty URL, when both requests fail (the second failure is logged
        /// with both URLs), or when nothing matches.
        /// </summary>
        private static double[] GetResolutionsFromURL(string url)
        {
            double[] returnValue = null;
            if(!string.IsNullOrEmpty(url))
            {
                //remove any token details
                var tokenPos = url.IndexOfAny(new char[] { '$' });
                if(tokenPos >= 0)
                {
                    // The token part is cut off just as in GetExtentsFromTileCache, e.g.
                    // "tiles/$token/" becomes "tiles/".
                    url = url.Substring(0, url.IndexOfAny(new char[] { '$' }));
                }

                //first we'll try to load the text file
                var textUrl = $"{url}CacheMetadata.txt";
                //next try getting the json file
                var jsonUrl = $"{url}CacheMetadata.json";

                string r = null;
                try
                {
                    // This class's own GetWebResponse throws on failure instead of returning "404"
                    // or "ERROR", so the JSON fallback is driven by the catch.
                    r = GetWebResponse(textUrl);
                }
                catch(Exception)
                {
                    try
                    {
                        r = GetWebResponse(jsonUrl);
                    }
                    catch(Exception ex)
                    {
                        r = null;
                        ErrorReporter.WriteError($"GetResolutionsFromURL\r\n{textUrl}\r\n{jsonUrl}\r\n", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                    }
                }

                // A body that is exactly "404" or "ERROR" is treated the same as no reply.
                if(!string.IsNullOrEmpty(r) && r != "404" && r != "ERROR")
                {
                    // For example, "Resolutions: 896,448,224" loses its label to give "
                    // 896,448,224", which splits and parses with the invariant culture to [896,
                    // 448, 224]. double.Parse accepts the leading space but throws FormatException
                    // on an empty part, such as one left by a trailing comma or by a label with no
                    // numbers. That exception is not caught here.
                    Regex regex = new Regex(@"Resolutions\: ([0-9\.]*,?\s?)*");
                    var match = regex.Match(r);

                    if(match.Success)
                    {
                        var res = match.Value.Replace("\r\n", "").Replace("Resolutions:", "");
                        var s = res.Split(',');
                        returnValue = Array.ConvertAll(s, item => double.Parse(item, System.Globalization.CultureInfo.InvariantCulture));
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Saves the initial view point, scale, resolution and marker choice in one connector call,
        /// and refreshes the map only when the save succeeds.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool UpdateInitialLocation(string mapConfiguration, double locationX, double locationY, int scale, double resolution, bool showMarker, int iconId)
        {
            var result = false;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();

                result = cCon.UpdateInitialLocation(mapConfiguration, locationX, locationY, scale, resolution, showMarker, iconId);

                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("UpdateInitialLocation", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Writes every map-level setting, including the control and add-in arrays, in a single
        /// connector call. The map is refreshed only when that call succeeds, and exceptions are
        /// logged and rethrown.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool UpdateMapSettings(string mapConfiguration, bool kineticPan, int dpi, int projection, int displayProjection, string proxyHost, bool defaultMap, bool allowAnonymousAccess, int embeddableMapIcon, MapControl[] updatedMapControls, string description, int localKnowledgeId, int searchByAreaIconId, int zoomToCoordinateIconId, AddIn[] updatedAddIns, bool watermarkEnabled, int watermarkID, int reportId, bool annotationLayerEnabled, double geolocationResolution)
        {
            var result = false;
            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.UpdateMapSettings(mapConfiguration, kineticPan, dpi, projection, displayProjection, proxyHost, defaultMap, allowAnonymousAccess, embeddableMapIcon, updatedMapControls, description, localKnowledgeId, searchByAreaIconId, zoomToCoordinateIconId, updatedAddIns, watermarkEnabled, watermarkID, reportId, annotationLayerEnabled, geolocationResolution);

                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("UpdateMapSettings", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Creates a map, as a copy of existingMapName when useExistingMap is true. A positive id
        /// from the connector counts as success. DefaultMapException is rethrown to the client
        /// without being logged; any other exception is logged first.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddNewMap(bool useExistingMap, string existingMapName, string mapName)
        {
            var result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddNewMap(useExistingMap, existingMapName, mapName) > 0;

                // This runs whatever the connector returned, since it sits outside any result
                // check, and loads the named map's configuration.
                ConfigurationManager.ResetMapConfiguration(mapName);
            }
            catch(DefaultMapException ex)
            {
                throw ex;
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddNewMap", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Only deletes through the connector. Unlike the other map writes, it performs no cache
        /// reset or refresh afterwards.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveMap(string mapName)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveMap(mapName);
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveMap", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        //Methods for dealing with Overlays
        [WebMethod, ScriptMethod]
        public static bool AddUpdateWMTSLayer(string mapConfiguration, int layerId, string name, string copyright, string[] url, string layerName, string matrixSet, int buffer, string requestEncoding, bool visible, int imageFormatId, string formatSuffix, int transitionEffectId, bool imageCheckBox, bool includeInLayerTree, int projectionId, bool isBaseLayer, string style, WMTSSettings settings, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword, string apiKey, string apiKeyParam)
        {
            // The overlay methods from here on share one pattern: a single writer-connector call;
            // success judged by its result, which is a positive count or id for most and a bool
            // for this one; a map refresh through UpdateConfiguration only on success; and
            // log-then-rethrow on exceptions. Proxy, API key and credential arguments are passed
            // to the connector as received.
            var result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateWMTSLayer(mapConfiguration, layerId, name, copyright, url, layerName, matrixSet, buffer, requestEncoding, visible, imageFormatId, formatSuffix, transitionEffectId, imageCheckBox, includeInLayerTree, projectionId, isBaseLayer, style, settings, useProxy, proxyUrl, proxyUserName, proxyPassword, apiKey, apiKeyParam);
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateWMTSLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// A positive count from the connector means at least one row was removed. Zero leaves the
        /// map unrefreshed and returns false.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveWMTSLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveWMTSLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveWMTSLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Requests the service's GetCapabilities document, parses it as XML and builds
        /// WMTSSettings from the wmts:Contents node. When the root or Contents node is absent, the
        /// result is null. When anything throws, the result is a WMTSSettings with ErrorState set
        /// and the exception's message, so the client receives an error object instead of a fault.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static WMTSSettings GetWMTSCapabilities(string url, string apiKey, string apiKeyParam, bool useAuthentication, string userName, string password)
        {
            WMTSSettings settings = null;
            try
            {
				// A '?' already in the URL means a query string exists, so the parameter is joined
				// with '&'. For example, "svc" becomes "svc?request=GetCapabilities" and
				// "svc?map=a" becomes "svc?map=a&request=GetCapabilities".
				string capabilitiesUrl = string.Format("{0}{1}request=GetCapabilities", url, url.Contains("?") ? "&" : "?");
				// The key is appended only when both the key and its parameter name are non-empty;
				// parameter "key" with value "k1" adds "&key=k1".
				if(!string.IsNullOrEmpty(apiKey) && !string.IsNullOrEmpty(apiKeyParam))
					capabilitiesUrl = $"{capabilitiesUrl}&{apiKeyParam}={apiKey}";

				XmlDocument xmlDoc = new XmlDocument();
                var response = GetWebResponse(capabilitiesUrl, useAuthentication, userName, password);
                xmlDoc.LoadXml(response);
                // XPath cannot match namespaced elements without a prefix, so the WMTS namespace
                // is bound to "wmts" for the lookups below. The manager with all its prefixes is
                // also passed on to WMTSSettings.
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
				nsmgr.AddNamespace("wmts", "http://www.opengis.net/wmts/1.0");
				nsmgr.AddNamespace("gml", "http://www.opengis.net/gml");
                nsmgr.AddNamespace("ns", "http://localhost/wmts/ns");
                nsmgr.AddNamespace("osgb", "http://www.ordnancesurvey.co.uk/xml/namespaces/osgb");
                nsmgr.AddNamespace("ows", "http://www.opengis.net/ows/1.1");
                nsmgr.AddNamespace("xlink", "http://www.w3.org/1999/xlink");
                nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");


				XmlNode rootNode = xmlDoc.SelectSingleNode($"wmts:Capabilities", nsmgr);
                
                
                if(rootNode != null)
                {
                    XmlNode contentsNode = rootNode.SelectSingleNode($"wmts:Contents", nsmgr);
                    if(contentsNode != null)
                    {
                        settings = new WMTSSettings(contentsNode, nsmgr);
                    }
                }
            }
            catch(Exception ex)
            {
                // The error result replaces any partial settings, and ErrorMessage holds only the
                // outermost exception's message.
                settings = new WMTSSettings() { ErrorState = true, ErrorMessage = ex.Message };
                ErrorReporter.WriteError("GetWMTSCapabilities", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            return settings;
        }

        /// <summary>
        /// Takes every WMS layer option as a separate argument and passes them to the connector in
        /// the same order. Many neighbouring arguments share a type, so adding or moving one needs
        /// matching changes here, in the connector call and in the client. Success is a positive
        /// connector result.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateWMSLayer(string mapConfiguration, int layerId, string name, string[] url, string copyright, int buffer, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionId, int transitionEffectID, int imageFormatID, bool showLegendButton, bool imageCheckbox, string legendUrl, int legendImageHeight, int legendImageWidth, string exceptions, string abstractText, int tileHeight, int tileWidth, bool displayOutsideMaxExtent, int numOfZoomLevels, string[] layers, bool singleTile, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword)
        {
            var result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateWMSLayer(mapConfiguration, layerId, name, url, copyright, buffer, version, isBaseLayer, includeInLayerTree, visible, projectionId, transitionEffectID, imageFormatID, showLegendButton, imageCheckbox, legendUrl, legendImageHeight, legendImageWidth, exceptions, abstractText, tileHeight, tileWidth, displayOutsideMaxExtent, numOfZoomLevels, layers, singleTile, useProxy, proxyUrl, proxyUserName, proxyPassword) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateWMSLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes one WMS overlay; as with the other removers, only a positive count triggers the
        /// map refresh.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveWMSLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveWMSLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveWMSLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Fetches WMS GetCapabilities, reads the version attribute and the service abstract, and
        /// lists every Layer element by title and name. Failures of any kind are logged and
        /// returned in ErrorState and ErrorMessage on the same settings object, with Layers left
        /// unset.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static WMSSettings GetWMSLayersFromCapabilities(string url, bool useAuthentication, string userName, string password)
        {
            var settings = new WMSSettings();
            try
            {
                List<WMSLayerInfo> layers = new List<WMSLayerInfo>();
                // service=WMS is always added here, unlike the WMTS request; the choice between
                // '?' and '&' follows the same rule.
                string capabilitiesUrl = string.Format("{0}{1}request=GetCapabilities&service=WMS", url, url.Contains("?") ? "&" : "?");

                string s = GetWebResponse(capabilitiesUrl, useAuthentication, userName, password);

                XmlDocument xml = new XmlDocument();
                xml.LoadXml(s);
                
                string prefix = "wms:";

                XmlNamespaceManager xnm = new XmlNamespaceManager(xml.NameTable);
                xnm.AddNamespace("gml", "http://www.opengis.net/gml");
                xnm.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");

                // When the document declares a default namespace, XPath needs a prefix to reach
                // its elements, so that namespace is bound to "wms" and used in every path below.
                // Without a default xmlns, the prefix becomes empty and bare names are used.
                if(xml.DocumentElement.Attributes["xmlns"] != null)
                {
                    xnm.AddNamespace("wms", xml.DocumentElement.Attributes["xmlns"].Value);
                }
                else
                {
                    prefix = "";
                }

                // Picks the first element whose name contains "Capabilities", so the root is found
                // whatever its exact name. If no such element exists, rootNode is null and the
                // next line throws into the catch.
                var rootNode = xml.SelectSingleNode("//*[contains(name(), 'Capabilities')]");

                settings.Version = rootNode.Attributes["version"].Value;

                // If there is no Service/Abstract node, InnerText throws, which lands in the catch
                // and marks the whole result as an error.
                settings.AbstractText = rootNode.SelectSingleNode($"{prefix}Service /{prefix}Abstract", xnm).InnerText;

                // The // axis selects nested layers as well as top-level ones, so group layers and
                // their children all appear in the flat list.
                var nodes = xml.SelectNodes($"//{prefix}Layer", xnm);

                foreach(XmlNode node in nodes)
                {
                    string layerName = "";
                    if(node.SelectSingleNode($"{prefix}Name", xnm) != null)
                    {
                        layerName = node.SelectSingleNode($"{prefix}Name", xnm).InnerText;
                    }

                    string layerTitle = "";
                    if(node.SelectSingleNode($"{prefix}Title", xnm) != null)
                    {
                        layerTitle = node.SelectSingleNode($"{prefix}Title", xnm).InnerText;
                    }

                    // A layer without a Name uses its Title as the Name; for example, Title
                    // "Roads" with no Name gives Name "Roads". A layer with neither gets empty
                    // strings.
                    layers.Add(new WMSLayerInfo() { Title = layerTitle, Name = !string.IsNullOrEmpty(layerName) ? layerName : layerTitle });
                }

                settings.Layers = layers.ToArray();
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetWMSLayersFromCapabilities", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                settings.ErrorMessage = ex.Message;
                settings.ErrorState = true;
            }

            return settings;
        }

        /// <summary>
        /// Saves a layer that is expanded from a capabilities document, with its grouping and
        /// visibility options, and refreshes the map on a positive connector result.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateWMSFromCapabilitiesLayer(string mapConfiguration, int layerId, string name, string[] url, bool individualDataLayers, bool individualBaseLayers, int baseLayerImageFormatID, int dataLayerImageFormatID, bool onlyAddLeafLayers, bool dataLayersInitiallyVisible, int transitionEffectID, bool expandBaseLayerGroup, bool expandDataLayerGroup, bool singleTile, string copyright, int buffer, string initialVisibleBaseLayer, string sld, bool showLegendButton, bool imageCheckBox, bool compositeDataLayer, int projectionID, string exceptions, int tileWidth, int tileHeight, bool sortGroups, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword)
        {
            var result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateWMSFromCapabilitiesLayer(mapConfiguration, layerId, name, url, individualDataLayers, individualBaseLayers, baseLayerImageFormatID, dataLayerImageFormatID, onlyAddLeafLayers, dataLayersInitiallyVisible, transitionEffectID, expandBaseLayerGroup, expandDataLayerGroup, singleTile, copyright, buffer, initialVisibleBaseLayer, sld, showLegendButton, imageCheckBox, compositeDataLayer, projectionID, exceptions, tileWidth, tileHeight, sortGroups, useProxy, proxyUrl, proxyUserName, proxyPassword) > 0;

                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateWMSFromCapabilitiesLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes such a layer; a zero count leaves the map unrefreshed.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveWMSFromCapabilitiesLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveWMSFromCapabilitiesLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveWMSFromCapabilitiesLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Saves a WFS overlay, including the geometry name, feature prefix and namespace that
        /// GetWFSLayerSettings can fill in beforehand.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateWFSLayer(string mapConfiguration, int layerId, string name, string[] url, string copyright, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionID, int transitionEffectID, bool imageCheckbox, string geometryName, string featurePrefix, string featureNamespace, string maxFeatures, bool getSchemaData, int mapStyleID, string layerName, bool isServer)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateWFSLayer(mapConfiguration, layerId, name, url, copyright, version, isBaseLayer, includeInLayerTree, visible, projectionID, transitionEffectID, imageCheckbox, geometryName, featurePrefix, featureNamespace, maxFeatures, getSchemaData, mapStyleID, layerName, isServer) > 0;

                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateWFSLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes a WFS overlay and refreshes the map only when the connector reports a removed
        /// row.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveWFSLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveWFSLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveWFSLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Fetches the WFS GetCapabilities document, picks a parser class from the document's
        /// version attribute and returns the layer list it produces. An unsupported or absent
        /// version, like any exception, comes back as ErrorState with a message rather than a
        /// thrown fault.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static WFSSettings GetWFSLayers(string url)
        {
            var wfs = new WFSSettings() { GeometryColumn = "", FeatureNameSpace = "", FeaturePrefix = "", LayerName = "", Version = "", Url = url };
            try
            {
                // Trailing '?' characters are trimmed before the fixed query is appended, so
                // "svc?" and "svc" both become "svc?service=wfs&request=getcapabilities".
                string capabilitiesUrl = string.Format("{0}?service=wfs&request=getcapabilities", wfs.Url.TrimEnd(new char[] { '?' }));
                string s = GetWebResponse(capabilitiesUrl);

                XmlDocument xml = new XmlDocument();
                xml.LoadXml(s);

                // A root without a version attribute gives an empty string here, which leads to
                // the "Unable to determine wfs version" error result below.
                var version = xml.DocumentElement.Attributes["version"] != null ? xml.DocumentElement.Attributes["version"].Value : "";

                if(!string.IsNullOrEmpty(version))
                {
                    // The parser is found by name in the assembly that holds WFSParserBase:
                    // version "1.1.0" maps to the type
                    // Talbenor.Configuration.Parser.WFSVersion1_1_0. Supporting another version
                    // means adding a class that follows this naming pattern and has a public
                    // parameterless constructor, which GetConstructor with an empty type array
                    // requires.
                    var type = typeof(WFSParserBase).Assembly.GetType("Talbenor.Configuration.Parser.WFSVersion" + version.Replace(".", "_"));
                    var types = new Type[0]; ;
                    if(type != null)
                    {
                        ConstructorInfo cnst = type.GetConstructor(types);
                        WFSParserBase parseClass = cnst.Invoke(types) as WFSParserBase;

                        wfs.Version = version;
                        wfs.Layers = parseClass.GetWFSLayers(xml);
                    }
                    else
                    {
                        var errorMessage = string.Format("Unsupported WFS version: {0}", version);
                        ErrorReporter.WriteError("GetWFSLayers", errorMessage, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                        wfs.ErrorState = true;
                        wfs.ErrorMessage = errorMessage;
                    }
                }
                else
                {
                    var errorMessage = "Unable to determine wfs version";
                    ErrorReporter.WriteError("GetWFSLayers", errorMessage, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                    wfs.ErrorState = true;
                    wfs.ErrorMessage = errorMessage;
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetWFSLayers", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                wfs.ErrorState = true;
                wfs.ErrorMessage = ex.Message;
            }

            return wfs;
        }

        /// <summary>
        /// Calls DescribeFeatureType for the chosen layer and fills in the target namespace, a
        /// prefix derived from it, and the geometry column. The layer name loses that prefix if it
        /// carries it. The settings object passed in is modified and returned. There is no catch,
        /// so request or parse failures reach the client unlogged.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static WFSSettings GetWFSLayerSettings(WFSSettings settings)
        {
            var url = "";

            // Only one trailing '?' is removed here, because the query below supplies its own '?'.
            if(settings.Url.EndsWith("?"))
            {
                settings.Url = settings.Url.Remove(settings.Url.LastIndexOf("?"), 1);
            }

            url = string.Format("{0}?request=DescribeFeatureType&version={1}&service=WFS&typename={2}", settings.Url, settings.Version, settings.LayerName);
            string s = GetWebResponse(url);

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(s);

            XmlNamespaceManager xnm = new XmlNamespaceManager(xml.NameTable);
            xnm.AddNamespace("gml", "http://www.opengis.net/gml");
            xnm.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");

            XmlNode featureTypeNode = xml.SelectSingleNode("xsd:schema", xnm);
            settings.FeatureNameSpace = null;
            if(featureTypeNode != null)
            {
                settings.FeatureNameSpace = featureTypeNode.Attributes["targetNamespace"].Value;
            }

            settings.FeaturePrefix = null;
            if(!string.IsNullOrEmpty(settings.FeatureNameSpace))
            {
                // The prefix is the last '/'-separated segment of the namespace, so a namespace
                // ending in "/roads" gives "roads". A namespace ending in '/' gives an empty
                // prefix.
                settings.FeaturePrefix = settings.FeatureNameSpace.Split(new char[] { '/' })[settings.FeatureNameSpace.Split(new char[] { '/' }).Length - 1];
            }

            // Finds the first element under the schema's complex-type sequence whose type is
            // gml:GeometryPropertyType. A geometry declared with any other type string leaves
            // GeometryColumn null.
            XmlNode propertyNode = xml.SelectSingleNode("xsd:schema/xsd:complexType/xsd:complexContent/xsd:extension/xsd:sequence/xsd:element[@type='gml:GeometryPropertyType']", xnm);
            settings.GeometryColumn = null;
            if(propertyNode != null) settings.GeometryColumn = propertyNode.Attributes["name"].Value;

            // For example, prefix "roads" and LayerName "roads:main" give LayerName "main". A name
            // without that prefix is left as it is.
            if(settings.LayerName.StartsWith($"{settings.FeaturePrefix}:"))
            {
                settings.LayerName = settings.LayerName.Remove(0, settings.FeaturePrefix.Length + 1);
            }

            return settings;
        }

        /// <summary>
        /// Reads the cache's resolutions before saving, so the connector can store them with the
        /// layer. GetResolutionsFromURL returns null when no metadata is found, and that null is
        /// passed on. Only url[0] is used to find the metadata, and an empty url array throws into
        /// the catch.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateTileCacheLayer(string mapConfiguration, int layerId, string name, string[] url, string layer, int imageFormatID, bool imageCheckBox, int transitionEffectID, bool includeInLayerTree, int projectionID, bool visible, int tileHeight, int tileWidth, string copyright, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword)
        {
            var result = false;

            try
            {
                string tileCacheURL = null;
                // Example: url[0] "tiles" with layer "roads" gives "tiles/roads/", and "tiles/"
                // gives the same.
                if(!url[0].EndsWith("/"))
                {
                    tileCacheURL = string.Format("{0}/{1}/", url[0], layer);
                }
                else
                    tileCacheURL = string.Format("{0}{1}/", url[0], layer);

                var resolutions = GetResolutionsFromURL(tileCacheURL);

                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateTileCacheLayer(mapConfiguration, layerId, name, url, layer, imageFormatID, imageCheckBox, transitionEffectID, includeInLayerTree, projectionID, visible, tileHeight, tileWidth, copyright, useProxy, proxyUrl, proxyUserName, proxyPassword, resolutions) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateTileCacheLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        [WebMethod, ScriptMethod]
        public static bool RemoveTileCacheLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveTileCacheLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveTileCacheLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Same resolution lookup as AddUpdateTileCacheLayer, but without a layer folder: "tiles"
        /// becomes "tiles/", and "tiles/" is used unchanged.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateXYZLayer(string mapConfiguration, int layerId, string name, string[] url, bool visible, bool showImageCheckBox, int projectionID, string copyright, int tileHeight, int tileWidth, int transitionEffectId, bool useProxy, string proxyUrl, string proxyUserName, string proxyPassword)
        {
            var result = false;

            try
            {
                string tileCacheURL = null;
                if(!url[0].EndsWith("/"))
                {
                    tileCacheURL = string.Format("{0}/", url[0]);
                }
                else
                    tileCacheURL = url[0];
                var resolutions = GetResolutionsFromURL(tileCacheURL);

                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateXYZLayer(mapConfiguration, layerId, name, url, visible, showImageCheckBox, projectionID, copyright, tileHeight, tileWidth, transitionEffectId, useProxy, proxyUrl, proxyUserName, proxyPassword, resolutions) > 0;

                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateXYZLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes an XYZ overlay; the map is refreshed only on a positive count.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveXYZLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveXYZLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveXYZLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Saves a slippy-map tile overlay with its zoom-level count and projection flag, following
        /// the shared overlay pattern.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateOSMLayer(string mapConfiguration, int layerId, string name, string[] url, bool sphericalMercator, bool showImageCheckBox, bool visible, string copyright, int numZoomLevels)
        {
            var result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateOSMLayer(mapConfiguration, layerId, name, url, sphericalMercator, showImageCheckBox, visible, copyright, numZoomLevels) > 0;

                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateOSMLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes that tile overlay by id, with the usual positive-count rule.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveOSMLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveOSMLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveOSMLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Saves an overlay that reads from the given url and path, with the usual positive-result
        /// rule and map refresh.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateGeognoSIS8Layer(string mapConfiguration, int layerId, string name, string url, int projectionID, bool expandDataLayerGroups, string copyright, int tileHeight, int tileWidth, string swdPath, int photometricInterpretationID, bool includeInLayerTree, bool singleTile)
        {
            var result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateGeognoSIS8Layer(mapConfiguration, layerId, name, url, projectionID, expandDataLayerGroups, copyright, tileHeight, tileWidth, swdPath, photometricInterpretationID, includeInLayerTree, singleTile) > 0;

                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateGeognoSIS8Layer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes that overlay type by id and refreshes the map only when a row was removed.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveGeognoSIS8Layer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveGeognoSIS8Layer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveGeognoSIS8Layer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// There is no try/catch here, so a connector failure reaches the client without being
        /// logged. Success and the map refresh follow the usual positive-result rule.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateBingLayer(string mapConfiguration, int layerId, string layerName, int layerType, string apiKey, bool layerVisible)
        {
            var cCon = TalbenorUtilities.GetWriterConfigConnector();
            var result = cCon.AddUpdateBingLayer(mapConfiguration, layerId, layerName, layerType, apiKey, layerVisible) > 0;
            if(result)
            {
                UpdateConfiguration(mapConfiguration);
            }
            return result;
        }

        /// <summary>
        /// Removes the layer saved by the method above; unlike that method, it logs and rethrows
        /// errors.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveBingLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveBingLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveBingLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Like the method at 1706, this has no try/catch. The layer is identified by name and
        /// path, and the map is refreshed on a positive result.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateAdditionalGeognoSIS8Layer(string mapConfiguration, int layerId, string layerName, string path)
        {
            var cCon = TalbenorUtilities.GetWriterConfigConnector();
            var result = cCon.AddUpdateAdditionalGeognoSIS8Layer(mapConfiguration, layerId, layerName, path) > 0;
            if(result)
            {
                UpdateConfiguration(mapConfiguration);
            }
            return result;
        }

        /// <summary>
        /// Note the connector method name here differs in word order from this page method's name.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveAdditionalGeognoSIS8Layer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveGeognoSIS8AdditionalLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveAdditionalGeognoSIS8Layer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Takes the same arguments as AddUpdateWMSLayer without the proxy settings, and writes
        /// them through the connector's additional-layer call.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateAdditionalWMSLayer(string mapConfiguration, int layerId, string name, string[] url, string copyright, int buffer, string version, bool isBaseLayer, bool includeInLayerTree, bool visible, int projectionId, int transitionEffectID, int imageFormatID, bool showLegendButton, bool imageCheckbox, string legendUrl, int legendImageHeight, int legendImageWidth, string exceptions, string abstractText, int tileHeight, int tileWidth, bool displayOutsideMaxExtent, int numOfZoomLevels, string[] layers, bool singleTile)
        {
            var result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateAdditionalWMSLayer(mapConfiguration, layerId, name, url, copyright, buffer, version, isBaseLayer, includeInLayerTree, visible, projectionId, transitionEffectID, imageFormatID, showLegendButton, imageCheckbox, legendUrl, legendImageHeight, legendImageWidth, exceptions, abstractText, tileHeight, tileWidth, displayOutsideMaxExtent, numOfZoomLevels, layers, singleTile) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateAdditionalWMSLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes an additional WMS layer; a zero count leaves the map unrefreshed.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveAdditionalWMSLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveAdditionalWMSLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveAdditionalWMSLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Stores a hosted base-map overlay, whose type is chosen by layerTypeValue, and refreshes
        /// the map on a positive result.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateGoogleLayer(string mapConfiguration, int layerId, string name, bool isBaseLayer, bool includeInLayerTree, bool sphericalMercator, int layerTypeValue)
        {
            var result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateGoogleLayer(mapConfiguration, layerId, name, isBaseLayer, includeInLayerTree, sphericalMercator, layerTypeValue) > 0;

                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateGoogleLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes that hosted overlay by id under the shared remove pattern.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveGoogleLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveGoogleLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveGoogleLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Saves a tile-service overlay whose grid is described by origin, factor, increment and
        /// initial size; all values go to the connector as given.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool AddUpdateGeognoSISTileServiceLayer(string mapConfiguration, int layerId, string name, bool visible, string url, string copyright, string layer, bool isBaseLayer, bool includeInLayerTree, int projectionID, int imageFormatID, double factor, int increment, int initialSize, double originX, double originY, int tileWidth, int tileHeight, int transitionEffect, int buffer)
        {
            var result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.AddUpdateGeognoSISTileServiceLayer(mapConfiguration, layerId, name, visible, url, copyright, layer, isBaseLayer, includeInLayerTree, projectionID, imageFormatID, factor, increment, initialSize, originX, originY, tileWidth, tileHeight, transitionEffect, buffer) > 0;

                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateGeognoSISTileServiceLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Removes a tile-service overlay and refreshes the map when a row was removed.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveGeognoSISTileServiceLayer(string mapConfiguration, int layerId)
        {
            bool result = false;

            try
            {
                var cCon = TalbenorUtilities.GetWriterConfigConnector();
                result = cCon.RemoveGeognoSISTileServiceLayer(mapConfiguration, layerId) > 0;
                if(result)
                {
                    UpdateConfiguration(mapConfiguration);
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveGeognoSISTileServiceLayer", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Builds the layers management control outside any page lifecycle and sets the id and
        /// script placeholder it will use. It returns the string produced by GetLayerControls, for
        /// the client to insert into the page.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string RefreshLayersControl(string id, string placeholderName, string mapConfiguration)
        {
            var ctrl = new ManageLayersControl();
            ctrl.ID = id;
            ctrl.ScriptContentPlaceHolder = placeholderName;
            return ctrl.GetLayerControls(id, mapConfiguration);
        }

        /// <summary>
        /// Same approach for the templates control; no map name is needed because templates are not
        /// tied to a map here.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string RefreshTemplatesControl(string id, string placeholderName)
        {
            var ctrl = new ManageTemplatesControl();
            ctrl.ID = id;
            ctrl.ScriptContentPlaceHolder = placeholderName;
            return ctrl.GetTemplateControls(id);
        }

        /// <summary>
        /// Returns all templates through a freshly built templates control, without rendering it.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static TemplateData[] GetTemplates()
        {
            var ctrl = new ManageTemplatesControl();
            return ctrl.GetAllTemplates();
        }

        /// <summary>
        /// Same as RefreshLayersControl, but for the additional-layers control of the given map.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string RefreshAdditionalLayersControl(string id, string placeholderName, string mapConfiguration)
        {
            var ctrl = new ManageAdditionalLayersControl();
            ctrl.ID = id;
            ctrl.ScriptContentPlaceHolder = placeholderName;
            return ctrl.GetLayerControls(id, mapConfiguration);
        }

        /// <summary>
        /// Returns a new empty object whatever the arguments; neither argument is read.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object CheckAddPrincipal(string principalName, bool group)
        {
            return new object();
        }

        /// <summary>
        /// Looks up a role by id and returns its map and add-in permissions together with the role
        /// id. An unknown id gives null, and exceptions are logged and rethrown.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object GetGroupPermissions(string roleId)
        {
            object returnValue = null;

            try
            {
                var roleManager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationRoleManager>();
                var role = roleManager.FindById(roleId);
                if(role != null)
                {
                    returnValue = new
                    {
                        maps = role.Maps,
                        addins = role.AddIns,
                        UserGroup = roleId
                    };
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetGroupPermission", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// User counterpart of GetGroupPermissions: returns null for an unknown id, and the
        /// permissions plus the id otherwise.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object GetUserPermissions(string userId)
        {
            object returnValue = null;

            try
            {
                var userManager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>();
                var user = userManager.FindById(userId);
                if(user != null)
                {
                    returnValue = new
                    {
                        maps = user.Maps,
                        addins = user.AddIns,
                        Principal = userId
                    };
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetUserPermission", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// Returns only the email, user name, lock flag and id of the user, or null when the id
        /// matches no user.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object GetUserInformation(string userId)
        {
            object returnValue = null;

            try
            {
                var userManager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>();
                var user = userManager.FindById(userId);
                if(user != null)
                {
                    returnValue = new
                    {
                        email = user.Email,
                        userName = user.UserName,
                        isLocked = user.IsLockedOut,
                        userId = userId
                    };
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetUserInformation", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return returnValue;
        }

        /// <summary>
        /// Replaces the role's map and add-in permission collections with the arrays sent by the
        /// client, so anything left out is dropped from the role. An unknown role id or a failed
        /// update returns false after logging; exceptions are logged and rethrown.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool UpdateGroupPermissions(string roleId, ApplicationMap[] mapPermissions, ApplicationAddIn[] addInPermissions)
        {
            bool result = false;

            try
            {
                var roleManager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationRoleManager>();
                var role = roleManager.FindById(roleId);
                if(role != null)
                {
                    role.Maps = mapPermissions;
                    role.AddIns = addInPermissions;
                    var r = roleManager.Update(role);
                    result = r.Succeeded;
                    if(!result)
                    {
                        ErrorReporter.WriteError("UpdateGroupPermissions", r.Errors.ToString(), Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                    }
                }
                else
                {
                    ErrorReporter.WriteError("UpdateGroupPermissions", $"cannot find role {roleId}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("UpdateGroupPermissions", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return result;
        }

        /// <summary>
        /// Same replacement of permission collections for a single user, with the same
        /// false-on-failure and rethrow-on-exception rules.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool UpdateUserPermissions(string userId, ApplicationMap[] mapPermissions, ApplicationAddIn[] addInPermissions)
        {
            bool result = false;

            try
            {
                var userManager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>();
                var user = userManager.FindById(userId);
                if(user != null)
                {
                    user.Maps = mapPermissions;
                    user.AddIns = addInPermissions;
                    var r = userManager.Update(user);
                    result = r.Succeeded;
                    if(!result)
                    {
                        ErrorReporter.WriteError("UpdateUserPermissions", r.Errors.FirstOrDefault(), Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                    }
                }
                else
                {
                    ErrorReporter.WriteError("UpdateUserPermissions", $"cannot find user {userId}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                }
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("UpdateUserPermissions", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Convenience overload that makes the request without explicit credentials, so the default
        /// credentials are sent.
        /// </summary>
        public static string GetWebResponse(string url)
        {
            return GetWebResponse(url, false, "", "");
        }
        /// <summary>
        /// Sends a request with WebRequest's default method, GET, and returns the whole body as a
        /// string. Any failure, including an HTTP error status that GetResponse raises as a
        /// WebException, is logged and rethrown; GetResolutionsFromURL relies on this for its
        /// fallback.
        /// </summary>
        public static string GetWebResponse(string url, bool useAuthorisation, string userName, string password)
        {
            var returnValue = "";

            try
            {
                WebRequest request = WebRequest.Create(url);
                
                if(useAuthorisation)
                {
                    NetworkCredential nc = new NetworkCredential(userName, password);

                    Uri webURI = new Uri(url);
                    CredentialCache cc = new CredentialCache();
                    // The credential is registered for this exact URI and the Basic scheme, so it
                    // is offered when that URI challenges for Basic authentication. Without
                    // authorisation, DefaultCredentials sends the identity the application runs
                    // under.
                    cc.Add(webURI, "Basic", nc);

                    request.Credentials = cc;
                }
                else
                    request.Credentials = CredentialCache.DefaultCredentials;

                // Get the response. 
                WebResponse response = request.GetResponse();
                // Display the status.
                Console.WriteLine(((HttpWebResponse)response).StatusDescription);

                // Get the stream containing content returned by the server. 
                Stream stream = response.GetResponseStream();
                // Open the stream using a StreamReader for easy access.
                StreamReader streamReader = new StreamReader(stream);

                // ReadToEnd uses the StreamReader's default decoding, which is UTF-8 unless a byte
                // order mark says otherwise.
                returnValue = streamReader.ReadToEnd();

                // Cleanup the streams and the response.
                streamReader.Close();
                response.Close(); 
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetWebResponse", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return returnValue;

        }

        /// <summary>
        /// Saves the connection through ConfigurationManager and stores the returned id on the same
        /// object before returning it, so a newly added connection comes back with its id. The SQL
        /// Server, web service, Oracle, PostGIS and SQLite savers below follow the same pattern.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static DBConnectionBase AddUpdateAccessConnection(AccessConnection connectionString)
        {
            try
            {
                connectionString.ID = ConfigurationManager.AddUpdateConnectionString(connectionString);
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateAccessConnection", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return connectionString;
        }

        /// <summary>
        /// Tries the connection through ConnectionTester and returns its verdict. There is no
        /// catch, so an exception from the tester reaches the client.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool TestAccessDBConnection(AccessConnection connectionString)
        {
            var connectionTester = new ConnectionTester();
            return connectionTester.TestConection(connectionString);
        }

        /// <summary>
        /// Same save-and-return-id pattern, for SQL Server connection details.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static DBConnectionBase AddUpdateSQLServerConnection(SQLServerConnection connectionString)
        {
            try
            {
                connectionString.ID = ConfigurationManager.AddUpdateConnectionString(connectionString);
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateSQLServerConnection", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return connectionString;
        }

        [WebMethod, ScriptMethod]
        public static bool TestSQLServerDBConnection(SQLServerConnection connectionString)
        {
            var connectionTester = new ConnectionTester();
            return connectionTester.TestConection(connectionString);
        }

        /// <summary>
        /// Same pattern, for a web service connection.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static DBConnectionBase AddUpdateWebServiceConnection(WebServiceConnection connectionString)
        {
            try
            {
                connectionString.ID = ConfigurationManager.AddUpdateConnectionString(connectionString);
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateWebServiceConnection", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return connectionString;
        }

        [WebMethod, ScriptMethod]
        public static bool TestWebServiceConnection(WebServiceConnection connectionString)
        {
            var connectionTester = new ConnectionTester();
            return connectionTester.TestConection(connectionString);
        }

        /// <summary>
        /// Same pattern, for Oracle connection details.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static DBConnectionBase AddUpdateOracleConnection(OracleConnection connectionString)
        {
            try
            {
                connectionString.ID = ConfigurationManager.AddUpdateConnectionString(connectionString);
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateOracleConnection", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return connectionString;
        }

        [WebMethod, ScriptMethod]
        public static bool TestOracleDBConnection(OracleConnection connectionString)
        {
            var connectionTester = new ConnectionTester();
            return connectionTester.TestConection(connectionString);
        }

        /// <summary>
        /// Same pattern, for PostGIS connection details.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static DBConnectionBase AddUpdatePostGisConnection(PostGisConnection connectionString)
        {
            try
            {
                connectionString.ID = ConfigurationManager.AddUpdateConnectionString(connectionString);
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdatePostGisConnection", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return connectionString;
        }

        [WebMethod, ScriptMethod]
        public static bool TestPostGisDBConnection(PostGisConnection connectionString)
        {
            var connectionTester = new ConnectionTester();
            return connectionTester.TestConection(connectionString);
        }

        /// <summary>
        /// Same pattern, for a SQLite connection.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static DBConnectionBase AddUpdateSQLiteConnection(SQLiteConnection connectionString)
        {
            try
            {
                connectionString.ID = ConfigurationManager.AddUpdateConnectionString(connectionString);
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddUpdateSQLiteConnection", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }

            return connectionString;
        }

        [WebMethod, ScriptMethod]
        public static bool TestSQLiteDBConnection(SQLiteConnection connectionString)
        {
            var connectionTester = new ConnectionTester();
            return connectionTester.TestConection(connectionString);
        }
        
        /// <summary>
        /// The initial true is always either replaced by the ConfigurationManager result or skipped
        /// by a rethrown exception.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveDatabaseConnection(int connectionStringID)
        {
            bool returnValue = true;
            try
            {
                returnValue = ConfigurationManager.RemoveConnectionString(connectionStringID);
            }
            catch (Exception ex)
            {
                ErrorReporter.WriteError("RemoveDatabaseConnection", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
            return returnValue;
        }
        
        /// <summary>
        /// Builds the database connections control and returns the string from GetDBControls, as
        /// the other Refresh methods do for their controls.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string RefreshConnectionsControl(string id, string placeholderName)
        {
            var ctrl = new ManageDatabaseConnectionsControl();
            ctrl.ID = id;
            ctrl.ScriptContentPlaceHolder = placeholderName;
            return ctrl.GetDBControls(id);
        }

        /// <summary>
        /// Returns the id when the proxy entry was removed, and -1 when ConfigurationManager
        /// reported failure, so the client can tell which row to drop. Exceptions are logged and
        /// rethrown.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static int RemoveProxy(int id)
        {
            bool success = false;
            try
            {
                success = ConfigurationManager.RemoveProxy(id);
                if (!success)
                    id = -1;
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("RemoveProxy", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
            return id;
        }

        /// <summary>
        /// Adds an allowed host and returns the entry ConfigurationManager created for it; errors
        /// are logged and rethrown.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static AllowedHost AddProxy(string allowedHost)
        {
            AllowedHost result = null;
            try
            {
                result = ConfigurationManager.AddProxy(allowedHost);
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddProxy", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// Creates the search connector named by the connector string and asks it for the tables of
        /// the named connection; failures are logged and rethrown.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string[] GetTables(string connector, string connectionName)
        {
            string[] returnValue = null;

            try
            {
                var cnct = LoadConnector(connector);

                returnValue = cnct.GetTables(connectionName);
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("GetTables", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw e;
            }

            return returnValue;
        }

        /// <summary>
        /// Same connector loading as GetTables, then lists the columns of one table.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static string[] GetColumns(string connector, string connectionName, string table)
        {
            string[] returnValue = null;

            try
            {
                var cnct = LoadConnector(connector);

                returnValue = cnct.GetColumns(connectionName, table);
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("GetColumns", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw e;
            }

            return returnValue;
        }

        /// <summary>
        /// Expects "ClassName, AssemblyName": the part before the first comma is the full type
        /// name, and the next part is the assembly to load. For example, "A.B.Search, A.B" gives
        /// class "A.B.Search" from assembly "A.B". Further comma-separated parts are ignored, and a
        /// string without a comma throws IndexOutOfRangeException.
        /// </summary>
        private static ISingleSearch LoadConnector(string connector)
        {
            var s = connector.Split(new char[] { ',' });
            string className = s[0].Trim();
            string assemblyPath = s[1].Trim();

            var ass = Assembly.Load(assemblyPath);
            var type = ass.GetType(className);
            // Only a concrete class that implements ISingleSearch is accepted, so any other type
            // named in the string is rejected before it is constructed. Activator.CreateInstance
            // then needs a public parameterless constructor.
            if(type == null || !type.IsClass || type.IsAbstract || !typeof(ISingleSearch).IsAssignableFrom(type))
            {
                throw new ArgumentException($"{className} is not a search connector", nameof(connector));
            }
            return (ISingleSearch)Activator.CreateInstance(type);
        }

        /// <summary>
        /// Saves a search, resets the search cache, then refreshes every map, because each map's
        /// layer control is built with its searches. There is no try/catch: failures reach the
        /// client unlogged, and a failure inside the refresh loop leaves the search saved but later
        /// maps unrefreshed.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static SingleSearchData AddUpdateSingleSearch(SingleSearchData singleSearch)
        {
            var cCon = TalbenorUtilities.GetWriterConfigConnector();
            
            singleSearch = cCon.AddUpdateSingleSearch(singleSearch);

            // The reset comes before the loop, so each refreshed map reads the updated searches.
            ConfigurationManager.ResetSearches();

            // Once the searches are updated we need to refresh the layer control cookies.
            ConfigurationDataSet.MapDataTable maps = ConfigurationManager.GetAllMaps();
            foreach (System.Data.DataRow r in maps.Rows)
            {
                UpdateConfiguration(r[maps.MapNameColumn].ToString());
            }
            return singleSearch;
        }

        /// <summary>
        /// Removes a search and then resets and refreshes exactly as AddUpdateSingleSearch does;
        /// the connector's result is returned unchanged.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveSingleSearch(int searchId)
        {
            var cCon = TalbenorUtilities.GetWriterConfigConnector();
            var retVal = cCon.RemoveSingleSearch(searchId);

            ConfigurationManager.ResetSearches();

            // Once the searches are updated we need to refresh the layer control cookies.
            ConfigurationDataSet.MapDataTable maps = ConfigurationManager.GetAllMaps();
            foreach(System.Data.DataRow r in maps.Rows)
            {
                UpdateConfiguration(r[maps.MapNameColumn].ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Same removal-then-refresh sequence, through the connector's OS search removal.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveOSSearch(int searchId)
        {
            var cCon = TalbenorUtilities.GetWriterConfigConnector();
            var retVal = cCon.RemoveOSSearch(searchId);

            ConfigurationManager.ResetSearches();

            // Once the searches are updated we need to refresh the layer control cookies.
            ConfigurationDataSet.MapDataTable maps = ConfigurationManager.GetAllMaps();
            foreach(System.Data.DataRow r in maps.Rows)
            {
                UpdateConfiguration(r[maps.MapNameColumn].ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Same sequence again, for the places search type.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveOSPlaces(int searchId)
        {
            var cCon = TalbenorUtilities.GetWriterConfigConnector();
            var retVal = cCon.RemoveOSPlaces(searchId);

            ConfigurationManager.ResetSearches();

            // Once the searches are updated we need to refresh the layer control cookies.
            ConfigurationDataSet.MapDataTable maps = ConfigurationManager.GetAllMaps();
            foreach(System.Data.DataRow r in maps.Rows)
            {
                UpdateConfiguration(r[maps.MapNameColumn].ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Builds a Basic Authorization header value. For user "a" and password "b", the text "a:b"
        /// encodes to "YTpi", giving "Basic YTpi". Encoding.Default is the system code page, so
        /// non-ASCII characters encode according to the server's settings. This is an instance
        /// method, not a page method.
        /// </summary>
        public string CreateAuthorization(string userName, string userPassword)
        {
            string authorization = userName + ":" + userPassword;
            authorization = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(authorization));
            return "Basic " + authorization;
        }

        /// <summary>
        /// Reloads the application settings only when the write succeeded, so a failed write leaves
        /// the loaded settings as they were.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool UpdateAppSetting(string key, string value)
        {
            var result = ConfigurationManager.UpdateAppSettings(key, value);
            if(result)
            {
                ConfigurationManager.RefreshAppSettings();
            }
            return result;
        }

        /// <summary>
        /// Saves a coordinate reference system entry and refreshes every map afterwards; there is
        /// no try/catch, so failures reach the client unlogged. The map list is read before the
        /// save.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static CRSValues AddUpdateCRSValues(CRSValues value)
        {
            ConfigurationDataSet.MapDataTable maps = ConfigurationManager.GetAllMaps();
            CRSValues result = ConfigurationManager.AddUpdateCRSValues(value);

            foreach(System.Data.DataRow r in maps.Rows)
            {
                UpdateConfiguration(r[maps.MapNameColumn].ToString());
            }

            return result;
        }

        /// <summary>
        /// Unlike AddUpdateCRSValues, no map is refreshed after a removal.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static bool RemoveCRS(int crsId)
        {
            return ConfigurationManager.RemoveCRS(crsId);
        }

        /// <summary>
        /// Synchronises the Identity user store with the users in the Active Directory container
        /// named by the ADUserContainer setting. Unknown AD users are created, renamed ones are
        /// updated, and stored users whose name is absent from the AD list are deleted. The counts
        /// found, added and removed are logged and returned. Any failure along the way is logged
        /// and thrown as a generic exception, leaving earlier creates, updates and deletes in
        /// place.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object HarvestADUsers()
        {
            var domain = ConfigurationManager.GetAppSetting("Talbenor.Security.ADDomain");
            var path = ConfigurationManager.GetAppSetting("Talbenor.Security.ADUserContainer");

            var ads = new ActiveDirectorySearcher(domain);
            int countFound = 0, added = 0, removed = 0;

            IEnumerable<ApplicationUser> adUsers = null;

            var result = true;
            try
            {
                // A search failure stops the harvest before any change is made to the store.
                adUsers = ads.GetUsers(path);
            }
            catch(Exception ex)
            {
                result = false;
                ErrorReporter.WriteError("HarvestADUsers", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception("Failed to harvest");
            }

            //
            // Add/update active directory users
            //
            if(adUsers != null && adUsers.Any())
            {
                // A null or empty search result skips both the sync and the removal, so the store
                // is left unchanged and zeros are returned.
                countFound = adUsers.Count();
                var manager = HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>();
                foreach(var adUser in adUsers)
                {
                    ApplicationUser user = null;
                    // Matching uses the Id when the AD entry has one, and the user name otherwise.
                    if (String.IsNullOrEmpty(adUser.Id))
                        user = manager.FindByName(adUser.UserName);
                    else
                        user = manager.FindById(adUser.Id);

                    // A new user gets a lowered name, a GUID id when none came from AD, Comment
                    // and PasswordHash values of "AD User", and a fresh security stamp. Create is
                    // called without a password.
                    if(user == null)
                    {
                        // add
                        adUser.LoweredUserName = adUser.UserName.ToLower();
                        if(String.IsNullOrEmpty(adUser.Id))
                            adUser.Id = Guid.NewGuid().ToString();
                        adUser.Comment = "AD User";
                        adUser.PasswordHash = "AD User";
                        adUser.SecurityStamp = Guid.NewGuid().ToString();

                        try
                        {
                            var resultCode = manager.Create(adUser);
                            // added is incremented for each Create call that returns, before its
                            // result is checked; a failed result then stops the harvest.
                            added++;
                            if(resultCode != IdentityResult.Success)
                            {
                                ErrorReporter.WriteError("HarvestADUsers", $"Failed to add user {adUser.UserName}.\r\n{resultCode.Errors.FirstOrDefault()}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                                throw new Exception("Failed to add user");
                            }
                        }
                        catch(Exception ex)
                        {
                            ErrorReporter.WriteError("HarvestADUsers", $"Failed to add user {adUser.UserName}.\r\n{ex.ToString()}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                            throw new Exception("Failed to add user");
                        }
                    }
                    else
                    {
                        // An existing user is written back only when its stored name differs from
                        // the AD name; other fields are not synchronised.
                        if(user.UserName != adUser.UserName)
                        {
                            //user name changed
                            user.UserName = adUser.UserName;
                            user.LoweredUserName = user.UserName.ToLower();
                            var resultCode = manager.Update(user);
                            if(resultCode != IdentityResult.Success)
                            {
                                ErrorReporter.WriteError("HarvestADUsers", $"Failed to update user {adUser.UserName}.\r\n{resultCode.Errors.FirstOrDefault()}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                                throw new Exception("Failed to update user");
                            }
                        }
                    }
                }

                var appUsers = manager.Users;
                
                // remove internal db user that are not in the list of active directory user(s)
                var toRemove = appUsers.Where(u => !adUsers.Any(u2 => u.UserName == u2.UserName)).ToList();

                if(toRemove.Count > 0)
                {
                    // removed is set to the number of candidates before any delete runs; the first
                    // failed delete stops the loop with an exception.
                    removed = toRemove.Count;
                    foreach(var remove in toRemove)
                    {
                        var resultCode = manager.Delete(remove);
                        if(resultCode.Succeeded == false)
                        {
                            ErrorReporter.WriteError("HarvestADUsers", $"Failed to remove user {remove.UserName}.\r\n{resultCode.Errors.FirstOrDefault()}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                            throw new Exception("Failed to add user");
                        }
                    }
                }
            }

            // result is set to false only on the path that throws, so reaching this point always
            // logs the summary, which is written through ErrorReporter like an error.
            if(result)
            {
                var message = $"Active Directory users are harvested successfully.\r\n{countFound} Active directory users found, {added} users added to the database, {removed} users removed";
                ErrorReporter.WriteError("HarvestADUsers", message, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }
            
            return new
            {
                NumberFound = countFound,
                NumberAdded = added,
                NumberRemoved = removed
            };
        }

        /// <summary>
        /// Empties the user store through its DeleteAllAsync method and blocks until it finishes.
        /// Wait wraps a store failure in an AggregateException, which becomes the inner exception
        /// of the one thrown to the client.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static void DeleteAllUsers()
        {
            try
            {
                var manager = HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>();
                var store = manager.MyStore;
                store.DeleteAllAsync().Wait();
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("DeleteAllUsers failed", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception("Failed to delete users from config database", ex);
            }
        }

        /// <summary>
        /// Same blocking bulk delete, for the role store.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static void DeleteAllRoles()
        {
            try
            {
                var manager = HttpContext.Current.GetOwinContext().Get<ApplicationRoleManager>();

                var store = manager.MyStore;
                store.DeleteAllAsync().Wait();
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("DeleteAllRoles failed", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception("Failed to delete all roles from config database", ex);
            }
        }

        /// <summary>
        /// Creates a user without a password for an externally authenticated principal, with a GUID
        /// id and Comment and PasswordHash values of "Federated User". It returns the outcome, the
        /// first error or null, and the generated id. A failed result is only logged, while an
        /// exception is logged and rethrown wrapped.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object AddFederatedUser(string principalName)
        {
            try
            {
                var manager = HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>();
                var appUser = new ApplicationUser() { UserName = principalName, Id = Guid.NewGuid().ToString(), Comment = "Federated User", PasswordHash = "Federated User"};

                var result = manager.Create(appUser);

                if(!result.Succeeded)
                {
                    ErrorReporter.WriteError("AddFederatedUser", result.Errors.FirstOrDefault(), Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                }

                return new
                {
                    result = result.Succeeded,
                    error = result.Errors.FirstOrDefault(),
                    principalName = principalName,
                    principalId = appUser.Id
                };
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddFederatedUser failed", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception($"Failed to add user {principalName}", ex);
            }
        }

        /// <summary>
        /// Role counterpart of AddFederatedUser, with Description set to "Federated Role".
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object AddFederatedRole(string principalName)
        {
            try
            {
                var manager = HttpContext.Current.GetOwinContext().Get<ApplicationRoleManager>();
                var appRole = new ApplicationRole() { Name = principalName, Id = Guid.NewGuid().ToString(), Description = "Federated Role" };

                var result = manager.Create(appRole);

                if(!result.Succeeded)
                {
                    ErrorReporter.WriteError("AddFederatedRole", result.Errors.FirstOrDefault(), Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                }

                return new
                {
                    result = result.Succeeded,
                    error = result.Errors.FirstOrDefault(),
                    principalName = principalName,
                    principalId = appRole.Id
                };
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("AddFederatedRole failed", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception($"Failed to add role {principalName}", ex);
            }
        }

        /// <summary>
        /// Projects every stored user to { id, userName }, so no other user fields are sent to the
        /// client. Failures are wrapped with a fixed message.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object[] GetAllUsers()
        {
            object[] returnValue = null;
            try
            {
                var manager = HttpContext.Current.GetOwinContext().Get<ApplicationUserManager>();

                var users = new List<object>();
                foreach(var user in manager.Users)
                {
                    users.Add(new { id = user.Id, userName = user.UserName });
                }
                returnValue = users.ToArray();
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetAllUsers from config database", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception("Failed to get users from config database", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Same projection for roles: { id, roleName }.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object[] GetAllRoles()
        {
            object[] returnValue = null;
            try
            {
                var manager = HttpContext.Current.GetOwinContext().Get<ApplicationRoleManager>();

                var roles = new List<object>();
                foreach(var role in manager.Roles)
                {
                    roles.Add(new { id = role.Id, roleName = role.Name });
                }

                returnValue = roles.ToArray();
            }
            catch(Exception ex)
            {
                ErrorReporter.WriteError("GetAllRoles from config database", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception("Failed to get roles from config database", ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes each named user in order and stops at the first failed delete with an exception,
        /// leaving the users already removed deleted. There is no catch, so a lookup failure also
        /// reaches the client unlogged.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static void RemoveUsers(string[] principals)
        {
            var manager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationUserManager>();

            foreach(var principalName in principals)
            {
                var appUser = manager.FindByName(principalName);

                var result = manager.Delete(appUser);
                if(!result.Succeeded)
                {
                    ErrorReporter.WriteError("RemoveUsers", result.Errors.FirstOrDefault(), Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                    throw new Exception("Failed to remove user");
                }
            }

        }

        /// <summary>
        /// Same ordered, stop-on-first-failure deletion, for roles.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static void RemoveRoles(string[] principals)
        {
            var manager = HttpContext.Current.GetOwinContext().GetUserManager<ApplicationRoleManager>();

            foreach(var principalName in principals)
            {
                var appRole = manager.FindByName(principalName);

                var result = manager.Delete(appRole);
                if(!result.Succeeded)
                {
                    ErrorReporter.WriteError("RemoveRoles", result.Errors.FirstOrDefault(), Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                    throw new Exception("Failed to remove role");
                }
            }

        }

        /// <summary>
        /// Performs the same synchronisation as HarvestADUsers for roles, using the
        /// ADGroupContainer setting. The AD role object is passed to Create as it is, so unlike the
        /// user harvest no Id is generated and no marker fields are set here.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object HarvestADRoles()
        {
            var domain = ConfigurationManager.GetAppSetting("Talbenor.Security.ADDomain");
            var path = ConfigurationManager.GetAppSetting("Talbenor.Security.ADGroupContainer");

            var ads = new ActiveDirectorySearcher(domain);
            int countFound = 0, added = 0, removed = 0;
            var result = true;

            IEnumerable<ApplicationRole> adRoles = null;
            try
            {
                adRoles = ads.GetRoles(path);
            }
            catch(Exception ex)
            {
                result = false;
                ErrorReporter.WriteError("HarvestADGroups", ex, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception("Failed to harvest");
            }

            //
            // Add/update active directory roles
            //
            if(adRoles != null && adRoles.Any())
            {
                countFound = adRoles.Count();
                var manager = HttpContext.Current.GetOwinContext().Get<ApplicationRoleManager>();
                foreach(var adRole in adRoles)
                {
                    ApplicationRole role = null;

                    // Lookup uses the Id when present, and the name otherwise.
                    if (String.IsNullOrEmpty(adRole.Id))
                        role = manager.FindByName(adRole.Name);
                    else
                        role = manager.FindById(adRole.Id);

                    if(role == null)
                    {
                        // add
                        try
                        {
                            var resultCode = manager.Create(adRole);
                            added++;
                            if(resultCode != IdentityResult.Success)
                            {
                                ErrorReporter.WriteError("HarvestADGroups", $"Failed to add role {adRole.Name}.\r\n{resultCode.Errors.FirstOrDefault()}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                                throw new Exception("Failed to add role");
                            }
                        }
                        catch(Exception ex)
                        {
                            ErrorReporter.WriteError("HarvestADGroups", $"Failed to add role {adRole.Name}.\r\n{ex.ToString()}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                            throw new Exception("Failed to add role");
                        }
                    }
                    else
                    {
                        // Only a changed name is written back, together with its lowered copy.
                        if(role.Name != adRole.Name)
                        {
                            //role name changed
                            role.Name = adRole.Name;
                            role.LoweredRoleName = role.Name.ToLower();
                            var resultCode = manager.Update(role);
                            if(resultCode != IdentityResult.Success)
                            {
                                ErrorReporter.WriteError("HarvestADGroups", $"Failed to update role {adRole.Name}.\r\n{resultCode.Errors.FirstOrDefault()}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                                throw new Exception("Failed to update role");
                            }
                        }
                    }
                }

                var appRoles = manager.Roles;

                // remove internal db roles that are not in the list of active directory role(s)
                var toRemove = appRoles.Where(u => !adRoles.Any(u2 => u.Name == u2.Name)).ToList();

                if(toRemove.Count > 0)
                {
                    removed = toRemove.Count;
                    foreach(var remove in toRemove)
                    {
                        var resultCode = manager.Delete(remove);
                        if(resultCode.Succeeded == false)
                        {
                            ErrorReporter.WriteError("HarvestADGroups", $"Failed to remove role {remove.Name}.\r\n{resultCode.Errors.FirstOrDefault()}", Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                            throw new Exception("Failed to add role");
                        }
                    }
                }
            }

            if(result)
            {
                var message = $"Active Directory roles are harvested successfully.\r\n{countFound} Active directory roles found, {added} roles added to the database, {removed} roles removed";
                ErrorReporter.WriteError("HarvestADRoles", message, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
            }

            return new
            {
                NumberFound = countFound,
                NumberAdded = added,
                NumberRemoved = removed
            };
        }

        /// <summary>
        /// Returns the map's id with its name, reading through GetMapConfiguration rather than the
        /// reset path used by GetMapConfig. Failures are logged and replaced by an exception that
        /// names the map, without the original as its inner exception.
        /// </summary>
        [WebMethod, ScriptMethod]
        public static object GetMapId(string mapName)
        {
            object returnObj;
            try
            {
                var cMap = ConfigurationManager.GetMapConfiguration(mapName);

                returnObj = new
                {
                    id = cMap.MapID,
                    mapName = mapName
                };
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("GetMapId", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception($"Failed to get map id for {mapName}");
            }

            return returnObj;
        }

        /// <summary>
        /// Each entry has the form "Table#id", and its position sets the new index, starting at 1.
        /// For ["WMSOverlays#12", "XYZOverlays#3"], row 12 of WMSOverlays gets index 1 through
        /// WMSOverlayID, and row 3 of XYZOverlays gets 2 through XYZOverlayID. WebMethod(true)
        /// enables session state for this call.
        /// </summary>
        [WebMethod(true), ScriptMethod]
        public static bool SaveLayersOrder(string[] orderedLayers, string mapName)
        {
            int i = 1;
            foreach(var layer in orderedLayers)
            {
                var s = layer.Split(new char[] { '#' });
                // An entry without '#' ends the call with false, but the entries before it have
                // already been saved and refreshed.
                if(s.Length < 2) return false;

                var columnName = GetColumnForTable(s[0]);

                // The index is written as a string. The column comes from GetColumnForTable, so a
                // table not listed in that switch uses "rowId".
                ConfigurationManager.SetOverlayIndex(s[0], i.ToString(), columnName, s[1]);

                // The map is reloaded and its overlays refreshed after every entry rather than
                // once at the end, so ordering n layers causes n refreshes.
                var map = ConfigurationManager.GetMapConfiguration(mapName);
                map.RefreshOverlays(mapName);

                i++;
            }
            return true;
        }

        /// <summary>
        /// Selects one of four ConfigurationManager calls from type and addMode. Only "OSPlaces"
        /// and "OSOpenNames" are accepted, anything else throws, and only the OpenNames calls take
        /// localTypeFilterID. After the write, the search cache is reset and every map refreshed,
        /// as in AddUpdateSingleSearch.
        /// </summary>
        [WebMethod(true), ScriptMethod]
        public static Talbenor.Configuration.Configuration.OSSearchData AddUpdateOSSearch(bool addMode, int searchId, string type, string name, int mapId, int zoomResolutionId, int iconId, int zoomScaledId, string northingProperty, string eastingProperty, string resultProperty, string apiKey, int localTypeFilterID, string secondaryResultProperty, string resultDelimiter)
        {
            Talbenor.Configuration.Configuration.OSSearchData data;

            // The non-short-circuit & on two bools evaluates both sides but gives the same result
            // as &&.
            if(type == "OSPlaces" & addMode)
                data = ConfigurationManager.AddOSPlacesSearch(name, searchId, mapId, zoomResolutionId, iconId, zoomScaledId, northingProperty, eastingProperty, resultProperty, apiKey, secondaryResultProperty, resultDelimiter);
            else if(type == "OSPlaces")
                data = ConfigurationManager.UpdateOSPlacesSearch(name, searchId, mapId, zoomResolutionId, iconId, zoomScaledId, northingProperty, eastingProperty, resultProperty, apiKey, secondaryResultProperty, resultDelimiter);
            else if(type == "OSOpenNames" & addMode)
                data = ConfigurationManager.AddOSOpenNamesSearch(name, searchId, mapId, zoomResolutionId, iconId, zoomScaledId, northingProperty, eastingProperty, resultProperty, apiKey, localTypeFilterID, secondaryResultProperty, resultDelimiter);
            else if(type == "OSOpenNames")
                data = ConfigurationManager.UpdateOSOpenNamesSearch(name, searchId, mapId, zoomResolutionId, iconId, zoomScaledId, northingProperty, eastingProperty, resultProperty, apiKey, localTypeFilterID, secondaryResultProperty, resultDelimiter);
            else
                throw new Exception("OS API type not recognised");
            
            ConfigurationManager.ResetSearches();

            // Once the searches are updated we need to refresh the layer control cookies.
            ConfigurationDataSet.MapDataTable maps = ConfigurationManager.GetAllMaps();
            foreach(System.Data.DataRow r in maps.Rows)
            {
                UpdateConfiguration(r[maps.MapNameColumn].ToString());
            }

            return data;
        }

        /// <summary>
        /// Maps an overlay table name to the key column used to find its row when the layer order
        /// is saved. Names must match the table part sent by the client exactly, including case;
        /// unknown tables get "rowId".
        /// </summary>
        private static string GetColumnForTable(string tableName)
        {
            switch(tableName)
            {
            case "MapAdditionalGeognoSISLayers":
                return "MapAdditionalGeognoSISLayersID";
            case "BingOverlay":
                return "BingOverlayID";
            case "GeognoSIS8Overlays":
                return "GeognoSIS8OverlaysID";
            case "TileServiceOverlays":
                return "TileServiceOverlayID";
            case "GoogleOverlays":
                return "LayerID";
            case "OSMOverlays":
                return "OSMOverlayID";
            case "TileCacheOverlays":
                return "TileCacheOverlaysID";
            case "WFSOverlays":
                return "WFSOverlayID";
            case "WMSFromCapabilitiesOverlays":
                return "WMSFromCapabilitiesOverlayID";
            case "WMSOverlays":
                return "WMSOverlayID";
            case "WMTSOverlays":
                return "WMTSOverlaysID";
            case "XYZOverlays":
                return "XYZOverlayID";
            default:
                return "rowId";
            }

        }


        /// <summary>
        /// Flattens each configured search into its map name, connector class, id and name for the
        /// client. With no searches, the result is null rather than an empty array. Failures are
        /// logged and replaced by a generic exception.
        /// </summary>
        [WebMethod(true), ScriptMethod]
        public static SearchData[] GetSearchData()
        {
            SearchData[] searchData = null;
            try
            {
                var searches = ConfigurationManager.GetSearches();
                if(searches != null && searches.Length > 0)
                {
                    searchData = new SearchData[searches.Length];
                    for(int i = 0; i < searches.Length; i++)
                    {
                        var srch = searches[i];
                        var srchData = new SearchData()
                        {
                            mapName = srch.MapName,
                            searchClass = srch.ConnectorClass,
                            searchId = srch.SearchID,
                            searchName = srch.Name
                        };

                        searchData[i] = srchData;
                    }
                }
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError("Failed to GetSearchData", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception("Failed to GetSearchData");
            }

            return searchData;
        }

        /// <summary>
        /// Copies a search to another map through ConfigurationManager and returns the new search
        /// data. On failure, the ids and class are logged and included in the thrown message.
        /// </summary>
        [WebMethod(true), ScriptMethod]
        public static SearchDataBase CopySearch(int searchId, int mapId, string searchClass)
        {
            SearchDataBase sd;

            try
            {
                sd = ConfigurationManager.CopySearch(searchId, mapId, searchClass);
            }
            catch(Exception e)
            {
                ErrorReporter.WriteError($"Failed to copy search id:{searchId} to map :{mapId} searchClass:{searchClass}", e, Talbenor.Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                throw new Exception($"Failed to copy search id:{searchId} to map :{mapId} searchClass:{searchClass}");
            }

            return sd;
        }
    }
}
