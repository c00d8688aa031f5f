using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web.Services.Description;
using Microsoft.CSharp;

namespace DALMELIO.Extension.Ixsatia
{
    /// <summary>
    /// Calls a SOAP web service known only by its address: the service's WSDL (url?WSDL) is read, a client proxy is
    /// generated and compiled in memory (once per address), and the named method of the named class is invoked
    /// with the arguments in order. The reply object is returned as the proxy types give it.
    /// </summary>
    public static class WSHelper
    {
        private const string ProxyNamespace = "DALMELIO.Extension.Ixsatia.WebService.DynamicWebCalling";
        private static readonly ConcurrentDictionary<string, Assembly> proxies = new ConcurrentDictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

        public static object InvokeWebService(string url, string classname, string methodname, object[] args)
        {
            if (string.IsNullOrEmpty(url))
            {
                throw new ArgumentException("没有配置接口地址");
            }
            if (string.IsNullOrEmpty(classname))
            {
                classname = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath);
            }
            var assembly = proxies.GetOrAdd(url, BuildProxy);
            var type = assembly.GetType(ProxyNamespace + "." + classname, true, true);
            var client = Activator.CreateInstance(type);
            // The address the WSDL names may be another host; the configured one is used.
            type.GetProperty("Url")?.SetValue(client, url, null);
            var method = type.GetMethod(methodname);
            if (method == null)
            {
                throw new MissingMethodException(classname, methodname);
            }
            try
            {
                return method.Invoke(client, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                throw ex.InnerException;
            }
        }

        private static Assembly BuildProxy(string url)
        {
            ServiceDescription description;
            using (var wc = new WebClient())
            using (var stream = wc.OpenRead(url + "?WSDL"))
            {
                description = ServiceDescription.Read(stream);
            }
            // Reply types get properties (not bare fields), which data-bound grids list as columns.
            var importer = new ServiceDescriptionImporter { CodeGenerationOptions = System.Xml.Serialization.CodeGenerationOptions.GenerateProperties };
            importer.AddServiceDescription(description, "", "");
            var codeNamespace = new CodeNamespace(ProxyNamespace);
            var unit = new CodeCompileUnit();
            unit.Namespaces.Add(codeNamespace);
            importer.Import(codeNamespace, unit);

            var parameters = new CompilerParameters { GenerateExecutable = false, GenerateInMemory = true };
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.ReferencedAssemblies.Add("System.Xml.dll");
            parameters.ReferencedAssemblies.Add("System.Web.Services.dll");
            parameters.ReferencedAssemblies.Add("System.Data.dll");
            using (var provider = new CSharpCodeProvider())
            {
                var result = provider.CompileAssemblyFromDom(parameters, unit);
                if (result.Errors.HasErrors)
                {
                    var msg = new System.Text.StringBuilder();
                    foreach (CompilerError error in result.Errors)
                    {
                        msg.AppendLine(error.ErrorText);
                    }
                    throw new Exception(msg.ToString());
                }
                return result.CompiledAssembly;
            }
        }
    }
}
