/*
 * View model for the auto-save interval setting. The constructor loads the value from the system
 * INI file, SaveSettingToIni writes it back, and SumErrorCount counts validation errors on the
 * field and updates the completion flag.
 */
namespace DALMELIO.Framework
{
    using System;
    using System.Collections.Generic;

    public class SystemSettingPageModel : WpfPageModel
    {
        private string _自动保存间隔时间;

        /// <summary>
        /// Validation rules: at most five integer digits, a value from 1 to 9999, and a required
        /// entry.
        /// </summary>
        [IntegerNum(IntegerPart=5)]
        [Compare(GreaterEqual =1,LessEqual =9999)]
        [Required]
        public string 自动保存间隔时间
        {
            get { return _自动保存间隔时间; }
            set
            {
                if (string.Equals(_自动保存间隔时间, value, StringComparison.Ordinal))
                    return;
                _自动保存间隔时间 = value;
                RaisePropertyChanged("自动保存间隔时间");
            }
        }

        public bool 是否已经填写完成
        {
            get { return _完成填写; }
            set
            {
                if (_完成填写 == value)
                    return;
                _完成填写 = value;
                RaisePropertyChanged("是否已经填写完成");
            }
        }
        /// <summary>
        /// Starts true, so the form counts as complete before the first validation runs.
        /// </summary>
        private bool _完成填写 = true;

        public SystemSettingPageModel()
        {
            LoadSettingFromIni();
        }

        public void LoadSettingFromIni()
        {
            // "5" is the default passed to IniHelper.Get for the auto_save_span key.
            自动保存间隔时间 = IniHelper.Get(ServiceManager.SYSTEM_INI, "auto_save_span", "5");
        }

        public void SaveSettingToIni()
        {
            IniHelper.Set(ServiceManager.SYSTEM_INI, "auto_save_span", 自动保存间隔时间);
        }

        public override int SumErrorCount()
        {
            int sum = 0;
            sum += SumValidateErrors(new List<string>()
            {
                "自动保存间隔时间"
            });
            // The flag is true only when no errors are counted; a single error makes it false.
            是否已经填写完成 = sum <= 0;
            return sum;
        }
    }
}
