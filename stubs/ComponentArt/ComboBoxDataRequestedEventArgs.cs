// Stand-in for ComponentArt.Web.UI.ComboBoxDataRequestedEventArgs (outside code no registry serves). Own code
// written from this product's callers.
using System;

namespace ComponentArt.Web.UI
{
    /// <summary>
    /// One data request of a combo box: the text typed so far and the page of items wanted.
    /// </summary>
    public class ComboBoxDataRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the data of a request for <paramref name="numItems"/> items from <paramref name="startIndex"/>
        /// matching <paramref name="filter"/>.
        /// </summary>
        public ComboBoxDataRequestedEventArgs(string filter, int startIndex, int numItems)
        {
            Filter = filter;
            StartIndex = startIndex;
            NumItems = numItems;
        }

        /// <summary>
        /// The text typed in the combo box.
        /// </summary>
        public string Filter { get; private set; }

        /// <summary>
        /// The index of the first item wanted.
        /// </summary>
        public int StartIndex { get; private set; }

        /// <summary>
        /// How many items are wanted.
        /// </summary>
        public int NumItems { get; private set; }
    }
}
