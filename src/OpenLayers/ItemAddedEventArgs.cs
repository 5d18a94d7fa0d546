/*
 * Event data that carries one OLControlBase item, which can be passed in or set after
 * construction.
 */
using System;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Event args for itemadded event.
    /// </summary>
    public class ItemAddedEventArgs : EventArgs
    {
        private OLControlBase m_item;
        public OLControlBase Item
        {
            get { return m_item; }
            set { m_item = value; }
        }
        /// <summary>
        /// Item stays null until it is assigned.
        /// </summary>
        public ItemAddedEventArgs() : base() { }
        public ItemAddedEventArgs(OLControlBase item) : base()
        {
            m_item = item;
        }
    }
}
