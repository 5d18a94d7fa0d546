/*
 * Turns the report configuration section's XML into a Problems object for the reporting UI. Create
 * reads the general flags, the email settings and an optional icon, then the list of problem types
 * with their contact emails. It then reads the optional logging-database block into
 * ProblemLoggingDBDetails. A missing or empty problem type or contact email throws and stops the
 * load. Gaps in the logging block do not throw: each one sets ErrorString and clears
 * CanLogDatabase, so the rest of the configuration still loads.
 */
using System;
using System.Xml;
using System.Configuration;

namespace Talbenor.Web.UI.Reporting
{
    internal class ReportSectionHandler : IConfigurationSectionHandler
    {
        /// <summary>
        /// The .NET configuration system calls this with the section's XML node. Wherever an
        /// optional attribute or element is absent, the returned object keeps its own default for
        /// that field.
        /// </summary>
        public Object Create(Object parent, Object configContext, XmlNode section)
        {
            Talbenor.Configuration.Reporting.Problems theProblems = new Talbenor.Configuration.Reporting.Problems();
            try
            {
                //Get the general attributes
                XmlAttribute attribute = section.Attributes["sendEmail"];
                if (attribute != null)
                {
                    bool sendEmail = false;
                    // Boolean.TryParse accepts "true" or "false" in any letter case. Any other
                    // text, such as "yes", is ignored and the default stays.
                    if (Boolean.TryParse(attribute.Value, out sendEmail))
                        theProblems.SendEmail = sendEmail;
                }
                attribute = section.Attributes["writeToDB"];
                if (attribute != null)
                {
                    bool writeToDB = false;
                    if (Boolean.TryParse(attribute.Value, out writeToDB))
                        theProblems.WriteToDb = writeToDB;
                }
                // siteEmail and emailSubject are copied exactly as written, with no format or
                // emptiness check.
                attribute = section.Attributes["siteEmail"];
                if (attribute != null)
                {
                    theProblems.SiteEmail = attribute.Value;
                }
                attribute = section.Attributes["emailSubject"];
                if (attribute != null)
                {
                    theProblems.EmailSubject = attribute.Value;
                }
                // The icon element is optional, and ImageInfo reads its own details from the node.
                XmlNode node = section.SelectSingleNode("icon");
                if (node != null)
                    theProblems.Icon = new Configuration.ImageInfo(node);

                // The problems element is required: without it the lookup returns null and reading
                // its attributes throws, which the outer catch passes on.
                attribute = section.SelectSingleNode("problems").Attributes["overlayName"];
                if (attribute != null)
                {
                    theProblems.LayerName = attribute.Value;
                }
                XmlNodeList nodeList = section.SelectSingleNode("problems").SelectNodes("problem");
                // Each problem gets a sequential index in document order, so three problem
                // elements are added as 0, 1 and 2.
                int counter = 0;
                foreach (XmlNode child in nodeList)
                {
                    string problem = string.Empty;
                    string email = string.Empty;
                    string subject = string.Empty;
                    // Each problem needs a non-empty problemType element. If it is missing or
                    // empty, the ApplicationException aborts the whole section load.
                    if (child.SelectSingleNode("problemType") == null)
                        throw new ApplicationException("The problem section of Report section must have 'description' element");
                    if (string.IsNullOrEmpty(child.SelectSingleNode("problemType").InnerText))
                        throw new ApplicationException("The value of 'description' of a problem element of report section cannot be empty or null");
                    problem = child.SelectSingleNode("problemType").InnerText;
                    // A non-empty contactEmail element is required under the same rule.
                    if (child.SelectSingleNode("contactEmail") == null)
                        throw new ApplicationException("The problem section of Report section must have 'contactEmail' element");
                    if (string.IsNullOrEmpty(child.SelectSingleNode("contactEmail").InnerText))
                        throw new ApplicationException("The value of 'contactEmail' of a problem element of report section cannot be empty or null");
                    email = child.SelectSingleNode("contactEmail").InnerText;
                    // emailSubject is optional per problem and stays an empty string when absent.
                    if (child.SelectSingleNode("emailSubject") != null)
                        subject = child.SelectSingleNode("emailSubject").InnerText;
                    theProblems.AddProblem(counter, problem, email, subject);
                    counter++;
                }
                //Load the comments database if exists and available
                XmlNode loggingDBXml = section.SelectSingleNode("loggingDatabase");
                // Problems found in this block are recorded on theProblems rather than thrown, so
                // the section still loads with database logging turned off.
                if (loggingDBXml != null)
                {
                    // The two message templates take the element name in {0}.
                    string missingNode = "The loggingDatabase element of report config section should have {0} element";
                    string invalidAttr = "The {0} element of loggingDatabase element of report config section has invalid value";
                    // This snapshot of ErrorString is compared after all checks to tell whether
                    // any check wrote a new message.
                    string previousError = theProblems.ErrorString;
                    try
                    {
                        Configuration.Reporting.ProblemLoggingDBDetails commentsDB = new Configuration.Reporting.ProblemLoggingDBDetails();
                        // providerName is read as an attribute, while every other logging setting
                        // is a child element.
                        if (loggingDBXml.Attributes["providerName"] != null)
                        {
                            if (!string.IsNullOrEmpty(loggingDBXml.Attributes["providerName"].InnerText))
                                commentsDB.ProvideName = loggingDBXml.Attributes["providerName"].InnerText;
                            else
                            {
                                theProblems.ErrorString = "The ProviderName attribute of loggingDatabase element of report config section has invalid value";
                                theProblems.CanLogDatabase = false;
                            }
                        }
                        else
                        {
                            theProblems.ErrorString = "The loggingDatabase element of report config section should have ProviderName attribute";
                            theProblems.CanLogDatabase = false;
                        }

                        // Each of the following checks runs independently, so a later failure
                        // overwrites an earlier message. For example, a missing tableName followed
                        // by an empty problemTypeField leaves only the problemTypeField message.
                        XmlNode connectionStringXml = loggingDBXml.SelectSingleNode("connectionString");
                        if (connectionStringXml != null)
                        {
                            if (!string.IsNullOrEmpty(connectionStringXml.InnerText))
                                commentsDB.ConnectionString = connectionStringXml.InnerText;
                            else
                            {
                                theProblems.ErrorString = string.Format(invalidAttr, "connectionString");
                                theProblems.CanLogDatabase = false;
                            }
                        }
                        else
                        {
                            theProblems.ErrorString = string.Format(missingNode, "connectionString");
                            theProblems.CanLogDatabase = false;
                        }
                        // The table name is later inserted directly into the INSERT text as the
                        // target table.
                        XmlNode tableNameXml = loggingDBXml.SelectSingleNode("tableName");
                        if (tableNameXml != null)
                        {
                            if (!string.IsNullOrEmpty(tableNameXml.InnerText))
                                commentsDB.TableName = tableNameXml.InnerText;
                            else
                            {
                                theProblems.ErrorString = string.Format(invalidAttr, "tableName");
                                theProblems.CanLogDatabase = false;
                            }
                        }
                        else
                        {
                            theProblems.ErrorString = string.Format(missingNode, "tableName");
                            theProblems.CanLogDatabase = false;
                        }
                        // The problemTypeField through problemSenderEmailField names become both
                        // column names and parameter names in the logger's INSERT.
                        XmlNode problemTypeFieldXml = loggingDBXml.SelectSingleNode("problemTypeField");
                        if (problemTypeFieldXml != null)
                        {
                            if (!string.IsNullOrEmpty(problemTypeFieldXml.InnerText))
                                commentsDB.ProblemTypeField = problemTypeFieldXml.InnerText;
                            else
                            {
                                theProblems.ErrorString = string.Format(invalidAttr, "problemTypeField");
                                theProblems.CanLogDatabase = false;
                            }
                        }
                        else
                        {
                            theProblems.ErrorString = string.Format(missingNode, "problemTypeField");
                            theProblems.CanLogDatabase = false;
                        }
                        XmlNode descriptionFieldXml = loggingDBXml.SelectSingleNode("problemDescriptionField");
                        if (descriptionFieldXml != null)
                        {
                            if (!string.IsNullOrEmpty(descriptionFieldXml.InnerText))
                                commentsDB.ProblemDescriptionField = descriptionFieldXml.InnerText;
                            else
                            {
                                theProblems.ErrorString = string.Format(invalidAttr, "problemDescriptionField");
                                theProblems.CanLogDatabase = false;
                            }
                        }
                        else
                        {
                            theProblems.ErrorString = string.Format(missingNode, "problemDescriptionField");
                            theProblems.CanLogDatabase = false;
                        }
                        XmlNode locationXXml = loggingDBXml.SelectSingleNode("problemLocationXField");
                        if (locationXXml != null)
                        {
                            if (!string.IsNullOrEmpty(locationXXml.InnerText))
                                commentsDB.ProblemLocationXField = locationXXml.InnerText;
                            else
                            {
                                theProblems.ErrorString = string.Format(invalidAttr, "problemLocationXField");
                                theProblems.CanLogDatabase = false;
                            }
                        }
                        else
                        {
                            theProblems.ErrorString = string.Format(missingNode, "problemLocationXField");
                            theProblems.CanLogDatabase = false;
                        }
                        XmlNode locationYXml = loggingDBXml.SelectSingleNode("problemLocationYField");
                        if (locationYXml != null)
                        {
                            if (!string.IsNullOrEmpty(locationYXml.InnerText))
                                commentsDB.ProblemLocationYField = locationYXml.InnerText;
                            else
                            {
                                theProblems.ErrorString = string.Format(invalidAttr, "problemLocationYField");
                                theProblems.CanLogDatabase = false;
                            }
                        }
                        else
                        {
                            theProblems.ErrorString = string.Format(missingNode, "problemLocationYField");
                            theProblems.CanLogDatabase = false;
                        }
                        XmlNode emailFieldNode = loggingDBXml.SelectSingleNode("problemSenderEmailField");
                        if (emailFieldNode != null)
                        {
                            if (!string.IsNullOrEmpty(emailFieldNode.InnerText))
                                commentsDB.problemSenderEmailField = emailFieldNode.InnerText;
                            else
                            {
                                theProblems.ErrorString = string.Format(invalidAttr, "problemSenderEmailField");
                                theProblems.CanLogDatabase = false;
                            }
                        }
                        else
                        {
                            theProblems.ErrorString = string.Format(missingNode, "problemSenderEmailField");
                            theProblems.CanLogDatabase = false;
                        }
                        // The geometry field is required for every provider here, including OLE
                        // DB, whose template never writes it.
                        XmlNode geometryFieldNode = loggingDBXml.SelectSingleNode("problemLocationGeometryField");
                        if (geometryFieldNode != null)
                        {
                            if (!string.IsNullOrEmpty(geometryFieldNode.InnerText))
                                commentsDB.ProblemLocationGeometryField = geometryFieldNode.InnerText;
                            else
                            {
                                theProblems.ErrorString = string.Format(invalidAttr, "problemLocationGeometryField");
                                theProblems.CanLogDatabase = false;
                            }
                        }
                        else
                        {
                            theProblems.ErrorString = string.Format(missingNode, "problemLocationGeometryField");
                            theProblems.CanLogDatabase = false;
                        }
                        // DBDetails is assigned even when some fields failed, so any fields that
                        // failed are left unset in it.
                        theProblems.DBDetails=commentsDB;      
                        // CanLogDatabase is recomputed here and ends true only if no check changed
                        // ErrorString. For example, with all eight items present ErrorString still
                        // equals previousError and logging is enabled, while one missing element
                        // makes them differ and disables it.
                        theProblems.CanLogDatabase= theProblems.ErrorString == previousError;
                    }
                    catch (Exception ex)
                    {
                        // Any unexpected exception while reading the block also disables logging,
                        // and its message becomes the error text.
                        theProblems.CanLogDatabase = false;
                        theProblems.ErrorString = ex.Message;
                    }
                }
                else
                {
                    // With no loggingDatabase element, logging is off and the error text is empty,
                    // so the reason is not reported as an error.
                    theProblems.CanLogDatabase = false;
                    theProblems.ErrorString = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the required parts, such as a missing problemType, leave here
                // and reach the configuration system's caller.
                throw ex;
            }
            return theProblems;
        }
    }
}
