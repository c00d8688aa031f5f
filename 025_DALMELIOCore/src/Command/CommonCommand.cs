namespace DALMELIO.Core.Command
{
    /// <summary>
    /// A command an add-in names in its .addin file (a &lt;Class&gt; codon); the shell runs it when the
    /// add-in is loaded (LaunchCmd) or unloaded (CloseCmd).
    /// </summary>
    public abstract class CommonCommand
    {
        public abstract void Run();
    }
}
