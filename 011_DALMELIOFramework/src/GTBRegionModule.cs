
/*
 * Abstract region module whose subclasses accept and verify a file path, read a CA name, and sync
 * data under a bid name.
 */
namespace DALMELIO.Framework
{
    public abstract class GTBRegionModule : IRegionModule
    {
        public abstract bool AcceptZBFile(string zbfile);
        public abstract bool VerifyZBFile(string zbfile);
        public abstract string ReadCAName();
        public abstract bool SyncZBData(string zbfile, string bidName);
    }
}
