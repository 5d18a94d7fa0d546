// Stand-in for ASP.NET Identity 2 (Microsoft.AspNet.Identity.Core), which no registry here serves.
// Only the members this product calls: the outcome of a user or role operation.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// The outcome of a user or role operation: success, or failure with error texts.
    /// </summary>
    public class IdentityResult
    {
        private static readonly IdentityResult s_success = new IdentityResult(true, new string[0]);

        /// <summary>
        /// A failed result carrying the given error texts.
        /// </summary>
        public IdentityResult(params string[] errors)
            : this(false, errors ?? new string[0])
        {
        }

        private IdentityResult(bool succeeded, IEnumerable<string> errors)
        {
            Succeeded = succeeded;
            Errors = errors.ToArray();
        }

        /// <summary>
        /// True when the operation succeeded.
        /// </summary>
        public bool Succeeded { get; private set; }

        /// <summary>
        /// The error texts of a failed operation; empty on success.
        /// </summary>
        public IEnumerable<string> Errors { get; private set; }

        /// <summary>
        /// The one shared success result; every successful operation returns this instance.
        /// </summary>
        public static IdentityResult Success
        {
            get { return s_success; }
        }

        /// <summary>
        /// A failed result carrying the given error texts.
        /// </summary>
        public static IdentityResult Failed(params string[] errors)
        {
            return new IdentityResult(errors);
        }
    }
}
