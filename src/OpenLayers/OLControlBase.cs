using System;
using System.Web.UI;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Base class for all map controls.
    /// Controls are responsible for running client-side, and are generally very similar to OpenLayers.Control abilities
    /// </summary>
    public abstract class OLControlBase : ControlBase
    {
        /// <summary>
        /// this method generates the javascript that defines the control
        /// </summary>
        /// <param name="mapID"></param>
        /// <returns></returns>
        public abstract string Render(String mapID);
        /// <summary>
        /// Controls derive from this and return their script from Render for the map to assemble.
        /// </summary>
        protected OLControlBase()
            : base() 
        {  }
    }
}
