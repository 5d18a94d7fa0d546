using System;

namespace Talbenor.Configuration
{
    /// <summary>
    /// Anything the map can draw as a layer. The map gathers every overlay's urls into one shared
    /// client array and asks each overlay for the script that creates its layer, telling it where
    /// its own urls start in that array.
    /// </summary>
    [Serializable]
    public abstract partial class OverlayBase
    {
        /// <summary>
        /// The server addresses this overlay draws from, in the order its script refers to them;
        /// null or empty when it has none.
        /// </summary>
        public virtual Url[] GetUrls()
        {
            return null;
        }

        /// <summary>
        /// The name of the JavaScript variable that <see cref="RenderOverlayJS"/> assigns the layer to.
        /// </summary>
        public abstract string GetJavaScriptVariableName();

        /// <summary>
        /// Script that creates this overlay's layer in the variable named by
        /// <see cref="GetJavaScriptVariableName"/>.
        /// </summary>
        /// <param name="urlIndex">Index of this overlay's first url in the shared url array.</param>
        /// <param name="urlArrayName">Name of the shared url array (a property of window).</param>
        public abstract string RenderOverlayJS(int urlIndex, string urlArrayName);
    }
}
