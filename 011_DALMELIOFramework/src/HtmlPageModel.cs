/*
 * Abstract base for page models edited through an HTML view, with a polling thread that detects
 * changes that no setter reported. Every 200 ms the poller serializes each writable public
 * property to JSON, compares it with the last snapshot in SerializeStrings and raises
 * PropertyChanged for those that differ. KVDB is not stored per instance but read and written
 * through GCache.Current, so all instances share one table.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DALMELIO.Framework
{
    public abstract class HtmlPageModel : PageModelBase
    {
        private string _标段唯一标识;
        private string _bookmarks;
        private bool _hideNotSelected;

        /// <summary>
        /// 统计所有错误点
        /// </summary>
        public abstract int SumErrorCount(string bookmark);

        public string 标段唯一标识
        {
            get { return _标段唯一标识; }
            set
            {
                // Ordinal comparison, so assigning an equal string raises nothing.
                if (string.Equals(_标段唯一标识, value, StringComparison.Ordinal)) return;
                _标段唯一标识 = value;
                RaisePropertyChanged("标段唯一标识");
            }
        }

        [JsonIgnore]
        public string bookmarks
        {
            get { return _bookmarks; }
            set
            {
                if (string.Equals(_bookmarks, value, StringComparison.Ordinal)) return;
                _bookmarks = value;
                RaisePropertyChanged("bookmarks");
            }
        }

        [JsonIgnore]
        public bool hideNotSelected
        {
            get { return _hideNotSelected; }
            set
            {
                if (_hideNotSelected == value) return;
                _hideNotSelected = value;
                RaisePropertyChanged("hideNotSelected");
            }
        }

        [XmlIgnore]
        public Dictionary<string, Dictionary<string, object>> KVDB
        {
            get { return GCache.Current.KVDB; }
            set
            {
                if (Equals(KVDB, value)) return;
                GCache.Current.KVDB = value;
                RaisePropertyChanged("KVDB");
            }
        }

        /// <summary>
        /// Plain auto-property, so its changes are announced only by the poller.
        /// </summary>
        public string mode { get; set; } = "edit";

        /// <summary>
        /// Last JSON snapshot per property name, read and written only by the poller thread.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        private Dictionary<string, string> SerializeStrings = new Dictionary<string, string>();

        /// <summary>
        /// Every instance starts a background poller that ends once the object has been
        /// collected.
        /// </summary>
        public HtmlPageModel()
        {
            var weak = new WeakReference<HtmlPageModel>(this);
            var th = new System.Threading.Thread(() => DoNotify(weak));
            th.IsBackground = true;
            th.Start();
        }
        private static void DoNotify(WeakReference<HtmlPageModel> weak)
        {
            try
            {
                while (true)
                {
                    HtmlPageModel model;
                    // Ends the loop, and with it the thread, once the model has been collected.
                    if (!weak.TryGetTarget(out model)) return;
                    try
                    {
                        var properties = model.GetType().GetProperties();
                        foreach (var property in properties)
                        {
                            if (!property.CanWrite) continue;
                            var name = property.Name;
                            var value = JsonHelper.SerializeObject(property.GetValue(model));
                            // The first pass only records a baseline, so a new property raises no
                            // notification.
                            if (!model.SerializeStrings.ContainsKey(name)) model.SerializeStrings.Add(name, value);
                            if (value != model.SerializeStrings[name])
                            {
                                model.SerializeStrings[name] = value;
                                // Raised on the poller thread, not on the UI thread.
                                model.RaisePropertyChanged(name);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ServiceManager.LoggerFacade.Error(ex);
                    }
                    finally
                    {
                        // Dropping the strong reference before sleeping lets the model be
                        // collected between passes; the pause also follows a failed pass.
                        model = null;
                        System.Threading.Thread.Sleep(200);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
            }
        }
    }
}
