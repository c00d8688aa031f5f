// Replacement for ICSharpCode.Core: the logging service interface that GEB7LoggingService implements.
using System;

namespace ICSharpCode.Core
{
    public interface ILoggingService
    {
        void Debug(object message);
        void Info(object message);
        void Warn(object message);
        void Error(object message);
        void Error(object message, Exception exception);
        void ErrorFormatted(string format, params object[] args);
    }
}
