using System;
using System.Windows;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Application base of the generation-A programs: on start-up it builds the shell window (CreateShell), makes it the
    /// main window and shows it. A domain that needs no window (GModulesManager.CrossDomainApp) returns null.
    /// A start that fails is logged and shown, and the program quits.
    /// </summary>
    public abstract class GApplication : Application
    {
        protected abstract Window CreateShell();

        /// <summary>
        /// Runs before the shell is created.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Runs after the shell is shown.
        /// </summary>
        protected virtual void OnInitialized()
        {
        }

        public void InitializeInternal()
        {
            Initialize();
            var shell = CreateShell();
            if (shell != null)
            {
                MainWindow = shell;
                shell.Show();
            }
            OnInitialized();
        }

        /// <summary>
        /// The command line the program was started with.
        /// </summary>
        protected string[] Args { get; private set; } = new string[0];

        protected override void OnStartup(StartupEventArgs e)
        {
            Args = e.Args;
            try
            {
                base.OnStartup(e);
                InitializeInternal();
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
                ServiceManager.QuitWithoutDelay();
            }
        }
    }
}
