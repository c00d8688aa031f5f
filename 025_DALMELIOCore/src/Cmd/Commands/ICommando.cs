namespace DALMELIO.Core.Cmd.Commands
{
    public interface ICommando
    {
        /// <summary>
        ///     Gets the command.
        /// </summary>
        string Command { get; }

        /// <summary>
        ///     Gets the command arguments.
        /// </summary>
        string Arguments { get; }

        /// <summary>
        ///     Appends a command.
        /// </summary>
        /// <param name="command">Command to append.</param>
        void AddCommand(string command);
    }
}
