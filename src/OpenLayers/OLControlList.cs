using System;
using System.Collections.Generic;
using Talbenor.Web.UI.OpenLayers;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Holds a list of <see cref="OLControlBase">OpenLayers UI controls</see>
    /// </summary>
    public class OLControlList : List<OLControlBase>
    {
        /// <summary>
        /// Intialises a new instance of the <see cref="OLControlList"/> class.
        /// </summary>
        public OLControlList()
        {}

        /// <summary>
        /// Intialises a new instance of the <see cref="OLControlList"/> class with the 
        /// given initial capacity
        /// </summary>
        /// <param name="capacity">The number of <see cref="OLControlBase">OpenLayers UI controls</see>
        /// to reserve space for</param>
        public OLControlList(Int32 capacity):base(capacity)
        {}

        /// <summary>
        /// Intialises a new instance of the <see cref="OLControlList"/> class with controls
        /// copied from the given collection
        /// </summary>
        /// <param name="collection">The collection of <see cref="OLControlBase">OpenLayers UI controls</see>
        /// to copy controls from </param>
        public OLControlList(IEnumerable<OLControlBase> collection):base(collection)
        {}

        /// <summary>
        /// Defines the ItemAdded delegate
        /// </summary>
        /// <param name="sender">the object raising the event</param>
        /// <param name="e">the item that was added</param>
        public delegate void ItemAddedEventHandler(Object sender, ItemAddedEventArgs e);

        /// <summary>
        /// Occurs after a control has been added to this collection
        /// </summary>
        public event ItemAddedEventHandler ItemAdded;

        /// <summary>
        /// Adds the given item to the end of this <see cref="OLControlList"/>
        /// </summary>
        /// <param name="item">the <see cref="OLControlBase">OpenLayers UI control</see>
        /// to add</param>
        public new void Add(OLControlBase item)
        {
            // Hiding List.Add with "new" means the event fires only when the call is made through
            // an OLControlList reference; calls through List or IList, and AddRange or Insert, add
            // silently.
            base.Add(item);
            this.OnItemAdded(new ItemAddedEventArgs(item));
        }

        /// <summary>
        /// Raises the ItemAdded event
        /// </summary>
        /// <param name="e">the item that was added</param>
        public void OnItemAdded(ItemAddedEventArgs e)
        {
            // A missing subscriber is allowed; with no handlers attached, adding an item raises
            // nothing.
            if (this.ItemAdded != null)
                this.ItemAdded(this, e);
        }
    }
}
