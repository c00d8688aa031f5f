/*
 * Holds the application-wide data model, loaded from the current solution's work directory, along
 * with its key-value store and resource strings. Init loads Data.xml into Future under a lock,
 * with g7xml.IsLoading raised for the duration, then reads KVDB.json and Resources.json. It then
 * starts GNotifyManager and blocks until it reports IsFutureEnabled. Init itself never assigns
 * Current: it returns Current as it stands afterwards, and Get<T> calls Init only while Current is
 * null. Save writes Current, its key-value store, QYK's data and, in debug mode, the resources
 * back to the same directory.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    public static class GCache
    {
        /// <summary>
        /// Both setters are internal to the assembly. Init fills Future, while Current is what Get,
        /// Save and the change-notification helpers read.
        /// </summary>
        public static DataModel Current { get; internal set; }
        public static DataModel Future { get; internal set; }

        /// <summary>
        /// Stays false for the whole of an Init run, including when it throws, and becomes true
        /// only after the wait completes.
        /// </summary>
        public static bool IsInit { get; set; }

        static readonly object syslock = new object();
        public static DataModel Init<T>() where T: DataModel, new()
        {
            lock (syslock)
            {
                IsInit = false;
                var fileIn = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "Data.xml");
                // A missing Data.xml is replaced by an empty T only in debug mode, and only if the
                // user agrees.
                if (!File.Exists(fileIn) && ServiceManager.IsDebug && GMessageHelper.Question("不存在Data.xml，生成一个空结构文档？"))
                {
                    XmlHelper.SaveToXml(new T(), fileIn);
                }

                var fileJson = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "KVDB.json");
                try
                {
                    // This is reset in finally, so a failed load does not leave g7string equality
                    // in loading mode.
                    g7xml.IsLoading = true; 
                    Future = XmlHelper.LoadFromXml<T>(fileIn);

                    if(File.Exists(fileJson))
                        Future.KVDB = JsonHelper.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(File.ReadAllText(fileJson));

                    var fileres = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir,"Resources.json");
                    // A missing Resources.json gives an empty dictionary, so Resources is non-null
                    // after any Init that gets this far.
                    Resources = File.Exists(fileres) ? JsonHelper.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(fileres, System.Text.Encoding.UTF8)) : new Dictionary<string, string>();
                }
                finally
                {
                    g7xml.IsLoading = false;
                }
                Future.InitedTimes += 1;
                GNotifyManager.Init();
                WaitFutureEnabled();
                IsInit = true;
            }
            return Current;
        }
        private static void WaitFutureEnabled()
        {
            // Polls every 10 ms for up to 30 seconds, then throws. This runs inside the lock, so
            // any other Init caller waits as well.
            var times = DateTime.Now.AddSeconds(30);
            while(GNotifyManager.IsFutureEnabled == false)
            {
                if (DateTime.Now > times)
                    throw new Exception("缓存数据初始化超时");
                System.Threading.Thread.Sleep(10);
            }
        }
        public static T Get<T>() where T : DataModel, new()
        {
            if (Current == null)
                Init<T>();
            // The as cast gives null if Current holds a model of a type other than T.
            return Current as T;
        }

        public static void Save()
        {
            // SaveTo skips writing when Current is null, leaving any existing Data.xml in place.
            SaveTo(Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "Data.xml"));
            if (Current != null)
            {
                var fileJson = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "KVDB.json");
                File.WriteAllText(fileJson, JsonHelper.SerializeObject(Current.KVDB));
            }
            if (QYK != null)
                QYK.SaveQYKDataToXml();

            if(ServiceManager.IsDebug)
                File.WriteAllText(Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "Resources.json"), JsonHelper.SerializeObject(Resources),System.Text.Encoding.UTF8);
        }
        public static void SaveTo(string file)
        {
            if(Current!=null)
                XmlHelper.SaveToXml(Current, file);
        }
        public static void SaveDefault(string defmark, object datas)
        {
            // Example: defmark "abc" maps to WorkDir/默认缓存/abc.xml. LoadDefault builds the same
            // path, and a null datas writes nothing.
            var file =Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir,"默认缓存",string.Format("{0}.xml",defmark));
            if (datas != null)
                XmlHelper.SaveToXml(datas, file);
        }
        public static T LoadDefault<T>(string defmark) where T:class,new()
        {
            var file = Path.Combine(ServiceManager.SlnService.CurrentSln.WorkDir, "默认缓存", string.Format("{0}.xml", defmark));
            if (!File.Exists(file))
                throw new Exception("默认数据文件不存在，无法恢复。");

            return XmlHelper.LoadFromXml<T>(file);
        }

        public static void RaiseFileChanged()
        {
            // Raises the model's change event with a marker name in place of a real property name.
            DataModel.RaiseDataChanged(Current, new PropertyChangedEventArgs("RaiseFileChanged"));
        }
        public static void RaiseBQFileChanged()
        {
            DataModel.RaiseDataChanged(Current, new PropertyChangedEventArgs("RaiseBQFileChanged"));
        }

        public static IQYKService QYK { get; set; }
        public static Dictionary<string, string> Resources { get; set; }
        /// <summary>
        /// The dictionary starts empty; callers can fill it but cannot replace it.
        /// </summary>
        public static Dictionary<string, ValidateFunc> ValidateFuncs { get; private set; } = new Dictionary<string, ValidateFunc>();
    }
}
