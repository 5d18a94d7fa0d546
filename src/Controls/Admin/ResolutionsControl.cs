/*
 * Shows and edits the list of zoom resolutions for the current map, and brings the stored list in
 * line with any tile source the map uses. GetConfig calls GetFieldValues, which calls
 * CheckTileCacheResolutions. That method reloads the map configuration, asks each overlay in turn
 * for tile resolutions, and when one answers with a list that differs from the stored one,
 * replaces the stored list. GetResolutionsFromLayerControl reads WMTS matrices directly and, for
 * XYZ and tile-cache overlays, fetches a CacheMetadata text or JSON file through GetWebResponse.
 * The m_hasTileCache flag set along the way is sent to client script next to the tile-cache-in-use
 * message.
 */
using Talbenor.Configuration;
using Talbenor.Configuration.Connectors;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Talbenor.Web.UI.Controls.Admin
{
    /// <summary>
    /// The ResolutionsControl
    /// </summary>
    public sealed class ResolutionsControl : AdminControlBase, INamingContainer
    {
        private HtmlGenericControl m_addButton;
        private string m_updateButtonText;

        private TextBox m_resolutionTextBox;        
        private string m_resolutionTextBoxLabel;

        private string m_removeText;
        private string m_numberText;
        private string m_resolutionText;
        /// <summary>
        /// Set to true as a side effect of GetResolutionsFromLayerControl whenever an overlay is a
        /// WMTS, XYZ or tile-cache type, even if no resolutions are found. Nothing here sets it
        /// back to false after construction.
        /// </summary>
        private bool m_hasTileCache;

        public ResolutionsControl()
        {
            m_hasTileCache = false;
            ControlScriptCollection.Add("jquery.numeric.js", "Talbenor.Web.UI.Script.jquerynumeric.jquery.numeric.js");
            ControlScriptCollection.Add("ResolutionsControl.js",
                                        "Talbenor.Web.UI.Controls.Admin.Resources.ResolutionsControl.js");

            ControlClass = "Talbenor.UI.Admin.ResolutionsControl";

            LoadingText = GetTextFromResources(LoadingText, "LayersAdmin_Resolutions_Loading_Text", "Loading");
            UpdateSuccessText = GetTextFromResources(UpdateSuccessText, "LayersAdmin_Resolutions_Update_Success_Text", "resolutions updated successfully");
            UpdateFailedText = GetTextFromResources(UpdateFailedText, "LayersAdmin_Resolutions_Update_Failed_Text", "resolutions update failed");
        }      

        /// <summary>
        /// Returns the tile resolutions when an overlay supplies them and otherwise the stored
        /// configuration's resolutions, writing the tile list to the database first when it
        /// differs.
        /// </summary>
        public double[] CheckTileCacheResolutions(string mapName)
        {
            MapConfiguration config = null;

            try
            {
                // If reloading the configuration throws any exception, a new MapConfiguration is
                // used instead, so the method goes on with whatever an empty configuration holds
                // rather than failing here.
                config = ConfigurationManager.ResetMapConfiguration(mapName);
            }
            catch (Exception)
            {
                config = new MapConfiguration();
            }

            double[] tileResolutions = new double[] { };
            if (config.Overlays != null)
            {
                foreach (Overlay overlay in config.Overlays)
                {
                    tileResolutions = GetResolutionsFromLayerControl(overlay);
                    // The loop stops at the first overlay that yields at least one resolution, so
                    // later overlays are not queried once a tile source answers.
                    if (tileResolutions.Length > 0 || (tileResolutions.Length > 0 && m_hasTileCache == false)) { break; }
                }
            }

            if (tileResolutions.Length > 0)
            {
                List<double> defaultResolutions = new List<double>(config.Resolutions);
                List<double> newResolutions = new List<double>(tileResolutions);
                // A value in either list but not the other is a difference.
                List<double> dResExcept = defaultResolutions.Except(newResolutions).Concat(newResolutions.Except(defaultResolutions)).ToList();
                // Except works on distinct values and ignores order. Stored 1,2,4 against tile 1,2
                // gives a difference of 4 and a rewrite, while 2,1 against 1,2 gives none. An
                // empty stored list forces the write.
                if (dResExcept.Count > 0 || config.Resolutions.Length == 0)
                {//Updates the tilecache resolutions in the database
                    IDBConfigWriter dbWriter = Talbenor.Configuration.Util.Utilities.GetWriterConfigConnector();
                    dbWriter.ReplaceResolutions(mapName, tileResolutions);
                }
            }
            else
            {
                // With no tile resolutions, the stored list is returned and the database is left
                // untouched.
                tileResolutions = config.Resolutions;
            }

            return tileResolutions;

        }


        /// <summary>
        /// Gets the resolutions from layer control.
        /// </summary>
        /// <param name="overlay">The overlay.</param>
        /// <returns></returns>
        protected double[] GetResolutionsFromLayerControl(Overlay overlay)
        {
            List<double> tileResolutions = new List<double>();
            IDBConfigReader iRead = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
            string url = "";
            // These checks use exact type equality, so a subclass of WMTS, XYZOverlay or
            // TileCacheOverlay is not recognised and yields no resolutions.
            if (overlay.GetType() == typeof(WMTS))
            {
                m_hasTileCache = true;
                WMTS wmtsOverlay = (WMTS)overlay;
                foreach (Matrix matrix in wmtsOverlay.MatrixIds)
                {
                    // 0.00028 is the 0.28 mm standard pixel size defined by WMTS. A scale
                    // denominator of 559082264.0287178 therefore gives a resolution of about
                    // 156543.034 map units per pixel.
                    double tileRes = matrix.ScaleDenominator * 0.00028;
                    tileResolutions.Add(tileRes);
                }
            }
            else
            {

                if (overlay.GetType() == typeof(XYZOverlay))
                {
                    m_hasTileCache = true;
                    XYZOverlay xyzOverlay = overlay as XYZOverlay;
                    url = xyzOverlay.BaseUrl[0].GetFullUrl();
                }

                if (overlay.GetType() == typeof(TileCacheOverlay))
                {
                    m_hasTileCache = true;
                    TileCacheOverlay tileCacheOverlay = overlay as TileCacheOverlay;
                    url = tileCacheOverlay.BaseUrl[0].GetFullUrl();
                    if (!url.EndsWith("/"))
                    {
                        url = url + "/";
                    }
                    // Only the first base URL is used, and the layer name is appended as a folder:
                    // a base of tiles with layer roads becomes tiles/roads/.
                    url = url + tileCacheOverlay.Layer + "/";
                }
                
            }
            if (!string.IsNullOrEmpty(url))
            {
                // Everything from the first $ onward is dropped, so a template such as
                // tiles/${z}/${x}/${y}.png is cut to tiles/ before the metadata file name is
                // appended.
                int index = url.IndexOfAny(new char[] { '$' });
                if (index >= 0)
                {
                    url = url.Substring(0, url.IndexOfAny(new char[] { '$' }));
                }
                string txturlString = url + "CacheMetadata.txt";
                string jsonurlString = url + "CacheMetadata.json";
                string result = GetWebResponse(txturlString);
                // The JSON file is tried only when the text request reports 404 or another HTTP
                // error status. An empty result from other failures skips this fallback and then
                // fails to match the pattern.
                if (result == "404" || result == "ERROR")
                {
                    result = GetWebResponse(jsonurlString);
                }

                if (result != "404" && result != "ERROR")
                {
                    // Matches the word Resolutions, a colon and a space, then a run of numbers,
                    // each optionally followed by a comma and one whitespace character.
                    Regex pt = new Regex(@"Resolutions\: ([0-9\.]*,?\s?)*");
                    Match m = pt.Match(result);
                    if (m.Success)
                    {
                        string match = m.Value;
                        // After the label is removed, a match such as Resolutions: 156543.03,
                        // 78271.52 splits into two items that trim and parse to 156543.03 and
                        // 78271.52 under the invariant culture.
                        match = match.Replace("\r\n", "").Replace("Resolutions:", "");
                        string[] items = match.Split(new char[] { ',' });
                        foreach (string s in items)
                        {
                            double d = -1;
                            // Text that fails to parse leaves d at 0, which is greater than -1, so
                            // a bad or empty item is added as 0. The metadata writes a decimal point.
                            double.TryParse(s.Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d);
                            if (d > -1) { tileResolutions.Add(d); }
                        }
                    }

                }

            }

            return tileResolutions.ToArray();
        }

        public static string GetWebResponse(string url)
        {
            // Returns the body text on success, 404 for a not-found status, and ERROR for other
            // HTTP error responses. Web failures that carry no response, such as a failed
            // connection, return an empty string, and exceptions other than WebException reach the
            // caller.
            string result = string.Empty;

            try
            {
                var wrGETURL = WebRequest.Create(url);
                wrGETURL.Credentials = CredentialCache.DefaultCredentials;

                using (var response = wrGETURL.GetResponse())
                {
                    Console.WriteLine(((HttpWebResponse)response).StatusDescription);

                    using (var stream = response.GetResponseStream())
                    {
                        var sr = new System.IO.StreamReader(stream);
                        result = sr.ReadToEnd();
                    }
                }
            }
            catch (WebException ex)
            {
                if (ex.Status == WebExceptionStatus.ProtocolError && ex.Response != null)
                {
                    HttpWebResponse resp = (HttpWebResponse)ex.Response;
                    if (resp.StatusCode == HttpStatusCode.NotFound)
                    {
                        result = "404";
                    }
                    else
                    {
                        result = "ERROR";
                    }

                }
            }

            return result;
        }

        public override string GetConfig()
        {
            // Each call runs the tile-cache check through GetFieldValues, which may fetch remote
            // metadata and write to the database. Its result starts with a comma, which separates
            // resolutionText from the resolutions and hasTileCache entries where the format string
            // has only a space.
            return string.Format("{0}, tileCacheInUseLabel:{1}, removeText: {2},numberText: {3}, resolutionText:{4} {5}", base.GetConfig(), GetJsonString(GetTextFromResources("", "LayersAdmin_Resolutions_TileCacheInUse", "As a tile cache is in use, resolutions cannot be modified.")), GetJsonString(GetTextFromResources(m_removeText, "LayersAdmin_Resolutions_RemoveButtonText", "Remove")), GetJsonString(GetTextFromResources(m_numberText, "LayersAdmin_Resolutions_NumberHeaderText", "Number")), GetJsonString(GetTextFromResources(m_resolutionText, "LayersAdmin_Resolutions_ResolutionHeaderText", "Resolution")), GetFieldValues());
        }

        /// <summary>
        /// Create the child controls
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            InstructionText = GetTextFromResources("", "LayersAdmin_Resolutions_InstructionText", "");
            HtmlGenericControl ResolutionsContainer = new HtmlGenericControl("div")
            {
                ID = "ResolutionsContainer"
            };

            Controls.Add(ResolutionsContainer);
            Label label = new Label(){ID ="ResolutionsLabel",
                                       Text=GetTextFromResources(m_resolutionTextBoxLabel, "LayersAdmin_Resolutions_ResolutionTextBoxLabel", "New Resolution")};
            Controls.Add(label);

            m_resolutionTextBox = new TextBox { ID = "ResolutionsTextBox" };
            m_resolutionTextBox.Attributes.Add("class", "vAlignMiddle");
            // AssociatedControlID makes the label render as a label element tied to the text box.
            label.AssociatedControlID = m_resolutionTextBox.ID;

            m_addButton = new HtmlGenericControl("button")
                              {
                                  ID = "AddButton", 
                                  InnerText = GetTextFromResources(m_updateButtonText, "LayersAdmin_Resolutions_AddText", "Add")
                              };
            m_addButton.Attributes.Add("class", "mapLink vAlignMiddle");

            HtmlGenericControl resolutionDiv = new HtmlGenericControl("div");
            resolutionDiv.Controls.Add(m_resolutionTextBox);
            resolutionDiv.Controls.Add(m_addButton);
            Controls.Add(resolutionDiv);
        }

        private string GetFieldValues()
        {
            // This must run before hasTileCache is formatted below, because the flag is only set
            // during this check.
            double[] tileResolutions = CheckTileCacheResolutions(MapName);
            List<string> items = new List<string>();
            // When neither a tile source nor the configuration supplies resolutions, the list is
            // read directly from the resolutions table through the configuration reader.
            if (tileResolutions == null || tileResolutions.Length == 0)
            {
                IDBConfigReader iRead = Talbenor.Configuration.Util.Utilities.GetConfigConnector();
                ConfigurationDataSet.ResolutionsDataTable table = iRead.GetResolutions(MapName);
                foreach (System.Data.DataRow row in table.Rows)
                {
                    items.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", row["Resolution"]));
                }
            }
            else
            {
                foreach (double res in tileResolutions)
                {
                    items.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", res));
                }                
              
            }
            
            List<string> strValues = new List<string>();
            // Values are formatted with the invariant culture, so decimals always use a dot. For
            // example, 156543.03 and 78271.52 produce resolutions: [156543.03,78271.52].
            strValues.Add(String.Format(CultureInfo.InvariantCulture, "resolutions: [{0}]",String.Join(",", items.ToArray())));
            // Bool.ToString gives True or False, which is lowered to the script literals true and
            // false.
            strValues.Add(String.Format("hasTileCache:{0}",m_hasTileCache.ToString().ToLower()));
            return ", " + String.Join(",",strValues.ToArray());
            
        }

        /// <summary>
        /// The label for the resolution edit box
        /// </summary>
        public string ResolutionTextBoxLabel
        {
            get
            {
                return m_resolutionTextBoxLabel;
            }
            set
            {
                m_resolutionTextBoxLabel = value;
            }
        }

        /// <summary>
        /// The text of the add button
        /// </summary>
        public string UpdateButtonText
        {
            get
            {
                return m_updateButtonText;
            }
            set
            {
                m_updateButtonText = value;
            }
        }

        public string RemoveText
        {
            get
            {
                return m_removeText;
            }
            set
            {
                m_removeText = value;
            }
        }

        public string NumberText
        {
            get
            {
                return m_numberText;
            }
            set
            {
                m_numberText = value;
            }
        }

        public string ResolutionText
        {
            get
            {
                return m_resolutionText;
            }
            set
            {
                m_resolutionText = value;
            }
        }
    }
}
