/*
 * Pairs a source path with a destination path; FileAtom.FilesCopy copies each Source to its Dest.
 */
namespace DALMELIO.Framework
{
    public class SourceToDest
    {
        public string Source
        {
            get;
            set;
        }
        public string Dest
        {
            get;
            set;
        }

        public SourceToDest(string source, string dest)
        {
            Source = source;
            Dest = dest;
        }
    }
}
