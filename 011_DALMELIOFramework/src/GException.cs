/*
 * Defines the framework's exception types. G7Exception is the base for command and match failures,
 * while G7MergePdfException derives directly from Exception and carries a path. AddMergePath
 * prepends a name and returns the same instance, so each level can add its name before rethrowing.
 * For example, path b.pdf after AddMergePath("a") reads a/b.pdf.
 */
using System;

namespace DALMELIO.Framework
{
    public class G7ExecCommandException : G7Exception
    {
        public G7ExecCommandException(String message) : base(message) { }

        public G7ExecCommandException(String message, Exception innerException) : base(message, innerException) { }
    }
    public class G7MergePdfException : Exception
    {
        public String MergePath { get; private set; }

        public G7MergePdfException(String path, String message, Exception innerException) : base(message, innerException) { MergePath = path; }

        public G7MergePdfException AddMergePath(String name)
        {
            this.MergePath = string.Format("{0}/{1}", name, this.MergePath);
            return this;
        }
    }
    public class G7Exception : Exception
    {
        public G7Exception(String message) : base(message) { }

        public G7Exception(String message, Exception innerException) : base(message, innerException) { }
    }

    public class GMatchException : G7Exception
    {
        public GMatchException(String message) : base(message) { }
    }

    public class BVersMatchFailedException : GMatchException
    {
        public String NeededVers { get; private set; }
        public BVersMatchFailedException(String vers, String message) : base(message) { NeededVers = vers; }
    }
}
