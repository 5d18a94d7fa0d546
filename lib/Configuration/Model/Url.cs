using System;
using System.Collections.Generic;
using System.Text;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A server address an overlay draws from: a base address plus optional query parameters.
    /// Two urls are equal when their full urls are equal, which is how the map's url collection
    /// finds an address it already holds.
    /// </summary>
    [Serializable]
    public partial class Url : IEquatable<Url>
    {
        private string m_baseUrl;
        private List<KeyValuePair<string, string>> m_parameters = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// Creates an empty url.
        /// </summary>
        public Url()
        {
        }

        /// <summary>
        /// Creates a url for the given address.
        /// </summary>
        public Url(string baseUrl)
        {
            m_baseUrl = baseUrl;
        }

        /// <summary>
        /// The address without the added parameters.
        /// </summary>
        public string BaseUrl
        {
            get { return m_baseUrl; }
            set { m_baseUrl = value; }
        }

        /// <summary>
        /// The query parameters appended to the base address, in order.
        /// </summary>
        public List<KeyValuePair<string, string>> Parameters
        {
            get { return m_parameters; }
        }

        /// <summary>
        /// Adds a query parameter.
        /// </summary>
        public void AddParameter(string name, string value)
        {
            m_parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// The base address with the parameters appended as an url-encoded query string.
        /// </summary>
        public string GetFullUrl()
        {
            string baseUrl = m_baseUrl ?? string.Empty;
            if (m_parameters.Count == 0)
            {
                return baseUrl;
            }
            StringBuilder sb = new StringBuilder(baseUrl);
            char separator = baseUrl.IndexOf('?') < 0 ? '?' : '&';
            if (baseUrl.EndsWith("?") || baseUrl.EndsWith("&"))
            {
                separator = '\0';
            }
            foreach (KeyValuePair<string, string> p in m_parameters)
            {
                if (separator != '\0')
                {
                    sb.Append(separator);
                }
                sb.Append(Uri.EscapeDataString(p.Key ?? string.Empty));
                sb.Append('=');
                sb.Append(Uri.EscapeDataString(p.Value ?? string.Empty));
                separator = '&';
            }
            return sb.ToString();
        }

        /// <summary>
        /// Urls are equal when their full urls are equal (ordinal comparison).
        /// </summary>
        public bool Equals(Url other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            return string.Equals(GetFullUrl(), other.GetFullUrl(), StringComparison.Ordinal);
        }

        /// <summary>
        /// Urls are equal when their full urls are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Url);
        }

        /// <summary>
        /// Hash of the full url, consistent with <see cref="Equals(Url)"/>.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(GetFullUrl());
        }

        /// <summary>
        /// The full url.
        /// </summary>
        public override string ToString()
        {
            return GetFullUrl();
        }

        /// <summary>
        /// Value equality.
        /// </summary>
        public static bool operator ==(Url a, Url b)
        {
            if (ReferenceEquals(a, null))
            {
                return ReferenceEquals(b, null);
            }
            return a.Equals(b);
        }

        /// <summary>
        /// Value inequality.
        /// </summary>
        public static bool operator !=(Url a, Url b)
        {
            return !(a == b);
        }
    }
}
