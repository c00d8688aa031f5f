/*
 * Bindable progress state: the percentage, its rounded-down text, messages and an estimated
 * remaining-time string. Setting Percent raises notifications for PercentShow and Percent, and the
 * model listens to its own PropertyChanged so each Percent notification recomputes MsgTime from
 * ConsumingTime.
 */
using System;
using System.ComponentModel;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 进度显示模型
    /// </summary>
    public class ProgressModel : NotifyModel
    {
        /// <summary>
        /// getTime reads this as the seconds the whole 0–100 range takes; the constructor sets it
        /// to 10.
        /// </summary>
        private int consumingTime;
        /// <summary>
        /// 进度消费时间(每1%消费的时间)
        /// </summary>

        public int ConsumingTime
        {
            get => consumingTime;
            set
            {

                if (consumingTime == value)
                    return;
                consumingTime = value;

                RaisePropertyChanged("ConsumingTime");
            }
        }

        private string msgTime;
        /// <summary>
        /// 消息时间
        /// </summary>
        public string MsgTime
        {
            get => msgTime;
            set
            {

                if (string.Equals(msgTime, value, StringComparison.Ordinal))
                    return;
                msgTime = value;

                RaisePropertyChanged("MsgTime");
            }
        }

        private string msg;
        /// <summary>
        /// 提示尾衔
        /// </summary>
        public string Msg
        {
            get => msg;
            set
            {

                if (string.Equals(msg, value, StringComparison.Ordinal))
                    return;
                msg = value;

                RaisePropertyChanged("Msg");
            }
        }

        private string msgBody;
        /// <summary>
        /// 提示内容
        /// </summary>
        public string MsgBody
        {
            get => msgBody;
            set
            {

                if (string.Equals(msgBody, value, StringComparison.Ordinal))
                    return;
                msgBody = value;

                RaisePropertyChanged("MsgBody");
            }
        }

        private double percent;
        /// <summary>
        /// 进度
        /// </summary>
        public double Percent
        {
            get => percent;
            set
            {

                // An unchanged value returns early, so neither notification fires and MsgTime is
                // not refreshed.
                if (percent == value)
                    return;
                percent = value;

                // PercentShow is raised first, then Percent; the Percent notification is what
                // makes the handler refresh MsgTime.
                RaisePropertyChanged("PercentShow");
                RaisePropertyChanged("Percent");


            }
        }

        public string PercentShow
        {
            // The int cast truncates: 99.9 shows as "99%".
            get { return $"{(int)Percent}%"; }
        }

        public ProgressModel()
        {
            // Runs before the handler is attached and matches the field's default, so MsgTime
            // stays null until Percent first changes.
            Percent = 0.00;
            ConsumingTime = 10;
            Msg = "正在处理";
            MsgBody = "请勿退出或关闭软件！";
            // ProgressModel2 removes this same handler after this constructor finishes.
            this.PropertyChanged += ProgressModel_PropertyChanged;
        }

        protected void ProgressModel_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Percent")
            {
                MsgTime = getTime(Percent);
            }



        }

        /// <summary>
        /// 更新时间表示
        /// </summary>
        /// <param name="percent"></param>
        /// <returns></returns>
        private string getTime(double percent)
        {
            // Remaining seconds = (100 - percent) * ConsumingTime / 100, truncated by the int
            // cast: 40% with ConsumingTime 10 gives 6 s, shown as 0分6秒. Only the Minutes and
            // Seconds parts are formatted, so whole hours drop out: 3700 s shows as 1分40秒.
            percent = (100 - percent) * ConsumingTime / 100;
            TimeSpan sp = new TimeSpan(0, 0, (int)percent);
            return string.Format("预计需要{0}分{1}秒", sp.Minutes, sp.Seconds);
        }
    }
}
