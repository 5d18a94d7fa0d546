using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler runs a method so marked when the module loads (net48 lacks the attribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Talbenor.Web.UI.Tests
{
    /// <summary>
    /// Makes the test domain read its configuration as the hosted site does. Under Mono, the first
    /// HttpContext hands System.Configuration to the web configuration system, which finds no
    /// web.config outside a host: the domain gets the application paths, and after that first
    /// context System.Configuration gets its own configuration system back, reading the tests'
    /// app.config.
    /// </summary>
    internal static class TestHost
    {
        [ModuleInitializer]
        internal static void Initialise()
        {
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic);
            object clientConfigSystem = configSystem.GetValue(null);
            new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            configSystem.SetValue(null, clientConfigSystem);
        }
    }
}
