/*
 * Emits JavaScript for an OpenLayers overview map sized by width and height, whose map options
 * mirror the parent Map's configuration. Render reads the configuration and turns its resolutions,
 * or failing those its scales, into a reversed list. It writes an options variable named after the
 * map, then creates the control and sets maximized, minRatio and maxRatio on it. Nothing is
 * emitted when the control is hidden or unlicensed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using Talbenor.Configuration;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Class used to render an OpenLayers overview map control
    /// </summary>
    [ToolboxData("<{0}:OLKeyMap runat=server></{0}:OLKeyMap>")]
    public class OLKeyMap : OLControlBase
    {
        /// <summary>
        /// This field is filled on each Render from the parent Map and is read only there.
        /// </summary>
        MapConfiguration m_mapConfig;

        public OLKeyMap()
        {
            m_maximised = false;
        }

        public override bool IsLicenced()
        {
            return this.IsLicenced("GeognoSIS|Webmap|EXP", "9.0");
        }


        /// <summary>
        /// The height in pixels
        /// </summary>
        public Int32 height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        /// <summary>
        /// The width in pixels
        /// </summary>
        public Int32 width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        /// <summary>
        /// Determines whether or not the overview map starts maximized
        /// </summary>
        public bool Maximised
        {
            get { return m_maximised; }
            set { m_maximised = value; }
        }

        /// <summary>
        /// The minimum zoom ratio of the overview.
        /// Specifies multiples of the resolutions of the map eg 'Minimum' the looks down (( MinimumRatio ) * map Resolution) units
        /// </summary>
        public Int32 MinRatio
        {
            get { return m_minRatio; }
            set { m_minRatio = value; }
        }

        /// <summary>
        /// The maximum zoom ratio of the overview.
        /// Specifies multiples of the resolutions of the map eg 'Maximum' the looks down (( MaxRatio ) * map Resolution) units
        /// </summary>
        public Int32 MaxRatio
        {
            get { return m_maxRatio; }
            set { m_maxRatio = value; }
        }

        private Int32 m_height;
        private Boolean m_maximised;
        /// <summary>
        /// These defaults are used unless MinRatio or MaxRatio is set, and they are written
        /// straight into the script; width and height stay 0 unless set.
        /// </summary>
        private Int32 m_minRatio = 8;
        private Int32 m_maxRatio = 32;
        private Int32 m_width;

        public override string Render(string mapID)
        {
            string jscript = "";
            if (this.Visible  && IsLicenced())
            {
                // Only a direct Map parent is used here; unlike the drawing controls, there is no
                // page search.
                Map map = this.Parent as Map;
                m_mapConfig = map.GetMapConfiguration();
                  
                string resolutions = "";

                // Resolutions take precedence over scales; with neither, no list is added and
                // maxResolution 'auto' stands alone.
                if (m_mapConfig.Resolutions != null && m_mapConfig.Resolutions.Length > 0)
                {
                    StringBuilder sb = new StringBuilder(", resolutions: [");

                    // The list is written in reverse order; for example, configured resolutions 1,
                    // 2, 4 become ", resolutions: [4,2,1]". The leading comma lets the list follow
                    // maxResolution inside the options object.
                    for (int ind = m_mapConfig.Resolutions.Length -1; ind >= 0 ; ind--)
                    {
                        sb.AppendFormat("{0},", m_mapConfig.Resolutions[ind]);
                    }

                    // The loop always leaves a trailing comma here, because this branch runs only
                    // when the list has at least one entry.
                    if (sb[sb.Length - 1] == ',') { sb.Remove(sb.Length - 1, 1); }

                    sb.Append("]");

                    resolutions = sb.ToString();

                }
                else
                {
                    if (m_mapConfig.Scales != null && m_mapConfig.Scales.Length > 0)
                    {
                        StringBuilder sb = new StringBuilder(", scales: [");

                        for (int ind = m_mapConfig.Scales.Length - 1; ind >= 0 ; ind--)
                        {
                            sb.AppendFormat("{0},", m_mapConfig.Scales[ind]);
                        }

                        if (sb[sb.Length - 1] == ',') { sb.Remove(sb.Length - 1, 1); }

                        sb.Append("]");

                        resolutions = sb.ToString();
                    }
                }
                string options = string.Format("var {0}_overviewoptions = {{theme:null,restrictedExtent: {1}, projection: new OpenLayers.Projection('EPSG:{2}'), displayProjection: new OpenLayers.Projection('EPSG:{3}'), units:'{4}', maxResolution: 'auto' {5}}};",
                    mapID, m_mapConfig.RestrictedExtent == null ? "null" : m_mapConfig.RestrictedExtent.GetNewBoundsJSON(),
                    m_mapConfig.Projection, m_mapConfig.DisplayProjection, m_mapConfig.Units, resolutions);
                // The ID check comes after the options are built, so they are computed even when
                // it throws.
                if  (string.IsNullOrEmpty(this.ID))
                    throw new ArgumentException("Id cannot be null or empty", "ID");

                // Maximised is lower-cased to a JavaScript boolean; for example, true with ID
                // "ov1" gives "ov1.maximized=true;". The options variable is referenced by its
                // mapID-based name.
                jscript = string.Format("{0}\r\nvar {1} = new OpenLayers.Control.OverviewMap({{size: new OpenLayers.Size({3},{4}), mapOptions: {2}_overviewoptions, id:'{8}' }});\r\n" +
                    "{1}.maximized={5};\r\n{1}.minRatio={6};\r\n{1}.maxRatio={7};\r\n",
                    options, this.ID, mapID,this.width,this.height,this.Maximised.ToString().ToLower(),
                    this.MinRatio, this.MaxRatio, this.ID);
            }

            return jscript;
        }
    }
}
