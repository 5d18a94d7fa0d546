// Stand-in for ASP.NET Identity's OWIN glue (Microsoft.AspNet.Identity.Owin), which no registry here
// serves: typed values (managers, settings) kept in the request's OWIN context by their type.
using Microsoft.Owin;

namespace Microsoft.AspNet.Identity.Owin
{
    /// <summary>
    /// Keeps and finds one value per type in an OWIN context.
    /// </summary>
    public static class OwinContextExtensions
    {
        private const string KeyPrefix = "AspNet.Identity.Owin:";

        /// <summary>
        /// The value registered for type T, or default(T).
        /// </summary>
        public static T Get<T>(this IOwinContext context)
        {
            return context.Get<T>(KeyPrefix + typeof(T).AssemblyQualifiedName);
        }

        /// <summary>
        /// Registers the value for type T.
        /// </summary>
        public static IOwinContext Set<T>(this IOwinContext context, T value)
        {
            return context.Set(KeyPrefix + typeof(T).AssemblyQualifiedName, value);
        }

        /// <summary>
        /// The manager registered for type TManager, or null.
        /// </summary>
        public static TManager GetUserManager<TManager>(this IOwinContext context)
        {
            return context.Get<TManager>();
        }
    }
}
