/*
 * Result holders for checks: RunResult is one step's outcome with its messages, and
 * EnvironmentResult is a named check that folds runs into itself.
 */
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    public class EnvironmentResult
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public List<string> Messages { get; set; }
        public bool Result { get; set; }

        public EnvironmentResult()
        {

        }
        public EnvironmentResult(string name, string title, List<string> msgs, bool result)
        {
            this.Name = name;
            this.Title = title;
            this.Messages = msgs;
            this.Result = result;
        }
        public void Join(RunResult run)
        {
            // Logical AND: once any joined run fails, Result stays false, and messages accumulate
            // in call order. Messages must be non-null, which only the four-argument constructor
            // arranges unless it is set directly.
            Result = run.Result && Result;
            Messages.AddRange(run.Messages);
        }
    }
    public class RunResult
    {
        /// <summary>
        /// A new RunResult counts as failed until Result is set.
        /// </summary>
        public bool Result { get; set; } = false;
        public List<string> Messages { get; set; } = new List<string>();
        public RunResult()
        {

        }
        public RunResult(bool result, string msg)
        {
            Result = result;
            Messages.Add(msg);
        }
    }
}
