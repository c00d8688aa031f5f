/*
 * Holds one process-wide RazorEngine service, created on first use with CustomTemplateBase<> as
 * the template base, debug mode taken from ServiceManager.IsDebug and a reference resolver that
 * adds System.Runtime. RunCompile hands template text, its cache key and a model to that service;
 * RazorEngineHelper.RunCompile builds both the text and the key.
 */
using RazorEngine.Compilation;
using RazorEngine.Compilation.ReferenceResolver;
using RazorEngine.Configuration;
using RazorEngine.Templating;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;

namespace DALMELIO.Framework
{
    public static class Engine
    {
        static IRazorEngineService _service;
        static object _syncLock = new object();

        static IRazorEngineService Razor
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the service exists,
                // and the inner test stops two threads that both saw null from creating two
                // services.
                if (_service == null)
                {
                    lock (_syncLock)
                    {
                        if (_service == null)
                        {
                            var config = new TemplateServiceConfiguration();
                            config.BaseTemplateType = typeof(CustomTemplateBase<>);
                            config.Debug = ServiceManager.IsDebug;
                            config.ReferenceResolver = new SystemRuntimeResolver();
                            _service = RazorEngineService.Create(config);
                        }
                    }
                }
                return _service;
            }
            set
            {
                _service = value;
            }
        }
         
        public static string RunCompile(string content, string templateKey, object model = null)
        {
            return Razor.RunCompile(content, templateKey, null, model);
        }

        // https://github.com/Antaris/RazorEngine System.Runtime 问题
        // dotnet bug：https://github.com/dotnet/corefx/issues/1365
        private class SystemRuntimeResolver : IReferenceResolver
        {
            static readonly IReferenceResolver _resolver = new UseCurrentAssembliesReferenceResolver();
            /// <summary>
            /// Loaded when the class is first used; if the load fails, the type initializer throws
            /// TypeInitializationException and no template compiles.
            /// </summary>
            static readonly Assembly _systemRuntime = Assembly.Load("System.Runtime, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");

            public IEnumerable<CompilerReference> GetReferences(TypeContext context, IEnumerable<CompilerReference> includeAssemblies = null)
            {
                // Trace: with includeAssemblies null the inner resolver gets only System.Runtime;
                // otherwise System.Runtime is appended to the given list.
                return _resolver.GetReferences(context, (includeAssemblies == null ? null : includeAssemblies.Concat(new[] { CompilerReference.From(_systemRuntime) })) ?? new[] { CompilerReference.From(_systemRuntime) });
            }
        }
    }
}
