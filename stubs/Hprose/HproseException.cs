// Replacement for Hprose (Hprose.Common): the error a call gets when the server-side method threw;
// Message is the server's message.
using System;

namespace Hprose.Common
{
    [Serializable]
    public class HproseException : Exception
    {
        public HproseException(string message) : base(message) { }
    }
}
