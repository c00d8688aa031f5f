// Replacement for Hprose (server side): the table of published methods, looked up by name
// (case-insensitive) and argument count; a later entry of the same name and count replaces an earlier one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Hprose.RPC;
using Newtonsoft.Json.Linq;

namespace HproseRPC
{
    public class MethodTable
    {
        sealed class Entry
        {
            public object Target;
            public MethodInfo Method;
        }

        readonly Dictionary<string, List<Entry>> entries = new Dictionary<string, List<Entry>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Publishes the public instance methods of obj's class and of the interfaces it implements.</summary>
        public void Add(object obj)
        {
            var type = obj.GetType();
            foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.DeclaringType != typeof(object) && !m.IsGenericMethodDefinition))
                Add(m.Name, obj, m);
            foreach (var iface in type.GetInterfaces())
                foreach (var m in iface.GetMethods())
                    Add(m.Name, obj, m);
        }

        public void Add(string name, Delegate func)
        {
            Add(name, func.Target, func.Method);
        }

        void Add(string name, object target, MethodInfo method)
        {
            lock (entries)
            {
                if (!entries.TryGetValue(name, out var list)) entries[name] = list = new List<Entry>();
                var count = method.GetParameters().Length;
                list.RemoveAll(e => e.Method.GetParameters().Length == count);
                list.Add(new Entry { Target = target, Method = method });
            }
        }

        /// <summary>Calls the method; the exception the method throws comes out unwrapped.</summary>
        public object Invoke(string name, JArray args, out Type resultType)
        {
            Entry entry;
            lock (entries)
            {
                if (!entries.TryGetValue(name, out var list))
                    throw new MissingMethodException("Can't find this method " + name + "().");
                entry = list.FirstOrDefault(e => e.Method.GetParameters().Length == args.Count)
                    ?? list.FirstOrDefault(e => e.Method.GetParameters().Length > args.Count && e.Method.GetParameters().Skip(args.Count).All(p => p.IsOptional));
                if (entry == null)
                    throw new MissingMethodException("Can't find this method " + name + "() with " + args.Count + " arguments.");
            }
            var parameters = entry.Method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
                values[i] = i < args.Count ? Wire.FromToken(args[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
            try
            {
                var result = entry.Method.Invoke(entry.Target, values);
                resultType = result?.GetType() ?? entry.Method.ReturnType;
                return result;
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
