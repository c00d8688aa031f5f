// Replacement for RazorEngine: the members the project calls. A template is parsed by System.Web.Razor
// (Microsoft.AspNet.Razor 3.2.6) into a class derived from the configured base template, compiled with CodeDom
// against the loaded assemblies, cached under its key, and run against the model (dynamic: the project gives no
// model type). Written values have their markup characters escaped unless wrapped by Raw().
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
    /// <summary>Handed through to the reference resolver; the project's resolver reads nothing from it.</summary>
    public class TypeContext { }

    public class CompilerReference
    {
        public string Location { get; private set; }
        public static CompilerReference From(Assembly assembly) => new CompilerReference { Location = assembly.Location };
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

        public virtual void Execute() { }

        void ITemplate.SetModel(object model) { Model = (T)model; }

        void ITemplate.Run(TextWriter writer)
        {
            output = writer;
            Execute();
        }

        public IEncodedString Raw(object value) => new RawString(value?.ToString());

        public void Write(object value)
        {
            if (value == null) return;
            var encoded = value as IEncodedString;
            output.Write(encoded != null ? encoded.ToEncodedString() : Encode(value.ToString()));
        }

        public void WriteLiteral(string literal) => output.Write(literal);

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

        /// <summary>
        /// Razor writes an attribute holding code as prefix, values and suffix; each value is a tuple of
        /// (prefix, position), (value, position) and whether the value is a literal.
        /// </summary>
        public void WriteAttribute(string name, Tuple<string, int> prefix, Tuple<string, int> suffix, params object[] values)
        {
            output.Write(prefix.Item1);
            foreach (dynamic item in values)
            {
                output.Write((string)item.Item1.Item1);
                object value = item.Item2.Item1;
                if ((bool)item.Item3) WriteLiteral(value?.ToString());
                else Write(value);
            }
            output.Write(suffix.Item1);
        }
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

            public Service(TemplateServiceConfiguration config) { this.config = config; }

            public string RunCompile(string templateSource, string name, Type modelType = null, object model = null)
            {
                var type = cache.GetOrAdd(name, _ => Compile(templateSource));
                var template = (ITemplate)Activator.CreateInstance(type);
                template.SetModel(model);
                using (var writer = new StringWriter())
                {
                    template.Run(writer);
                    return writer.ToString();
                }
            }

            private Type Compile(string templateSource)
            {
                var className = "Template_" + Guid.NewGuid().ToString("N");
                var baseName = config.BaseTemplateType.FullName;
                baseName = baseName.Substring(0, baseName.IndexOf('`')) + "<dynamic>";

                var host = new RazorEngineHost(new CSharpRazorCodeLanguage())
                {
                    DefaultBaseClass = baseName,
                    DefaultClassName = className,
                    DefaultNamespace = "RazorEngine.Dynamic",
                    GeneratedClassContext = new GeneratedClassContext("Execute", "Write", "WriteLiteral")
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

                var references = config.ReferenceResolver.GetReferences(new TypeContext())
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
