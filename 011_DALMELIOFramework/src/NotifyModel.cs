/*
 * Base for bindable models. It raises PropertyChanged, answers WPF's IDataErrorInfo queries by
 * running override functions, validator attributes and a virtual expression hook, and registers
 * each instance in a static cache under a generated id. RaisePropertyChanged also re-notifies the
 * properties named by AlsoValidateFor attributes, so changing one property makes bindings
 * re-validate the dependent ones. Properties of type g7xml keep their ValidateFunc across new
 * values: the constructor lists them, and each change either remembers the new value's function or
 * copies the remembered one onto it.
 */
namespace DALMELIO.Framework
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Xml.Serialization;

    public abstract class NotifyModel : INotifyPropertyChanged, IDataErrorInfo
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string pageModelId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int errorCount;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Keys are the names of every public property typed g7xml, filled by ReadValidateFuncs.
        /// Each value is the last non-empty ValidateFunc seen for that property and starts out
        /// empty.
        /// </summary>
        private Dictionary<string, string> ValidateFuncs = new Dictionary<string, string>();
        /// <summary>
        /// Names of properties currently being re-set for AlsoValidateFor. While a name is listed
        /// here, raising it does not cascade to its own AlsoValidateFor targets, which stops A to B
        /// to A loops.
        /// </summary>
        private List<string> NotifysNow = new List<string>();

        public NotifyModel()
        {
            // The id setter raises GUID and _page_model_id before the handler below is attached
            // and before ReadValidateFuncs runs, so OnPropertyChanged does not receive these first
            // two notifications.
            _page_model_id = GuidHelper.GetGuid();
            PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);

            // TryAdd leaves an existing entry in place if the id is already present.
            _Caches.TryAdd(_page_model_id, this);

            ReadValidateFuncs();
        }

        /// <summary>
        /// Hook called for each PropertyChanged raised after construction, including ErrorCount;
        /// subclasses override it to react to their own changes.
        /// </summary>
        protected virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        public void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            // Works only for member-access lambdas such as () => Name; any other body makes the
            // cast throw.
            RaisePropertyChanged(((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);
        }

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            var properyInfo = GetType()?.GetProperty(propertyName);

            // For g7xml properties, a new value that carries a ValidateFunc updates the remembered
            // one, and a value without one receives the remembered function. A null value changes
            // nothing.
            if (ValidateFuncs.ContainsKey(propertyName)) RegistValidateFuncs(propertyName, properyInfo?.GetValue(this) as g7xml);

            if (!NotifysNow.Contains(propertyName) && properyInfo != null)
            {
                // Each AlsoValidateFor target is written with its default and then with its
                // current value, so a setter that raises only on change fires for these writes.
                // Example: A is marked AlsoValidateFor("B"). Raising A adds B to NotifysNow and
                // writes B twice. B raises itself but skips its own attributes, and the finally
                // block removes B again.
                var tmps = properyInfo.GetCustomAttributes(typeof(AlsoValidateForAttribute), true);
                foreach (AlsoValidateForAttribute c in tmps)
                {
                    var properyInfo2 = this != null ? GetType()?.GetProperty(c.PropertyName) : null;
                    if (properyInfo2 != null && !NotifysNow.Contains(c.PropertyName))
                    {
                        NotifysNow.Add(c.PropertyName);

                        try
                        {
                            var value = properyInfo2.GetValue(this);
                            // Reference and nullable types take null; other value types take
                            // their default. The finally still clears the mark.
                            var resetValue = properyInfo2.PropertyType.IsValueType && Nullable.GetUnderlyingType(properyInfo2.PropertyType) == null ? Activator.CreateInstance(properyInfo2.PropertyType) : null;
                            properyInfo2.SetValue(this, resetValue, null);
                            properyInfo2.SetValue(this, value, null);
                        }
                        finally 
                        {
                            NotifysNow.Remove(c.PropertyName);
                        }
                        
                    }
                }
            }
        }

        private void ReadValidateFuncs()
        {
            var tmps = GetType()?.GetProperties();
            foreach (var item in tmps)
            {
                if (typeof(g7xml).IsAssignableFrom(item.PropertyType))
                {
                    ValidateFuncs.Add(item.Name, "");
                }
            }
        }

        private void RegistValidateFuncs(string propertyName, g7xml gxml)
        {
            if (gxml == null) return;
            if (!string.IsNullOrEmpty(gxml.ValidateFunc)) ValidateFuncs[propertyName] = gxml.ValidateFunc;
            else gxml.ValidateFunc = ValidateFuncs[propertyName];
        }

        /// <summary>
        /// The object-level error is always empty; errors are reported only per property, through
        /// the indexer.
        /// </summary>
        public string Error =>
            "";

        public string this[string columnName] =>
            Validate(columnName);
            

        [JsonIgnore, XmlIgnore]
        public int ErrorCount
        {
            get => 
                this.errorCount;
            set
            {
                if (this.errorCount != value)
                {
                    this.errorCount = value;
                    RaisePropertyChanged("ErrorCount");
                }
            }
        }

        /// <summary>
        /// Walks a dotted path such as "Address.City" from this object; a missing segment or null
        /// yields null, and any exception while walking is swallowed. The validators then run in
        /// list order, not by Order, and the first non-empty message is returned.
        /// </summary>
        public string ValidateByValidators(string columnName, List<ValidatorAttribute> validators)
        {
            object obj2 = this;
            PropertyInfo info = null;
            try
            {
                foreach (var strTmp in columnName.Split('.'))
                {
                    info = obj2?.GetType()?.GetProperty(strTmp);
                    obj2 = info?.GetValue(obj2);
                }
            }
            catch
            {

            }

            foreach (ValidatorAttribute c in validators)
            {
                string str = c.Validate(obj2);
                if (!string.IsNullOrEmpty(str))
                {
                    return str;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Counts how many of the given property names fail Validate, checking each name once in
        /// list order.
        /// </summary>
        public int SumValidateErrors(List<string> propertys)
        {
            var count = 0;
            foreach (var columnName in propertys)
            {
                if (!IsValidate(columnName)) count++;
            }
            return count;
        }

        private bool IsValidate(string columnName)
        {
            return string.IsNullOrEmpty(Validate(columnName));
        }

        /// <summary>
        /// A missing property counts as valid and returns an empty string. Any exception, including
        /// a missing override function, is logged and its message returned as the error text, so
        /// the field shows as invalid.
        /// </summary>
        public string Validate(string columnName)
        {
            try
            {
                var pi = GetType()?.GetProperty(columnName);
                object propertyValue = pi?.GetValue(this);

                if (pi == null) return string.Empty;

                string result;
                // An override function registered in GCache.ValidateFuncs replaces both the
                // attribute checks and the expression check.
                if (propertyValue is g7xml && TryDoValidateOverrideFunc(propertyValue as g7xml, out result))
                {
                    return result;
                }

                result = ValidateCommon(pi, propertyValue);
                if (string.IsNullOrEmpty(result)) result = ValidateExpr(columnName);
                return result;
            }
            catch (Exception ex)
            {
                ServiceManager.LoggerFacade.Error(ex);
                return ex.Message;
            }
        }

        private bool TryDoValidateOverrideFunc(g7xml gxml, out string result)
        {
            if (gxml != null && !string.IsNullOrEmpty(gxml.ValidateFunc))
            {
                if (!GCache.ValidateFuncs.ContainsKey(gxml.ValidateFunc)) throw new Exception(string.Format("复写校验方法：{0} 未找到", gxml.ValidateFunc));
                result = GCache.ValidateFuncs[gxml.ValidateFunc].Invoke(this, gxml);
                return true;
            }

            result = string.Empty;
            return false;
        }

        protected string ValidateCommon(PropertyInfo property, object value)
        {
            var attrs = property.GetCustomAttributes(typeof(ValidatorAttribute), true);

            // The lowest Order runs first, and the first non-empty message wins.
            foreach (ValidatorAttribute c in attrs.OrderBy(p => (p as ValidatorAttribute).Order))
            {
                var error = c.Validate(value);
                if (!string.IsNullOrEmpty(error))
                {
                    return error;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Extra check that runs only when all attributes pass; by default it reports no error.
        /// </summary>
        protected internal virtual string ValidateExpr(string columnName)
        {
            return string.Empty;
        }

        /// <summary>
        /// Static and shared by all models, keyed by _page_model_id.
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public static ConcurrentDictionary<string, NotifyModel> _Caches = new ConcurrentDictionary<string, NotifyModel>();

        [Obsolete("后期将删除，请改在类中自己增加同名属性 public string GUID { get; set; }"), XmlIgnore]
        public virtual string GUID => _page_model_id;

        [XmlIgnore]
        public string _page_model_id
        {
            get => this.pageModelId;
            private set
            {
                if (!string.Equals(this.pageModelId, value, StringComparison.Ordinal))
                {
                    this.pageModelId = value;
                    RaisePropertyChanged("GUID");
                    RaisePropertyChanged("_page_model_id");
                }
            }
        }
    }
}
