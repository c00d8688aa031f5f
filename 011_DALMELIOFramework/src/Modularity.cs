using System;
using System.Collections.ObjectModel;

namespace DALMELIO.Framework
{
    // The module-catalog contracts in Interfaces.cs and ModuleInitializer/ModuleNotFoundException name these module
    // types (their Prism shapes, reduced to the members used).

    public interface IModuleCatalogItem
    {
    }

    public interface IModuleInfo : IModuleCatalogItem
    {
        string ModuleName { get; set; }
        string ModuleType { get; set; }
        Collection<string> DependsOn { get; }
        InitializationMode InitializationMode { get; set; }
        ModuleState State { get; set; }
        string Ref { get; set; }
    }

    public class ModuleInfo : IModuleInfo
    {
        public ModuleInfo() { }

        public ModuleInfo(string name, string type, params string[] dependsOn)
        {
            ModuleName = name;
            ModuleType = type;
            foreach (var d in dependsOn ?? new string[0]) DependsOn.Add(d);
        }

        public string ModuleName { get; set; }
        public string ModuleType { get; set; }
        public Collection<string> DependsOn { get; } = new Collection<string>();
        public InitializationMode InitializationMode { get; set; }
        public ModuleState State { get; set; }
        public string Ref { get; set; }
    }

    public class ModularityException : Exception
    {
        public ModularityException() { }
        public ModularityException(string message) : base(message) { }
        public ModularityException(string message, Exception innerException) : base(message, innerException) { }
        public ModularityException(string moduleName, string message) : this(moduleName, message, null) { }
        public ModularityException(string moduleName, string message, Exception innerException) : base(message, innerException)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; set; }
    }

    public class ModuleInitializeException : ModularityException
    {
        public ModuleInitializeException() { }
        public ModuleInitializeException(string message) : base(message) { }
        public ModuleInitializeException(string message, Exception innerException) : base(message, innerException) { }
        public ModuleInitializeException(string moduleName, string message, Exception innerException)
            : base(moduleName, string.Format("初始化模块[{0}]失败：{1}", moduleName, message), innerException) { }
        public ModuleInitializeException(string moduleName, string moduleAssembly, string message, Exception innerException)
            : base(moduleName, string.Format("初始化模块[{0}]({1})失败：{2}", moduleName, moduleAssembly, message), innerException) { }
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(IModuleInfo moduleInfo, Exception error)
        {
            ModuleInfo = moduleInfo;
            Error = error;
        }

        public IModuleInfo ModuleInfo { get; }
        public Exception Error { get; }
        public bool IsErrorHandled { get; set; }
    }

    public class ModuleDownloadProgressChangedEventArgs : EventArgs
    {
        public ModuleDownloadProgressChangedEventArgs(IModuleInfo moduleInfo, long bytesReceived, long totalBytesToReceive)
        {
            ModuleInfo = moduleInfo;
            BytesReceived = bytesReceived;
            TotalBytesToReceive = totalBytesToReceive;
        }

        public IModuleInfo ModuleInfo { get; }
        public long BytesReceived { get; }
        public long TotalBytesToReceive { get; }
    }
}
