/*
 * Serves as a base page that renders output only when Licence.IsLicenced accepts the page's
 * LicenceFeature and LicenceVersion. It also gives subclasses a culture-aware lookup into a global
 * resource file.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

using Talbenor.Web.UI.Common.Util;
using Talbenor.Util;
using Talbenor.Web.Security;
using Talbenor.Configuration;
using System.Resources;
using System.Globalization;
using ComponentArt.Web.UI;
using Talbenor.Configuration.Templates;
using Talbenor.Web.Proxy;


namespace Talbenor.Web.UI.Form
{
    /// <summary>
    /// A base class for web forms that are only rendered when the licence feature and
	/// version set on the page are licensed.
    /// </summary>
    public class ApplicationLicencedPage : System.Web.UI.Page
    {
        private const string RESOURCE_BASE = "Talbenor.Web.UI.ApplicationLicencedPage";

        public string LicenceFeature { get; set; }
        public string LicenceVersion { get; set; }
       

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// An unlicensed page still runs its lifecycle, but Render writes no markup at all.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            if ( IsLicenced() ) 
            { 
                base.Render(writer); 
            }
        }

        protected bool IsLicenced()
        {
            bool licensed = false;
            try
            {
                licensed = Licence.IsLicenced(LicenceFeature, LicenceVersion);

            }
            catch ( Exception ex )
            {
                // Any exception from the licence check is logged and treated as "not licensed".
                Talbenor.Util.ErrorReporter.WriteError("control base IsLicenced", ex, Utilities.GetErrorLogFolder()); ;
            }

            return licensed;
        }

        /// <summary>
        /// The lookup uses the current culture in the global resource class named by RESOURCE_BASE.
        /// A missing key returns "" instead of null.
        /// </summary>
        protected string GetValue(string key)
        {
            CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;

            object obj = HttpContext.GetGlobalResourceObject(RESOURCE_BASE, key, culture);

            string result = "";

            if (obj != null)
            {
                result = obj.ToString();

            }

            return result;
        }


    }
}
