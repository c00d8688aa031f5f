// Replacement for RazorEngine: the members the project calls. A template is parsed by System.Web.Razor
// (Microsoft.AspNet.Razor 3.2.6) into a class derived from the configured base template, compiled with CodeDom
// against the loaded assemblies, cached under its key, and run against the model (dynamic when no model type is
// given). Written values have their markup characters escaped unless wrapped by Raw().
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Razor;
using System.Web.Razor.Generator;
using Microsoft.CSharp;
using RazorEngine.Compilation;
using RazorEngine.Compilation.ReferenceResolver;
using RazorEngine.Configuration;
using RazorEngine.Text;

namespace RazorEngine.Text
{
    public interface IEncodedString
    {
        string ToEncodedString();
    }

    public class RawString : IEncodedString
    {
        private readonly string value;
        public RawString(string value) { this.value = value; }
        public string ToEncodedString() => value ?? string.Empty;
        public override string ToString() => ToEncodedString();
    }
}

namespace RazorEngine.Compilation
{
    public class TypeContext
    {
        public Type TemplateType { get; internal set; }
        public Type ModelType { get; internal set; }
        public string ClassName { get; internal set; }
    }

    public class CompilerReference
    {
        public string Location { get; private set; }
        public static CompilerReference From(Assembly assembly) => new CompilerReference { Location = assembly.Location };
        public static CompilerReference From(string file) => new CompilerReference { Location = file };
    }
}

namespace RazorEngine.Compilation.ReferenceResolver
{
    public interface IReferenceResolver
    {
        IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null);
    }

    /// <summary>References every assembly loaded in the current AppDomain that has a file.</summary>
    public class UseCurrentAssembliesReferenceResolver : IReferenceResolver
    {
        public IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(SafeLocation(a)))
                .GroupBy(a => a.GetName().Name).Select(g => g.First())
                .Select(CompilerReference.From);
            return includeAssemblies == null ? loaded : loaded.Concat(includeAssemblies);
        }

        private static string SafeLocation(Assembly a)
        {
            try { return a.Location; } catch { return null; }
        }
    }
}

namespace RazorEngine.Configuration
{
    public class TemplateServiceConfiguration
    {
        public Type BaseTemplateType { get; set; } = typeof(Templating.TemplateBase<>);
        public bool Debug { get; set; }
        public IReferenceResolver ReferenceResolver { get; set; } = new UseCurrentAssembliesReferenceResolver();
    }
}

namespace RazorEngine.Templating
{
    public interface ITemplate
    {
        void SetModel(object model);
        void Run(TextWriter writer);
    }

    public abstract class TemplateBase<T> : ITemplate
    {
        private TextWriter output;

        public T Model { get; set; }

        protected TemplateBase() { }

        public virtual void Execute() { }

        void ITemplate.SetModel(object model) { Model = (T)model; }

        void ITemplate.Run(TextWriter writer)
        {
            output = writer;
            Execute();
        }

        public IEncodedString Raw(object value) => new RawString(value?.ToString());

        public virtual void Write(object value) => WriteTo(output, value);

        public virtual void WriteLiteral(string literal) => WriteLiteralTo(output, literal);

        public virtual void WriteTo(TextWriter writer, object value)
        {
            if (value == null) return;
            var encoded = value as IEncodedString;
            writer.Write(encoded != null ? encoded.ToEncodedString() : Encode(value.ToString()));
        }

        /// <summary>Escapes the markup characters (&amp; &lt; &gt; " '); other characters are written as they are.</summary>
        static string Encode(string text)
        {
            var sb = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '"': sb.Append("&quot;"); break;
                    case '\'': sb.Append("&#39;"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        public virtual void WriteLiteralTo(TextWriter writer, string literal)
        {
            if (literal != null) writer.Write(literal);
        }

        /// <summary>
        /// Razor writes an attribute holding code as prefix, values and suffix; each value is a tuple of
        /// (prefix, position), (value, position) and whether the value is a literal.
        /// </summary>
        public virtual void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params object[] values)
        {
            WriteAttributeTo(output, name, prefix, suffix, values);
        }

        public virtual void WriteAttributeTo(TextWriter writer, string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params object[] values)
        {
            writer.Write(prefix.Item1);
            foreach (dynamic item in values)
            {
                writer.Write((string)item.Item1.Item1);
                object value = item.Item2.Item1;
                if ((bool)item.Item3) WriteLiteralTo(writer, value?.ToString());
                else WriteTo(writer, value);
            }
            writer.Write(suffix.Item1);
        }

        public virtual void DefineSection(string name, Action action) { }
    }

    public interface IRazorEngineService
    {
        string RunCompile(string templateSource, string name, Type modelType = null, object model = null);
    }

    public static class RazorEngineService
    {
        public static IRazorEngineService Create(TemplateServiceConfiguration config) => new Service(config);
        public static IRazorEngineService Create() => new Service(new TemplateServiceConfiguration());

        private class Service : IRazorEngineService
        {
            private readonly TemplateServiceConfiguration config;
            private readonly ConcurrentDictionary<string, Type> cache = new ConcurrentDictionary<string, Type>();
            private int counter;

            public Service(TemplateServiceConfiguration config) { this.config = config; }

            public string RunCompile(string templateSource, string name, Type modelType = null, object model = null)
            {
                var type = cache.GetOrAdd(name + "|" + (modelType?.FullName ?? "dynamic"), _ => Compile(templateSource, modelType));
                var template = (ITemplate)Activator.CreateInstance(type);
                template.SetModel(model);
                using (var writer = new StringWriter())
                {
                    template.Run(writer);
                    return writer.ToString();
                }
            }

            private static string CSharpName(Type type)
            {
                var name = (type.FullName ?? type.Name).Replace('+', '.');
                if (!type.IsGenericType) return name;
                name = name.Substring(0, name.IndexOf('`'));
                return name + "<" + string.Join(",", type.GetGenericArguments().Select(CSharpName)) + ">";
            }

            private Type Compile(string templateSource, Type modelType)
            {
                var className = "Template_" + System.Threading.Interlocked.Increment(ref counter) + "_" + Guid.NewGuid().ToString("N");
                var baseType = config.BaseTemplateType ?? typeof(TemplateBase<>);
                var modelName = modelType == null ? "dynamic" : CSharpName(modelType);
                var baseName = baseType.IsGenericTypeDefinition
                    ? CSharpName(baseType).Split('`')[0].Split('<')[0] + "<" + modelName + ">"
                    : CSharpName(baseType);

                var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
                {
                    DefaultBaseClass = baseName,
                    DefaultClassName = className,
                    DefaultNamespace = "RazorEngine.Dynamic",
                    GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral", "WriteTo", "WriteLiteralTo", typeof(TemplateBase<>).Namespace + ".TemplateWriter", "DefineSection")
                };
                foreach (var ns in new[] { "System", "System.Collections.Generic", "System.Linq" }) host.NamespaceImports.Add(ns);

                GeneratorResults generated;
                using (var reader = new StringReader(templateSource))
                {
                    generated = new RazorTemplateEngine(host).GenerateCode(reader);
                }
                if (!generated.Success)
                {
                    throw new InvalidOperationException("模板解析失败: " + string.Join("; ", generated.ParserErrors.Select(e => e.ToString())));
                }

                var context = new TypeContext { TemplateType = baseType, ModelType = modelType, ClassName = className };
                var references = (config.ReferenceResolver ?? new UseCurrentAssembliesReferenceResolver()).GetReferences(context)
                    .Select(r => r.Location).Where(l => !string.IsNullOrEmpty(l))
                    .Concat(new[] { typeof(TemplateBase<>).Assembly.Location, typeof(Microsoft.CSharp.RuntimeBinder.Binder).Assembly.Location, typeof(System.Runtime.CompilerServices.DynamicAttribute).Assembly.Location })
                    .GroupBy(l => Path.GetFileName(l), StringComparer.OrdinalIgnoreCase).Select(g => g.First())
                    .ToArray();

                var parameters = new CompilerParameters(references) { GenerateInMemory = true, IncludeDebugInformation = config.Debug };
                using (var provider = new CSharpCodeProvider())
                {
                    var results = provider.CompileAssemblyFromDom(parameters, generated.GeneratedCode);
                    var errors = results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).ToList();
                    if (errors.Count > 0)
                    {
                        throw new InvalidOperationException("模板编译失败: " + string.Join("; ", errors.Select(e => e.ErrorText)));
                    }
                    return results.CompiledAssembly.GetType(host.DefaultNamespace + "." + className, true);
                }
            }
        }
    }
}
