using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks a method the runtime calls when the test assembly is loaded (C# module initializer; net48 lacks the
    /// attribute).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Talbenor.Web.UI.Tests.Search
{
    /// <summary>
    /// Under Mono, the first use of System.Web (HttpRuntime, e.g. a page request) swaps System.Configuration's
    /// configuration system for the web one, which outside a hosted site no longer reads the test assembly's
    /// app.config: DbProviderFactories and custom sections are then missing for every later test. This starts
    /// HttpRuntime once, when the test assembly loads, and puts the app.config system back; pages still read their
    /// own settings through WebConfigurationManager.
    /// </summary>
    internal static class AppConfigKeeper
    {
        [ModuleInitializer]
        internal static void Keep()
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            Type manager = typeof(System.Configuration.ConfigurationManager);
            object appConfigSystem = manager.GetProperty("ConfigurationSystem", flags).GetValue(null);
            System.Data.Common.DbProviderFactories.GetFactoryClasses();
            RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
            manager.GetMethod("ChangeConfigurationSystem", flags).Invoke(null, new[] { appConfigSystem });
        }
    }
}
