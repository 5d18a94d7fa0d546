using System.Collections;
using System.Text;

namespace Talbenor.Web.UI.Util
{
    /// <summary>
    /// Collection of ClientEvents
    /// </summary>
    public class ClientEventCollection : CollectionBase
    {
        /// <summary>
        /// Initialise a new instance of <see cref="ClientEventCollection"/>
        /// </summary>
        public ClientEventCollection()
        {
        }


        /// <summary>
        /// Initialise a new instance of <see cref="ClientEventCollection"/>
        /// </summary>
        /// <param name="capacity"></param>
        protected ClientEventCollection(int capacity)
            : base(capacity)
        {
        }

        /// <summary>
        /// Adds a ClientEvent
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int Add(ClientEvent item)
        {
            return List.Add(item);
        }

        /// <summary>
        /// Gets or sets a ClientEvent
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ClientEvent this[int index]
        {
            get { return (ClientEvent)List[index]; }
            set
            {
                List[index] = value;
            }
        }

        /// <summary>
        /// Inserts a ClientEvent
        /// </summary>
        /// <param name="index"></param>
        /// <param name="item"></param>
        public void Insert(int index, ClientEvent item)
        {
            List.Insert(index, item);
        }
        /// <summary>
        /// Removes a ClientEvent
        /// </summary>
        /// <param name="item"></param>
        public void Remove(ClientEvent item)
        {
            List.Remove(item);
        }
        /// <summary>
        /// Determines whether a ClientEvent is contained
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(ClientEvent item)
        {
            return List.Contains(item);
        }
        /// <summary>
        /// Gets the Index of a ClientEvent
        /// </summary> 
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf(ClientEvent item)
        {
            return List.IndexOf(item);
        }
        /// <summary>
        /// Copies the Inner List to a ClientEvent array
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public void CopyTo(ClientEvent[] array, int index)
        {
            List.CopyTo(array, index);
        }

        /// <summary>
        /// Emits one "handler(args);" call per event, e.g. handlers f and g with "e" give
        /// "f(e);g(e);". EventArgs is inserted as raw script.
        /// </summary>
        public string ToString(string EventArgs)
        {
            StringBuilder builder = new StringBuilder();

            if (List.Count > 0)
            {
                for (int i = 0; i < List.Count; i++)
                {
                    ClientEvent eventInstance = this[i];

                    builder.AppendFormat("{0}({1});", eventInstance.Eventhandler, EventArgs);
                }
            }

            return List.Count > 0 ? builder.ToString() : "";
        }

        /// <summary>
        /// Emits one framework register call per event; eventType goes inside single quotes without
        /// escaping, so it must not contain a quote.
        /// </summary>
        public string GetFrameworkRegisterEventString(string eventType)
        {
            StringBuilder builder = new StringBuilder();

            if (List.Count > 0)
            {
                for (int i = 0; i < List.Count; i++)
                {
                    ClientEvent eventInstance = this[i];
                    builder.AppendFormat("Talbenor.Framework.events.register('{0}', {1}, {2});\r\n", eventType, eventInstance.Scope == null ? "null" : eventInstance.Scope, eventInstance.Eventhandler);
                }
            }

            return List.Count > 0 ? builder.ToString() : "";
        }

        /// <summary>
        /// As in the framework version, a null Scope is written as null.
        /// </summary>
        public string GetRegisterEventString(string controlId, string eventType)
        {
            StringBuilder builder = new StringBuilder();

            if (List.Count > 0)
            {
                for (int i = 0; i < List.Count; i++)
                {
                    ClientEvent eventInstance = this[i];
                    builder.AppendFormat("{0}.events.register('{1}', {2}, {3});\r\n", controlId, eventType, eventInstance.Scope == null ? "null" : eventInstance.Scope, eventInstance.Eventhandler);
                }
            }

            return builder.ToString();
        }
    }
}
