// Stand-in for OWIN's request context (Microsoft.Owin) and for its ASP.NET glue
// (Microsoft.Owin.Host.SystemWeb's HttpContext.GetOwinContext()), which no registry here serves.
// Here the context is a per-request bag of named values kept in HttpContext.Items.
using System;
using System.Collections.Generic;

namespace Microsoft.Owin
{
    /// <summary>
    /// A request's OWIN context: named values shared by the components of one request.
    /// </summary>
    public interface IOwinContext
    {
        /// <summary>
        /// The request's environment: every value by its key.
        /// </summary>
        IDictionary<string, object> Environment { get; }

        /// <summary>
        /// The value under this key, or default(T) when there is none.
        /// </summary>
        T Get<T>(string key);

        /// <summary>
        /// Sets the value under this key.
        /// </summary>
        IOwinContext Set<T>(string key, T value);
    }

    /// <summary>
    /// An OWIN context over a dictionary.
    /// </summary>
    public class OwinContext : IOwinContext
    {
        /// <summary>
        /// A context with an empty environment.
        /// </summary>
        public OwinContext()
        {
            Environment = new Dictionary<string, object>(StringComparer.Ordinal);
        }

        /// <summary>
        /// The request's environment: every value by its key.
        /// </summary>
        public IDictionary<string, object> Environment { get; private set; }

        /// <summary>
        /// The value under this key, or default(T) when there is none.
        /// </summary>
        public T Get<T>(string key)
        {
            object value;
            return Environment.TryGetValue(key, out value) ? (T)value : default(T);
        }

        /// <summary>
        /// Sets the value under this key.
        /// </summary>
        public IOwinContext Set<T>(string key, T value)
        {
            Environment[key] = value;
            return this;
        }
    }
}

namespace System.Web
{
    using Microsoft.Owin;

    /// <summary>
    /// Reaches the OWIN context of an ASP.NET request.
    /// </summary>
    public static class HttpContextExtensions
    {
        private static readonly string ItemKey = typeof(IOwinContext).FullName;

        /// <summary>
        /// The request's OWIN context, kept in HttpContext.Items; made (empty) on first use.
        /// </summary>
        public static IOwinContext GetOwinContext(this HttpContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var owinContext = context.Items[ItemKey] as IOwinContext;
            if (owinContext == null)
            {
                owinContext = new OwinContext();
                context.Items[ItemKey] = owinContext;
            }
            return owinContext;
        }
    }
}
