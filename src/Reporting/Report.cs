/*
 * Sends a problem report as an HTML email, and passes it to a ReportLogger to be logged in a
 * database. Callers set ProblemToLog, Sender and EmailSubject first, and may set SiteEmail.
 * SendEmail takes the recipient and the coordinates from ProblemToLog and builds a link back to
 * the map. It then calls GetMessage, which fills in a template file chosen by culture, or falls
 * back to a fixed layout. GetMessage finds the template through HttpContext.Current, so SendEmail
 * needs a live request.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Threading;
using System.Web;
using Talbenor.Configuration.Reporting;
using Talbenor.Web.Proxy;

namespace Talbenor.Web.UI.Reporting
{
    /// <summary>
    /// A class used to deal with the sending of problem reports
    /// </summary>
    public class Report
    {
        #region Additional Properties
        /// <summary>
        /// The problem to log
        /// </summary>
        public Problem ProblemToLog { get; set; }
        /// <summary>
        /// The user logging the problem
        /// </summary>
        public string Sender { get; set; }
        /// <summary>
        /// The site email address
        /// </summary>
        public string SiteEmail { get; set; }
        /// <summary>
        /// The email subject
        /// </summary>
        public string EmailSubject { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// log the problem to a database
        /// </summary>
        /// <param name="dbDetails">the database settings to use</param>
        /// <param name="srid">The spatial reference system id of the point</param>
        public bool LogtoDatabase(ProblemLoggingDBDetails dbDetails, int srid)
        {
            // The database insert is handed to ReportLogger, with the Sender property passed as
            // the reporting user and the SRID passed through unchanged.
            ReportLogger logger = new ReportLogger();
            logger.LogProblem(ProblemToLog, dbDetails, Sender, srid);

            return false;
        }
        /// <summary>
        /// Send an email
        /// </summary>
        /// <param name="problemTypetext">The problem type text</param>
        /// <param name="problemDescriptionText">The problem desc text</param>
        /// <param name="reportedByText">The reported bt text</param>
        /// <param name="locationText">The location text</param>
        /// <param name="LinkText">The link text</param>
        /// <param name="baseUrl">The base url</param>
        /// <param name="scale">The current scale</param>
        /// <param name="resolution">The current resolution</param>
        public void SendEmail(string problemTypetext, string problemDescriptionText, string reportedByText
            , string locationText, string LinkText, string baseUrl, int scale, double resolution)
        {
            //Email address
            string emailTo = ProblemToLog.ContactEmail;

            // An empty or unset SiteEmail is filled from the SiteEmail app setting, and it stays
            // set on this instance for later calls.
            if (string.IsNullOrEmpty(SiteEmail))
                SiteEmail = System.Configuration.ConfigurationManager.AppSettings["SiteEmail"];

            // The SMTP server name is read from app settings on every call rather than being
            // cached.
            string SMTPServer = System.Configuration.ConfigurationManager.AppSettings["SMTPServer"];
            string url = "";

            // A resolution above -1 gives a resolution link; otherwise the scale is used.
            // Invariant culture keeps a decimal point in the numbers. Example: baseUrl "map.aspx",
            // x 1.5, y 2, resolution -1 and scale 5000 give
            // "map.aspx?x=1.5&y=2&scale=5000&marklocation=true".
            if (resolution > -1)
                url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}?x={1}&y={2}&resolution={3}&marklocation=true", baseUrl
                    ,ProblemToLog.LocationX, ProblemToLog.LocationY, resolution);
            else
                url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}?x={1}&y={2}&scale={3}&marklocation=true", baseUrl
                    , ProblemToLog.LocationX, ProblemToLog.LocationY, scale);

            // reportedByText goes in twice, once as the label the template uses and once as the
            // label the fallback layout uses.
            string Message = GetMessage(problemTypetext, ProblemToLog.ProblemType, problemDescriptionText, ProblemToLog.Description, reportedByText, Sender,
               locationText, ProblemToLog.LocationX, ProblemToLog.LocationY, url, LinkText, reportedByText);

            // The site address is the sender and the problem's ContactEmail is the recipient. The
            // using block disposes the message after a successful send or a failed one.
            using (MailMessage oEmail = new MailMessage(SiteEmail, emailTo) { Body = Message, IsBodyHtml = true, Subject = EmailSubject })
            {
                try
                {
                    // The message is delivered over the network to the configured server, using
                    // the default network credentials of the process.
                    SmtpClient mailClient = new SmtpClient(SMTPServer) { Credentials = System.Net.CredentialCache.DefaultNetworkCredentials, DeliveryMethod = SmtpDeliveryMethod.Network };
                    mailClient.Send(oEmail);
                }
                catch (Exception ex)
                {
                    throw (ex);
                }
            }
        }
        private string GetMessage(string problemTypetext, string ProblemType, string problemDescriptionText, string Description, string reportedByTextstring, string Sender,
            string locationText, double LocationX, double LocationY, string url, string LinkText, string reportedByText)
        {
            // The path is relative, so MapPath resolves it against the directory of the current
            // request.
            string path = HttpContext.Current.Server.MapPath("App_Data/report");

            // The template is chosen by UI culture name; for example, the culture en-GB selects
            // email-template-en-GB.tpl.
            string filename = string.Format(@"email-template-{0}.tpl",
                    System.Threading.Thread.CurrentThread.CurrentUICulture.Name);

            string templatePath = Path.Combine(path, filename);

            string Message = string.Empty;

            // Only the values entered by the user and the URL are HTML-encoded; the labels and the
            // link text go in as passed. Encoding the URL turns & into &amp;, which is its correct
            // form inside an href attribute.
            ProblemType = HttpUtility.HtmlEncode(ProblemType);
            Description = HttpUtility.HtmlEncode(Description);
            Sender = HttpUtility.HtmlEncode(Sender);
            url = HttpUtility.HtmlEncode(url);

            if (File.Exists(templatePath))
            {
                Message = File.ReadAllText(templatePath);

                // Each Replace changes every occurrence of its token, and a token the template
                // does not contain is simply left out.
                Message = Message.Replace("{ProblemTypeText}", problemTypetext);
                Message = Message.Replace("{ProblemType}", ProblemType);
                Message = Message.Replace("{ProblemDescriptionText}", problemDescriptionText);
                Message = Message.Replace("{ProblemDescription}", Description);
                Message = Message.Replace("{ReportedByText}", reportedByTextstring);
                Message = Message.Replace("{ReportedByEmail}", Sender);
                Message = Message.Replace("{LocationText}", locationText);
                // These coordinates are formatted with the current culture, unlike the link, which
                // uses the invariant culture.
                Message = Message.Replace("{XCoordinate}", LocationX.ToString());
                Message = Message.Replace("{YCoordinate}", LocationY.ToString());
                Message = Message.Replace("{Url}", url);
                Message = Message.Replace("{UrlText}", LinkText);
            }
            else
            {
                // Without a template, each label and value pair becomes one "label - value" line
                // joined by <br/>, and the map link comes last.
                Message = string.Format("{0} - {1}<br/>{2} - {3}<br/>{4} - {5}<br/>{6} - {7},{8}<br/><a href=\"{9}\" >{10}</a>",
                    problemTypetext ,ProblemType, problemDescriptionText, Description, reportedByText, Sender,
                locationText, ProblemToLog.LocationX, ProblemToLog.LocationY, url, LinkText);
            }

            return Message;
        }

        #endregion

    }
}
