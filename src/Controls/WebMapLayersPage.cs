/*
 * A base Page that resolves display text in three steps: an explicit value, then a resource under
 * RESOURCE_BASE, then a default. After loading, it applies per-map visibility settings.
 * OnLoadComplete finds the map control by MapID, asks the configuration for that map's control
 * list, and hides each listed page control whose setting is not visible. When tracing is enabled,
 * the time taken is written to the trace. Failures during that step are logged rather than thrown,
 * except when the control found is not a Map.
 */
using Talbenor.Configuration;
using System;
using System.Web.UI;
using System.Diagnostics;

namespace Talbenor.Web.UI.Controls
{
    /// <summary>
    /// Override of the standard Page for WebMapLayers that adds extra resource 
    /// functionality when resources are defined from an external resource file
    /// </summary>
    public class WebMapLayersPage : Page
    {
        #region Constants
        private const string RESOURCE_BASE = "Talbenor.Web.Resources";
        #endregion

        /// <summary>
        /// Lookup order with examples: originalValue "Go" returns "Go". A null or empty
        /// originalValue with a resource value "Los" returns "Los". If both are empty, defaultValue
        /// is returned.
        /// </summary>
        public string GetTextFromResources(string originalValue,
                                                               string resourceId,
                                                               string defaultValue)
        {
            string text = defaultValue;

            if (!string.IsNullOrEmpty(originalValue))
            {
                text = originalValue;
            }
            else
            {
                string resourceValue = GetValue(resourceId);
                if (!string.IsNullOrEmpty(resourceValue))
                {
                    text = resourceValue;
                }
            }
            return text;
        }

        /// <summary>
        /// Virtual, so a derived page can change where a key's text comes from.
        /// </summary>
        protected virtual string GetValue(string key)
        {
            return Talbenor.Web.UI.Common.Util.Utilities.GetResourceString(RESOURCE_BASE, key);
        }
        #region Public Properties

        public string MapID { get; set; }

        #endregion


        protected override void OnPreLoad(EventArgs e)
        {
            base.OnPreLoad(e);

            Stopwatch timer = null;
            if (Context.Trace.IsEnabled)
                timer = Stopwatch.StartNew();

            // The trace check is repeated so that timer is only used when it was created.
            if (Context.Trace.IsEnabled)
            {
                timer.Stop();
                Context.Trace.Write(ID, $"WebMap Page OnPreLoad took {timer.ElapsedMilliseconds} ms");
            }
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);

            Talbenor.Web.UI.OpenLayers.Map map = null;

            if (!String.IsNullOrEmpty(this.MapID))
            {
                // The direct cast sits outside the try, so a control that is not a Map throws
                // InvalidCastException. If nothing is found, map is null, and the
                // NullReferenceException raised inside the try is caught and logged.
                map = (Talbenor.Web.UI.OpenLayers.Map)Talbenor.Web.UI.Common.Util.Utilities.ReallyFindControl(Controls, this.MapID);

                try
                {
                    Stopwatch timer = null;
                    if (Context.Trace.IsEnabled)
                        timer = Stopwatch.StartNew();

                    MapControl[] controls = Talbenor.Configuration.ConfigurationManager.GetControls(map.MapName);

                    if (Context.Trace.IsEnabled)
                    {
                        timer.Stop();
                        Context.Trace.Write(ID, $"WebMap Page OnLoadComplete GetControls for {map.MapName} took {timer.ElapsedMilliseconds} ms");
                    }

                    // Start resumes without resetting, so the second logged time also includes the
                    // GetControls time.
                    if (Context.Trace.IsEnabled)
                        timer.Start();

                    if ((controls != null) && (controls.Length > 0))
                    {
                        for (int i = 0; i < controls.Length; i++)
                        {
                            
                            MapControl ctrl = controls[i];
                            // Configured control IDs that are not on the page are skipped.
                            Control CtrlObj = Talbenor.Web.UI.Common.Util.Utilities.ReallyFindControl(Controls, ctrl.ControlID);
                            if (CtrlObj != null)
                            {
                                // The AND means the configuration can only hide controls. A
                                // control that is visible but configured invisible becomes hidden,
                                // while one already hidden stays hidden even if configured
                                // visible.
                                CtrlObj.Visible = CtrlObj.Visible && ctrl.Visible;
                            }
                        }
                    }

                    if (Context.Trace.IsEnabled)
                    {
                        timer.Stop();
                        Context.Trace.Write(ID, $"WebMap Page OnLoadComplete set control status in {timer.ElapsedMilliseconds} ms");
                    }
                }
                catch (Exception ex)
                {
                    // Any failure here is logged to the error folder, and the page continues to
                    // render.
                    Talbenor.Util.ErrorReporter.WriteError("page onLoadComplete", ex,Web.UI.Common.Util.Utilities.GetErrorLogFolder());
                }
            }
        }

        #region Script Control Properties

        /// <summary>
        /// Container control for generated script tags with src attributes
        /// </summary>
        public Control ScriptTagContainer { get; set; }

        /// <summary>
        /// Container control for generated inline script
        /// </summary>
        public Control ScriptInLineContainer { get; set; }

        #endregion Script Control Properties

    }//Class
}//Namespace
