/*
 * Event arguments carrying a name, an input payload, an output slot a handler can fill, and a
 * Cancel flag.
 */
using System;

namespace Brimerel.TriPlusII.Definitions
{
    public class DataEventArgs : EventArgs
    {
        public string Name = "";
        public object Data;
        public object OutData;
        public bool Cancel;

        /// <summary>
        /// This constructor leaves Name empty and Data null.
        /// </summary>
        public DataEventArgs() { }
        public DataEventArgs(string name, object data)
        {
            this.Name = name;
            this.Data = data;
        }
    }
}
