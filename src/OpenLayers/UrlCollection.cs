using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Talbenor.Configuration;

using System.Web.Script.Serialization;

namespace Talbenor.Web.UI.OpenLayers
{
    /// <summary>
    /// Holds a list of <see cref="Url">Url objects</see>
    /// </summary>
    [Serializable]
    public class UrlCollection : List<Url> {

        /// <summary>
        /// Intialises a new instance of the <see cref="UrlCollection"/> class.
        /// </summary>
        public UrlCollection(){}

        /// <summary>
        /// Intialises a new instance of the <see cref="UrlCollection"/> class with the 
        /// given initial capacity
        /// </summary>
        /// <param name="capacity">The number of <see cref="Url">Url objects</see>
        /// to reserve space for</param>
        public UrlCollection(Int32 capacity) : base(capacity){}

        /// <summary>
        /// Intialises a new instance of the <see cref="UrlCollection"/> class with urls
        /// copied from the given collection
        /// </summary>
        /// <param name="collection">The collection of <see cref="Url">Url objects</see>
        /// to copy from</param>
        public UrlCollection(IEnumerable<Url> collection) : base(collection){}

        /// <summary>
        /// Adds the given <see cref="Url">Url object</see> to the end of this <see cref="UrlCollection"/>
        /// </summary>
        /// <param name="item">The <see cref="Url">Url object</see>
        /// to add</param>
        public new Int32 Add(Url item) {
            // Duplicates are not added; the index of the existing equal item is returned instead.
            // Contains and IndexOf each scan the list, so an add costs linear time.
            Int32 Result = -1;
            if (this.Contains(item)) {
                Result = this.IndexOf(item);
            } else {
                base.Add(item);
                Result = this.Count - 1;
            }
            return Result;
        }

        /// <summary>
        /// Converts this collection of Url objects to a javascript 
        /// representation of the array, that can be put on the client
        /// and passed to a control
        /// </summary>
        /// <param name="id">The id of the control (supposing you will use one)
        /// that this collection of URLs is to be assocated with</param>
        /// <returns>The JavaScript string of the array to initialise the control with</returns>
        public string ToJSON(string id){

            System.Text.StringBuilder resultString = new StringBuilder();
            resultString.AppendFormat("window.{0} = [",id);

            if(this.Count > 0){
                for (int i = 0; i < this.Count; i++) {
                    // URLs are wrapped in single quotes without escaping, so a quote in a URL
                    // breaks the emitted array.
                    resultString.AppendFormat("'{0}',",this[i].GetFullUrl());
                }
            }
            // After the opening "[" the last character is a comma only when at least one item was
            // written, so an empty collection gives "window.id = [];".
            if( resultString[resultString.Length-1] == ',')
                resultString.Remove(resultString.Length-1,1);

            resultString.Append("];");
            return resultString.ToString();
        }
    }
}
