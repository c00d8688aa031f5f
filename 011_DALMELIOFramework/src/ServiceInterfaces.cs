/*
 * Service contracts for environment checks, update packages, logging, keyed actions saved as XML,
 * command events, run checks and internal watchers. Results come back as framework types such as
 * EnvironmentResult, UpdatePackage, Tasker and RunResult.
 */
using System;
using System.Windows.Input;

namespace DALMELIO.Framework
{
    public interface IEnvironmentService
    {
        EnvironmentResult Check_Module_Environment(string filename);
    }

    public interface IGeb7UpdateService
    {
        UpdatePackage CheckNewPkg(string pkgkey, string vers, string client);
        /// <summary>
        /// Reads package bytes for pkgkey and pkgguid starting at pos.
        /// </summary>
        byte[] ReadPkg(string pkgkey, string pkgguid, int pos);
        Tasker CheckNewTask(string pkgkey, string client);
    }

    public interface ILoggerFacade
    {
        void Error(Exception ex);
        void Error(string msg, Exception ex = null);
        void Debug(string msg);
    }

    public interface IQYKService
    {
        /// <summary>
        /// Execute looks up the Action registered here under the same key.
        /// </summary>
        void Regist(string key, Action func);
        void Execute(string key);
        void LoadQYKDataFromXml();
        void SaveQYKDataToXml();
    }

    public interface IRelayCommand : ICommand
    {
        event EventHandler Executed;
        event EventHandler Executing;
    }

    public interface IRunChecker
    {
        void Execute();
    }

    public interface IRunResultChecker
    {
        RunResult Execute();
    }

    internal interface IWatcher
    {
        string GUID { get; }
        void Execute();
        void Pause();
        void Continue();
    }
}
