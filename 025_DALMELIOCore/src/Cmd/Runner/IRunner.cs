using System.Collections.Generic;


using DALMELIO.Core.Cmd.Commands;

using DALMELIO.Core.Cmd.Runner.Arguments;

namespace DALMELIO.Core.Cmd.Runner
{
    /// <summary>
    /// Per-call options carry only Command and Arguments. Environment variables live on the runner
    /// and apply to every run.
    /// </summary>
    public interface IRunner
    {
        /// <summary>
        ///     Runs a command.
        /// </summary>
        /// <param name="runOptions">Command execution options.</param>
        /// <returns>
        ///     Command results.
        /// </returns>
        string Run(IRunOptions runOptions);

        /// <summary>
        ///     Builds command line arguments.
        /// </summary>
        /// <param name="argument">Arguments container.</param>
        /// <returns>String with the command line arguments.</returns>
        string BuildArgument(Argument argument);

        /// <summary>
        ///     Gets or sets the runner environment variables.
        /// </summary>
        IDictionary<string, string> EnvironmentVariables { get; set; }
        
        /// <summary>
        ///     Gets the runner command builder.
        /// </summary>
        /// <returns>
        ///     A <see cref="ICommando" /> object.
        /// </returns>
        ICommando GetCommand();
    }
}
