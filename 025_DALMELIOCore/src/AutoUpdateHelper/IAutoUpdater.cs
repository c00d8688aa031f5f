/*
 * Declares an updater contract, a two-value result for the version check, and a callback that
 * receives progress messages as text.
 */
using System;

namespace DALMELIO.Core.AutoUpdateHelper
{
    public interface IAutoUpdater
    {
        Version Reversoion { get; set; }
        void Update(UpdateProcessAction updateProcess);
        UpdateResultType HasNewVersion();
    }

    public enum UpdateResultType
    {
        None,//无
        Remote,//远程
    }

    public delegate void UpdateProcessAction(string msg);
}
