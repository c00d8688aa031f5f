namespace DALMELIO.Core.Cmd.Runner
{
    public interface IRunOptions
    {
        /// <summary>
        ///     Gets or sets the executable command.
        /// </summary>
        string Command { get; set; }

        /// <summary>
        ///     Gets or sets the command arguments.
        /// </summary>
        string Arguments { get; set; }
    }
}
