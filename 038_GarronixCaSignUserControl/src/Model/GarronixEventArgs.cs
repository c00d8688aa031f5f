/*
 * Event data pairing a message string with an integer result, both set once by the constructor and
 * exposed read-only.
 */
using System;

namespace Garronix.Ca.SignUserControl.Model
{
    public class GarronixEventArgs : EventArgs
    {
        public GarronixEventArgs(string message, int result)
        {
            this.message = message;
            this.result = result;
        }

        public string Message
        {
            get
            {
                return message;
            }
        }

        public int Result
        {
            get
            {
                return result;
            }
        }
        /// <summary>
        /// Written only in the constructor, so these values never change after the object is
        /// created.
        /// </summary>
        private string message;
        private int result;
    }
}
