// Replacement for Hprose (Hprose.Common): the error a call gets when the server-side method threw;
// Message is the server's message, RemoteType the server-side exception type.
using System;

namespace Hprose.Common
{
    [Serializable]
    public class HproseException : Exception
    {
        public HproseException(string message, string remoteType) : base(message) { RemoteType = remoteType; }
        public string RemoteType { get; private set; }
    }
}
