namespace DALMELIO.Core.Cmd.Runner.Arguments
{
    internal interface IArgumentBuilder
    {
        /// <summary>
        ///     Builds command line arguments.
        /// </summary>
        /// <param name="argument">Arguments container.</param>
        /// <returns>String with the command line arguments.</returns>
        string Build(Argument argument);
    }
}
