using System;
using System.Collections.Generic;
using System.Text;

namespace Talbenor.Configuration
{
    /// <summary>
    /// A named group of layers shown together in the layer tree. Its layers are added to the map
    /// one by one; the group itself is only a node of the tree.
    /// </summary>
    [Serializable]
    public partial class Group : Overlay
    {
        /// <summary>Creates an empty group.</summary>
        public Group()
        {
            Overlays = new Overlay[0];
        }

        /// <summary>The group's layers, in tree order.</summary>
        public Overlay[] Overlays { get; set; }

        /// <summary>Whether the group is expanded in the layer tree.</summary>
        public bool Expanded { get; set; }

        /// <summary>The urls of all the group's layers, in order.</summary>
        public override Url[] GetUrls()
        {
            List<Url> urls = new List<Url>();
            foreach (Overlay o in Children())
            {
                Url[] u = o.GetUrls();
                if (u != null)
                {
                    urls.AddRange(u);
                }
            }
            return urls.ToArray();
        }

        /// <summary>
        /// The group's layer variable names joined by commas, so the map's
        /// <c>addLayers([ ... ])</c> adds each of them.
        /// </summary>
        public override string GetJavaScriptVariableName()
        {
            List<string> names = new List<string>();
            foreach (Overlay o in Children())
            {
                names.Add(o.GetJavaScriptVariableName());
            }
            return string.Join(",", names.ToArray());
        }

        /// <summary>
        /// The script of each layer of the group, each told where its own urls start.
        /// </summary>
        public override string RenderOverlayJS(int urlIndex, string urlArrayName)
        {
            StringBuilder sb = new StringBuilder();
            int index = urlIndex;
            foreach (Overlay o in Children())
            {
                sb.Append(o.RenderOverlayJS(index, urlArrayName));
                Url[] u = o.GetUrls();
                if (u != null)
                {
                    index += u.Length;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// The group node for the layers dialog, with its layers' variable names.
        /// </summary>
        internal override JsObjectBuilder GetSimpleLayerConfigObject(string mapId)
        {
            List<string> layers = new List<string>();
            foreach (Overlay o in Children())
            {
                layers.Add(o.GetSimpleLayerConfig(mapId));
            }
            return base.GetSimpleLayerConfigObject(mapId)
                .Add("layerName", "null")
                .Add("expanded", JsWriter.Bool(Expanded))
                .Add("layers", "[" + string.Join(",", layers.ToArray()) + "]");
        }

        private IEnumerable<Overlay> Children()
        {
            if (Overlays == null)
            {
                yield break;
            }
            foreach (Overlay o in Overlays)
            {
                if (o != null)
                {
                    yield return o;
                }
            }
        }
    }
}
