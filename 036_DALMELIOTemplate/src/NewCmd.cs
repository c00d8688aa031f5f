/*
 * Hands out one shared command: the lazily built singleton wraps its own Excuted and CanExcute
 * methods in a RelayCommand, and Requery returns it.
 */
using DALMELIO.Core.Commanding;
using System.Windows.Input;

namespace DALMELIO.Template
{
    /// <summary>
    /// 添加文件
    /// </summary>
    class NewCmd
    {
        static NewCmd _instance;
        private ICommand _requery;

        public static NewCmd Instance
        {
            get
            {
                // Built on first access, then reused for all later calls.
                if (_instance == null)
                {
                    _instance = new NewCmd();
                }
                return _instance;
            }
        }
        public bool CanExcuted { get; set; }

        private NewCmd()
        {
            this.CanExcuted = true;

            _requery = new RelayCommand(Excuted, CanExcute);

        }


        public static ICommand Requery
        {
            get
            {
                return NewCmd.Instance._requery;
            }
        }

        public void Excuted(object parameter)
        {


        }

        /// <summary>
        /// Given to RelayCommand as its can-execute check, so CanExcuted decides whether the
        /// command reports itself available.
        /// </summary>
        public bool CanExcute() { return CanExcuted; }

    }
}
