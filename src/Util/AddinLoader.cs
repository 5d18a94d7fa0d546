/*
 * Finds add-in components in the assemblies the web application references, then serves their UI
 * parts filtered per map and per user. The static constructor runs Initialise, which scans each
 * referenced assembly for types implementing IWMLExtenderComponent and records them by full name,
 * along with the short names of their assemblies. Each assembly name goes to
 * ConfigurationManager.CheckAddIn. Each component is then created once and wrapped in an AddIn
 * holding its dialog, menu item, map control, button and scripts, and it goes into either the
 * admin list or the normal list. All state is static and shared by every request. The per-map
 * getters pass through GetAddIns, which checks the map's database records and the user's claims.
 */
using System.Collections;
using System.Collections.Generic;
using Talbenor.Web.UI.Interfaces;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Reflection;
using System.Security.Claims;
using Talbenor.Configuration;
using Talbenor.Util;
using Talbenor.Web.UI.Common.Util;
using Talbenor.Web.UI.Controls;
using Talbenor.Web.UI.Controls.Dialog;
using Talbenor.Web.UI.Controls.Menu;
using Talbenor.Web.UI.OpenLayers;


namespace Talbenor.Web.UI.Util
{
    /// <summary>
    /// Class to load addins
    /// </summary>
    public static class AddinLoader
    {
        /// <summary>
        /// Data coming from assemblies
        /// </summary>
        private static Hashtable m_assemblyData = new Hashtable();

        /// <summary>
        /// Maps a full type name to its Type. When two types share a full name, only the first one
        /// found is kept and instantiated.
        /// </summary>
        private static Hashtable m_componentLookup = new Hashtable();

        /// <summary>
        /// Holds short assembly names, each once and in discovery order, for every assembly that
        /// gave at least one newly registered component.
        /// </summary>
        private static List<string> m_addinList = new List<string>();

        /// <summary>
        /// AddIns from components whose IsAdminControl is false. Only these are filtered per map
        /// and per user.
        /// </summary>
        private static List<AddIn> m_addIns = new List<AddIn>();

        /// <summary>
        /// AddIns from admin components. These are served by the admin getters without any map or
        /// claim check.
        /// </summary>
        private static List<AddIn> m_adminAddIns = new List<AddIn>();

        /// <summary>
        /// Constructor
        /// </summary>
        static AddinLoader()
        {
            // Runs once per application domain, before the first use of any member. Initialise
            // catches its own exceptions, so the type still initializes, with whatever was
            // collected before a failure.
            Initialise();
        }

        /// <summary>
        /// Initialise the loader
        /// </summary>
        public static void Initialise()
        {
            // The lists are never cleared. Each further call to Initialise keeps the old entries
            // and appends another AddIn for every component already in the lookup.
            try
            {
                Type interfaceType = typeof(IWMLExtenderComponent);
                // The stopwatch exists only while tracing is enabled, and each use of it sits
                // behind the same check.
                Stopwatch sw = null;

                if (HttpContext.Current.Trace.IsEnabled)
                    sw = Stopwatch.StartNew();

                // These are the assemblies that BuildManager reports as referenced by the web
                // application.
                ICollection assemblies = BuildManager.GetReferencedAssemblies();

                foreach (Assembly assembly in assemblies)
                {
                    // Types that fail to load are logged and skipped; the remaining types in the
                    // assembly are still scanned.
                    foreach (Type type in GetLoadableTypes(assembly))
                    {
                        bool bFoundControl = false;

                        // look for classes that implements IWMLExtenderComponent
                        if (TypeImplementsInterface(type, typeof(IWMLExtenderComponent)))
                        {
                            // A full name that is already registered is skipped, and it does not
                            // mark its assembly as an add-in.
                            if (!m_componentLookup.ContainsKey(type.FullName))
                            {
                                m_componentLookup.Add(type.FullName, type);
                                bFoundControl = true;
                            }
                        }
             
                        if (bFoundControl)
                        {
                            string assemblyName = assembly.FullName.Substring(0, assembly.FullName.IndexOf(','));

                            if (!m_addinList.Contains(assemblyName))
                            {
                                m_addinList.Add(assemblyName);
                            }
                        }
                    }
                }

                if (HttpContext.Current.Trace.IsEnabled)
                {
                    sw.Stop();
                    HttpContext.Current.Trace.Write("AddIn Loader", $"AddIn loader Initialise took {sw.ElapsedMilliseconds} ms");
                }

                // The order matters here: the assembly names must be collected before they are
                // checked, and PopulateControlLists reads the finished lookup.
                CheckAddIns();
                PopulateControlLists();
            }
            catch (Exception ex)
            {
                // Any failure in scanning, checking or populating is logged and swallowed, and the
                // lists keep whatever was added before it.
                ErrorReporter.WriteError("AddInLoader - Initialise", ex, Utilities.GetErrorLogFolder());
            }
        }

        /// <summary>
        /// Check the contents in the database
        /// </summary>
        public static void CheckAddIns()
        {
            Stopwatch sw = null;

            if (HttpContext.Current.Trace.IsEnabled)
                sw = Stopwatch.StartNew();

            foreach (string addInName in m_addinList)
            {
                // Every collected assembly name is handed to ConfigurationManager.CheckAddIn, one
                // at a time.
                ConfigurationManager.CheckAddIn(addInName);
            }

            if (HttpContext.Current.Trace.IsEnabled)
            {
                sw.Stop();
                HttpContext.Current.Trace.Write("AddIn Loader", $"AddIn loader CheckAddIns took {sw.ElapsedMilliseconds} ms");
            }
        }

        private static void PopulateControlLists()
        {
            Stopwatch sw = null;

            if (HttpContext.Current.Trace.IsEnabled)
                sw = Stopwatch.StartNew();

            // A Hashtable has no defined order, so the order of AddIns does not follow the order
            // of discovery.
            foreach (DictionaryEntry de in m_componentLookup)
            {
                try
                {
                    IWMLExtenderComponent instance;
                    // An empty type array asks for a public constructor with no parameters.
                    Type[] constructorParameters = new Type[] { };

                    ConstructorInfo constructor = ((Type)de.Value).GetConstructor(constructorParameters);

                    // A type without a parameterless constructor fails here. The failure is logged
                    // and rethrown below, which ends the loop, and Initialise then logs it again.
                    if (constructor == null)
                        throw new Exception($"Component {de.Key} has no 0-argument constructor");

                    instance = constructor.Invoke(constructorParameters) as IWMLExtenderComponent;

                    // Each component type gets its own AddIn, so an assembly with two components
                    // yields two AddIns with the same AddInName.
                    AddIn addIn = new AddIn();

                    // The short assembly name is derived the same way as in Initialise, so it
                    // matches the names in m_addinList and in the database records.
                    string assemblyName = ((Type)de.Value).Assembly.FullName.Substring(0, ((Type)de.Value).Assembly.FullName.IndexOf(','));

                    addIn.AddInName = assemblyName;
                    addIn.IsAuthenticated = instance.IsAuthenticated;
                    addIn.FriendlyName = instance.FriendlyName;

                    // Each UI part is optional, and a null part is left out of the AddIn.
                    if (instance.ControlDialog != null)
                    {
                        addIn.Dialogs.Add(instance.ControlDialog);
                    }

                    if (instance.ControlMenuItem != null)
                    {
                        addIn.MenuItems.Add(instance.ControlMenuItem);
                    }

                    if (instance.MapControl != null)
                    {
                        addIn.MapControls.Add(instance.MapControl);
                    }

                    if (instance.ToolStripButton != null)
                    {
                        addIn.Buttons.Add(instance.ToolStripButton);
                    }

                    if (instance.WebScriptUrls != null)
                    {
                        foreach (KeyValuePair<string, Type> entry in instance.WebScriptUrls)
                        {
                            // When a script key appears more than once, the first Type registered
                            // for it is kept.
                            if (!addIn.WebResources.ContainsKey(entry.Key))
                            {
                                addIn.WebResources.Add(entry.Key, entry.Value);
                            }
                        }
                    }

                    // An admin component goes only into the admin list, so the per-map getters
                    // never return it.
                    if (instance.IsAdminControl)
                    {
                        m_adminAddIns.Add(addIn);
                    }
                    else
                    {
                        m_addIns.Add(addIn);
                    }

                }
                catch (Exception ex)
                {
                    // The failure is logged here and rethrown to Initialise, which logs it a
                    // second time and stops populating the remaining components.
                    ErrorReporter.WriteError("Addin Loader - Invocation", ex, Utilities.GetErrorLogFolder());
                    throw ex;
                }
            }

            if (HttpContext.Current.Trace.IsEnabled)
            {
                sw.Stop();
                HttpContext.Current.Trace.Write("AddIn Loader", $"AddIn loader PopulateControlLists took {sw.ElapsedMilliseconds} ms");
            }
        }

        /// <summary>
        /// Get the bytes from a file
        /// </summary>
        /// <param name="fileName">The filename to read</param>
        /// <returns>The array of bytes</returns>
        private static byte[] GetBytesFromAssembly(string fileName)
        {
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);

            byte[] assemblyBytes = new byte[fileStream.Length];

            fileStream.Read(assemblyBytes, 0, System.Convert.ToInt32(fileStream.Length));
            fileStream.Close();
            fileStream.Dispose();
            return assemblyBytes;

        }

        /// <summary>
        /// Get the types of an assembly that could be loaded, logging any that could not
        /// </summary>
        /// <param name="assembly">The assembly</param>
        /// <returns>The loadable types</returns>
        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                // GetTypes throws if any type fails to load. In that case the exception's Types
                // array holds null for each failed type, and those nulls are filtered out below.
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException rEx)
            {
                foreach (Exception ex in rEx.LoaderExceptions)
                {
                    ErrorReporter.WriteError("AddInLoader - Initialise", ex, Utilities.GetErrorLogFolder());
                }
                return rEx.Types.Where(t => t != null);
            }
        }

        /// <summary>
        /// Get an array of known addin names
        /// </summary>
        /// <returns>A string array</returns>
        public static string[] GetAddInList()
        {
            // Returns a copy, so callers cannot change the shared list.
            return m_addinList.ToArray();
        }

        private static AddIn[] GetAddIns(ClaimsPrincipal principal, string mapName)
        {
            // The add-in records for this map come from ConfigurationManager.
            Talbenor.Configuration.AddIn[] dbAddIns = ConfigurationManager.GetAddIns(mapName);
            // Lazy query; it is re-enumerated for every authenticated add-in checked below.
            // With no principal (an embedded map has no page user) no authenticated add-in is given.
            IEnumerable<Claim> addInClaims = principal == null ? Enumerable.Empty<Claim>() : principal.Claims.Where(c => c.Type == "Talbenor.Web.Security.User.AddIn");
            List<AddIn> addIns = new List<AddIn>();

            foreach (AddIn addIn in m_addIns)
            {
                // An authenticated add-in needs an allowed record for this map and a user claim
                // whose value is that record's AddInID as a string; for example, AddInID 7 needs a
                // claim with value "7".
                if (addIn.IsAuthenticated)
                {
                    // Find the relevant database addin FROM UI_ADDIN
                    Talbenor.Configuration.AddIn dbAddIn = dbAddIns.FirstOrDefault(x => x.Name == addIn.AddInName);

                    // If it exists and it is allowed, the user must hold a claim for it
                    if ((dbAddIn != null) && (dbAddIn.Allowed))
                    {
                        Claim addInClaim = addInClaims.FirstOrDefault(x => x.Value == dbAddIn.AddInID.ToString());

                        if (addInClaim != null) addIns.Add(addIn);
                    }
                }
                else
                {
                    // An add-in that is not authenticated needs only an allowed database record
                    // for this map. An empty record set excludes every such add-in.
                    if ((dbAddIns != null) && (dbAddIns.Length > 0))
                    {
                        Talbenor.Configuration.AddIn dbAddIn = dbAddIns.FirstOrDefault(a => a.Name == addIn.AddInName);

                        if ((dbAddIn != null) && (dbAddIn.Allowed))
                            addIns.Add(addIn);
                    }
                }
            }

            // Returns null rather than an empty array when nothing qualifies, which is why every
            // caller checks for null.
            return addIns.Count == 0 ? null : addIns.ToArray();
        }

        /// <summary>
        /// Get the dialogs
        /// </summary>
        /// <returns>Array of DialogBase objects</returns>
        public static DialogBase[] GetDialogs(ClaimsPrincipal principal, string mapName)
        {
            Stopwatch sw = null;

            if (HttpContext.Current.Trace.IsEnabled)
                sw = Stopwatch.StartNew();

            // The parts are taken in the order of m_addIns, and each one comes from an add-in that
            // GetAddIns kept for this user and map.
            AddIn[] addins = GetAddIns(principal, mapName);
            List<DialogBase> dialogs = new List<DialogBase>();

            if ((addins != null)   && (addins.Length > 0))
            {
                foreach (AddIn addIn in addins)
                {
                    dialogs.AddRange(addIn.Dialogs);
                }
            }

            if (HttpContext.Current.Trace.IsEnabled)
            {
                sw.Stop();
                HttpContext.Current.Trace.Write("AddIn Loader", $"AddIn loader GetDialogs took {sw.ElapsedMilliseconds} ms");
            }

            return dialogs.ToArray();
        }

        /// <summary>
        /// Get the menu items
        /// </summary>
        /// <returns>Array of MenuItem objects</returns>
        public static MenuItem[] GetMenuItems(ClaimsPrincipal principal, string mapName)
        {
            Stopwatch sw = null;

            if (HttpContext.Current.Trace.IsEnabled)
                sw = Stopwatch.StartNew();

            AddIn[] addins = GetAddIns(principal, mapName);
            List<MenuItem> menus = new List<MenuItem>();

            if ((addins != null) && (addins.Length > 0))
            {
                foreach (AddIn addIn in addins)
                {
                    menus.AddRange(addIn.MenuItems);
                }
            }

            if (HttpContext.Current.Trace.IsEnabled)
            {
                sw.Stop();
                HttpContext.Current.Trace.Write("AddIn Loader", $"AddIn loader GetMenuItems took {sw.ElapsedMilliseconds} ms");
            }

            return menus.ToArray();
        }

        /// <summary>
        /// Get the admin dialogs
        /// </summary>
        /// <returns>Array of DialogBase objects</returns>
        public static DialogBase[] GetAdminDialogs()
        {
            Stopwatch sw = null;

            if (HttpContext.Current.Trace.IsEnabled)
                sw = Stopwatch.StartNew();

            List<DialogBase> dialogs = new List<DialogBase>();

            // Admin dialogs are returned without any per-map or claim check.
            foreach (AddIn addIn in m_adminAddIns)
            {
                dialogs.AddRange(addIn.Dialogs);
            }

            if (HttpContext.Current.Trace.IsEnabled)
            {
                sw.Stop();
                HttpContext.Current.Trace.Write("AddIn Loader", $"AddIn loader GetAdminDialogs took {sw.ElapsedMilliseconds} ms");
            }

            return dialogs.ToArray();
        }

        /// <summary>
        /// Get the admin menu items
        /// </summary>
        /// <returns>Array of MenuItem objects</returns>
        public static MenuItem[] GetAdminMenuItems()
        {
            Stopwatch sw = null;

            if (HttpContext.Current.Trace.IsEnabled)
                sw = Stopwatch.StartNew();

            List<MenuItem> menus = new List<MenuItem>();

            // Like GetAdminDialogs, this returns every admin add-in's menu items without any
            // filtering.
            foreach (AddIn addIn in m_adminAddIns)
            {
                menus.AddRange(addIn.MenuItems);
            }

            if (HttpContext.Current.Trace.IsEnabled)
            {
                sw.Stop();
                HttpContext.Current.Trace.Write("AddIn Loader", $"AddIn loader GetAdminMenuItems took {sw.ElapsedMilliseconds} ms");
            }

            return menus.ToArray();
        }

        public static OLControlBase[] GetMapControls(ClaimsPrincipal principal, string mapName)
        {
            Stopwatch sw = null;

            if (HttpContext.Current.Trace.IsEnabled)
                sw = Stopwatch.StartNew();

            // The map controls follow the same filtering by GetAddIns as the dialogs and menu
            // items.
            AddIn[] addins = GetAddIns(principal, mapName);
            List<OLControlBase> ctrls = new List<OLControlBase>();

            if ((addins != null) && (addins.Length > 0))
            {
                foreach (AddIn addIn in addins)
                {
                    ctrls.AddRange(addIn.MapControls);
                }
            }

            if (HttpContext.Current.Trace.IsEnabled)
            {
                sw.Stop();
                HttpContext.Current.Trace.Write("AddIn Loader", $"AddIn loader GetMapControls took {sw.ElapsedMilliseconds} ms");
            }

            return ctrls.ToArray();
        }

        public static ButtonBase[] GetToolStripButtons(ClaimsPrincipal principal, string mapName)
        {
            Stopwatch sw = null;

            if (HttpContext.Current.Trace.IsEnabled)
                sw = Stopwatch.StartNew();

            // The toolstrip buttons follow the same filtering by GetAddIns as the other per-map
            // getters.
            AddIn[] addins = GetAddIns(principal, mapName);
            List<ButtonBase> buttons = new List<ButtonBase>();

            if ((addins != null) && (addins.Length > 0))
            {
                foreach (AddIn addIn in addins)
                {
                    buttons.AddRange(addIn.Buttons);
                }
            }

            if (HttpContext.Current.Trace.IsEnabled)
            {
                sw.Stop();
                HttpContext.Current.Trace.Write("AddIn Loader", $"AddIn loader GetToolStripButtons took {sw.ElapsedMilliseconds} ms");
            }

            return buttons.ToArray();
        }

        /// <summary>
        /// Determines whether a type implements an interface
        /// </summary>
        /// <param name="type">The type</param>
        /// <param name="interfaceType">The interface</param>
        /// <returns>boolean</returns>
        public static bool TypeImplementsInterface(Type type, Type interfaceType)
        {
            string name = interfaceType.FullName;

            // The lookup is by full name only, so an interface with the same full name from a
            // different assembly also counts as a match.
            Type typeInterface = type.GetInterface(name);
            return typeInterface != null;
        }

        /// <summary>
        /// Get the web resources
        /// </summary>
        /// <returns>Web Resources</returns>
        public static Dictionary<string, Type> GetWebResources(ClaimsPrincipal principal, string mapName)
        {
            Dictionary<string, Type> webResources = new Dictionary<string, Type>();
            AddIn[] authenticatedAddins = GetAddIns(principal, mapName);

            // Every add-in that is not authenticated adds its scripts, whatever the map's database
            // records say. An authenticated add-in adds them only when GetAddIns kept an add-in
            // with the same assembly name.
            foreach (AddIn addIn in m_addIns)
            {
                // check here against authenticateAddins and if the addIn is there then pull back the webResources
                if ( (authenticatedAddins != null && authenticatedAddins.FirstOrDefault(x=>x.AddInName == addIn.AddInName) != null) || (!addIn.IsAuthenticated) )
                {
                    foreach (KeyValuePair<string, Type> entry in addIn.WebResources)
                    {
                        // When several add-ins register the same script key, the first one in
                        // m_addIns wins.
                        if (!webResources.ContainsKey(entry.Key))
                        {
                            webResources.Add(entry.Key, entry.Value);
                        }
                    }
                }
            }

            return webResources;
        }

        public static string GetFriendlyName(string addInName)
        {
            string friendlyName = null;

            if (m_addIns != null && m_addIns.Count > 0)
            {
                // Only the normal list is searched. The friendly name of the first AddIn from that
                // assembly is returned, or null if there is none.
                AddIn addIn = m_addIns.Find((a) => { return a.AddInName == addInName; });
                if (addIn != null)
                    friendlyName = addIn.FriendlyName;
            }

            return friendlyName;
        }

        public static AddIn[] GetAuthenticatedAddIns()
        {
            // populate the authenticate addinsz
            List<AddIn> authenticatedAddIns = m_addIns.FindAll((x) => { return x.IsAuthenticated == true; });

            // Returns every authenticated non-admin add-in, with no map or claim filtering.
            return authenticatedAddIns.ToArray();
        }
    }
}
