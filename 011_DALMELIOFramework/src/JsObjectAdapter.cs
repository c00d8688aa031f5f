/*
 * Acts as the object that page JavaScript calls to read, write and validate model data, with every
 * value crossing as a JSON string. Plain names are found by reflection on the public properties of
 * JsDatas. Calls that take a dbname work on JsDatas.KVDB, which is a dictionary of string-keyed
 * dictionaries. Calls ending in ToSource act on a model taken from NotifyModel._Caches by its
 * datasource id. Validation goes either to NotifyModel.Validate or to a named delegate in
 * GCache.ValidateFuncs. Some methods log, show and swallow errors, while others throw to the
 * JavaScript caller. JsDatas must be set before any call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DALMELIO.Framework
{
    /// <summary>
    /// JS模型绑定适配器
    /// </summary>
    class JsObjectAdapter
    {
        /// <summary>
        /// 页面数据模型
        /// </summary>
        public HtmlPageModel JsDatas { get; set; }

        /// <summary>
        /// 给页面附加的json模型数据
        /// </summary>
        public string datajson { get; set; }

        /// <summary>
        /// JS获取值
        /// </summary>
        /// <param name="item">项名</param>
        public string jsGetValue(string item)
        {
            // GetProperty(string) matches public properties only and is case-sensitive.
            var pi = JsDatas.GetType()?.GetProperty(item);
            var value = pi?.GetValue(JsDatas);
            // A property holding 5 returns "5". A missing property or a null value returns the
            // JSON string "\"\"".
            return JsonConvert.SerializeObject(value == null ? "" : value);
        }

        /// <summary>
        /// JS获取值(从KVDB库)
        /// </summary>
        /// <param name="dbname">KVDB数据库名</param>
        /// <param name="item">项名</param>
        public string jsGetValueInKVDB(string dbname, string item)
        {
            // An empty or null dbname falls back to a fixed default name.
            if (string.IsNullOrEmpty(dbname))
                dbname = "geb7db";
            // Even a read creates an empty store for an unknown dbname, so KVDB grows on lookups.
            if (!JsDatas.KVDB.ContainsKey(dbname))
                JsDatas.KVDB.Add(dbname, new Dictionary<string, object>());
            var kvdb = JsDatas.KVDB[dbname];
            // A missing item returns "\"\"", the same as a missing property in jsGetValue.
            return JsonConvert.SerializeObject(kvdb.ContainsKey(item) ? kvdb[item] : "");
        }

        /// <summary>
        /// JS设置值
        /// </summary>
        /// <param name="item">项名</param>
        /// <param name="value">json值</param>
        public void jsSetValue(string item, string value)
        {
            var type = JsDatas.GetType();
            if (type.GetProperty(item) != null)
            {
                // The JSON is converted to the property's declared type, for example "[1,2]" into
                // a List<int>. Unknown names are ignored without an error.
                var jsonvalue = JsonHelper.DeserializeObject(value, type.GetProperty(item).PropertyType);
                type.GetProperty(item).SetValue(JsDatas, jsonvalue);
            }
        }

        /// <summary>
        /// Writes a JSON value into a property of a cached model. Every failure, including a bad id
        /// or bad JSON, is logged and shown rather than returned to JavaScript.
        /// </summary>
        public void jsSetValueToSource(string datasourceid, string propertyname, string value)
        {
            try
            {
                if (string.IsNullOrEmpty(datasourceid))
                    throw new Exception("缓存数据ID不能为空");
                if (!NotifyModel._Caches.ContainsKey(datasourceid))
                    throw new Exception(string.Format("缓存中没有找到对应数据[{0}]", datasourceid));
                var pagemodel = NotifyModel._Caches[datasourceid];
                var pi = pagemodel?.GetType()?.GetProperty(propertyname);
                // A named "undefined" error is raised only in debug mode.
                if (ServiceManager.IsDebug && pi == null)
                    throw new Exception(string.Format("未定义[{0}]", propertyname));
                var jsonvalue = JsonHelper.DeserializeObject(value, pi.PropertyType);
                pi.SetValue(pagemodel, jsonvalue);
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
            }
        }

        /// <summary>
        /// 设置值(到KVDB库)
        /// </summary>
        /// <param name="dbname">数据库名</param>
        /// <param name="item">项名</param>
        /// <param name="value">json值</param>
        public void jsSetValueInKVDB(string dbname, string item, string value)
        {
            if (string.IsNullOrEmpty(dbname))
                dbname = "geb7db";
            if (!JsDatas.KVDB.ContainsKey(dbname))
                JsDatas.KVDB.Add(dbname, new Dictionary<string, object>());
            var kvdb = JsDatas.KVDB[dbname];
            object jsonvalue = JsonHelper.DeserializeObject<object>(value);//object、dynamic、var都不允许自动识别
            // The value is inserted or overwritten, so writing the same item twice keeps only the
            // last value.
            if (!kvdb.ContainsKey(item))
                kvdb.Add(item, jsonvalue);
            else
                kvdb[item] = jsonvalue;
        }

        /// <summary>
        /// JS验证数据
        /// </summary>
        /// <param name="item">项名</param>
        public string jsValidate(string item)
        {
            // In debug mode an unknown name returns a message instead of calling Validate.
            if (ServiceManager.IsDebug && JsDatas.GetType().GetProperty(item) == null)
            {
                return string.Format("未定义[{0}]", item);
            }
            return JsDatas.Validate(item);
        }

        /// <summary>
        /// JS验证列表中的元素
        /// </summary>
        /// <param name="item">列表名</param>
        /// <param name="property">属性名</param>
        /// <param name="value">字符值</param>
        public string jsValidateListItem(string item, string property, string value)
        {
            if (ServiceManager.IsDebug && JsDatas.GetType().GetProperty(item) == null)
            {
                return string.Format("未定义[{0}]", item);
            }
            var type = JsDatas.GetType();
            if (type.GetProperty(item) != null)
            {
                // The JSON is parsed into the property's own type. A non-list type becomes null
                // through "as IList", and the method then returns "".
                var list = JsonHelper.DeserializeObject(value, type.GetProperty(item).PropertyType) as IList;
                // Only the first element is validated. An empty list or elements that are not
                // NotifyModel also fall through to "".
                if (list != null && list.Count > 0 && list[0] is NotifyModel)
                    return (list[0] as NotifyModel).Validate(property);
            }
            return "";
        }

        /// <summary>
        /// Validates a property of a cached model. On any failure the exception message is both
        /// shown and returned as the validation text.
        /// </summary>
        public string jsValidateToSource(string datasourceid, string propertyname)
        {
            try
            {
                if (string.IsNullOrEmpty(datasourceid))
                    throw new Exception("缓存数据ID不能为空");
                if (!NotifyModel._Caches.ContainsKey(datasourceid))
                    throw new Exception(string.Format("缓存中没有找到对应数据[{0}]", datasourceid));
                var pagemodel = NotifyModel._Caches[datasourceid];
                if (ServiceManager.IsDebug
                    && pagemodel?.GetType()?.GetProperty(propertyname) == null)
                    throw new Exception(string.Format("未定义[{0}]", propertyname));
                return pagemodel.Validate(propertyname);
            }
            catch (Exception ex)
            {
                ServiceManager.LogAndShow(ex);
                return ex.Message;
            }
        }

        /// <summary>
        ///  JS验证列表中的元素
        /// </summary>
        /// <param name="datasourceid">缓存数据ID</param>
        /// <param name="listname">列表名</param>
        /// <param name="propertyname">属性名</param>
        /// <param name="jsonvalue">json值</param>
        public string jsValidateListItemToSource(string datasourceid, string listname, string propertyname, string jsonvalue)
        {
            // Unlike jsValidateToSource, this method has no catch, so these exceptions go straight
            // back to the binding caller.
            if (string.IsNullOrEmpty(datasourceid))
                throw new Exception("缓存数据ID不能为空");
            if (!NotifyModel._Caches.ContainsKey(datasourceid))
                throw new Exception(string.Format("缓存中没有找到对应数据[{0}]", datasourceid));
            var pagemodel = NotifyModel._Caches[datasourceid];
            var pi = pagemodel?.GetType()?.GetProperty(listname);
            if (ServiceManager.IsDebug && pi == null)
                throw new Exception(string.Format("未定义[{0}]", listname));
            var list = JsonHelper.DeserializeObject(jsonvalue, pi.PropertyType) as IList;
            // As in jsValidateListItem, only the first list element is validated, but here an
            // empty or non-model list throws.
            if (list == null || list.Count == 0 || !(list[0] is NotifyModel))
            {
                throw new Exception(string.Format("不是IList数据类型[{0}]", listname));
            }
            return (list[0] as NotifyModel).Validate(propertyname);
        }

        /// <summary>
        /// JS验证数据
        /// </summary>
        /// <param name="datasourceid">缓存数据ID</param>
        /// <param name="propertyname">属性名</param>
        /// <param name="funcname">函数名</param>
        public string jsValidateToSourceWithFunc(string datasourceid, string propertyname, string funcname)
        {
            // Without a function name, validation falls back to the model's own Validate through
            // jsValidateToSource.
            if (string.IsNullOrEmpty(funcname))
            {
                return jsValidateToSource(datasourceid, propertyname);
            }
            else
            {
                // The function name is checked before the datasource, so an unknown function is
                // reported first.
                if (!GCache.ValidateFuncs.ContainsKey(funcname))
                    throw new Exception(string.Format("校验方法：{0} 未找到", funcname));
                if (string.IsNullOrEmpty(datasourceid))
                    throw new Exception("缓存数据ID不能为空");
                if (!NotifyModel._Caches.ContainsKey(datasourceid))
                    throw new Exception(string.Format("缓存中没有找到对应数据[{0}]", datasourceid));
                var pagemodel = NotifyModel._Caches[datasourceid];
                var pi = pagemodel.GetType()?.GetProperty(propertyname);
                if (ServiceManager.IsDebug
                    && pi == null)
                    throw new Exception(string.Format("未定义[{0}]", propertyname));
                var value = pi?.GetValue(pagemodel);
                // The delegate gets the model and the property's current stored value, not a new
                // value from JavaScript.
                return GCache.ValidateFuncs[funcname](pagemodel, value);
            }
        }

        /// <summary>
        /// JS验证数据(从KVDB库)
        /// </summary>
        /// <param name="dbname">KVDB数据库名</param>
        /// <param name="value">数据值</param>
        /// <param name="funcname">函数名</param>
        public string jsValidateInKVDB(string dbname, string value, string funcname)
        {
            if (string.IsNullOrEmpty(funcname))
                throw new Exception("校验方法不能为空");
            if (!GCache.ValidateFuncs.ContainsKey(funcname))
                throw new Exception(string.Format("校验方法：{0} 未找到", funcname));
            if (string.IsNullOrEmpty(dbname))
                dbname = "geb7db";
            if (!JsDatas.KVDB.ContainsKey(dbname))
                JsDatas.KVDB.Add(dbname, new Dictionary<string, object>());
            var kvdb = JsDatas.KVDB[dbname];
            object jsonvalue = JsonHelper.DeserializeObject<object>(value);//object、dynamic、var都不允许自动识别
            // The delegate gets the whole store dictionary and the parsed candidate value. The
            // candidate value is not stored.
            return GCache.ValidateFuncs[funcname](kvdb, jsonvalue);
        }

        /// <summary>
        /// 执行方法
        /// </summary>
        /// <param name="datasourceid">缓存数据ID</param>
        /// <param name="methodname">方法名</param>
        /// <param name="param">字符串参数</param>
        public void jsDoMethod(string datasourceid, string methodname, string param)
        {
            try
            {
                // JsDatas is the default target, and a non-empty datasourceid replaces it with the
                // cached model.
                var pagemodel = JsDatas as NotifyModel;
                if (!string.IsNullOrEmpty(datasourceid))
                {
                    if (!NotifyModel._Caches.ContainsKey(datasourceid))
                        throw new Exception(string.Format("缓存中没有找到对应数据[{0}]", datasourceid));
                    pagemodel = NotifyModel._Caches[datasourceid];
                }
                var methods = pagemodel?.GetType()?.GetMethods();
                // The first public method with a matching name wins. If that overload does not
                // take exactly one string, the call throws even when another overload would fit.
                foreach (var method in methods)
                {
                    if (method.Name == methodname)
                    {
                        var pis = method.GetParameters();
                        if (pis.Length != 1 || pis[0].ParameterType != typeof(System.String))
                            throw new Exception("绑定的方法仅支持一个string参数");
                        method.Invoke(pagemodel, new object[] { param });
                        return;
                    }
                }
                // An unknown method name is ignored silently outside debug mode.
                if (ServiceManager.IsDebug)
                    throw new Exception(string.Format("未定义[{0}]", methodname));
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside the invoked method arrive wrapped in
                // TargetInvocationException. They are logged and shown, not rethrown.
                ServiceManager.LogAndShow(ex);
            }
        }

        public JsObjectAdapter()
        {
        }
    }
}
