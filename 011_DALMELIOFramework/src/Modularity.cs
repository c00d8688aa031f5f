using System;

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
    }

    public class ModuleInfo : IModuleInfo
    {
        public string ModuleName { get; set; }
        public string ModuleType { get; set; }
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
        public ModuleInitializeException(string message) : base(message) { }
        public ModuleInitializeException(string moduleName, string message, Exception innerException)
            : base(moduleName, string.Format("初始化模块[{0}]失败：{1}", moduleName, message), innerException) { }
        public ModuleInitializeException(string moduleName, string moduleAssembly, string message, Exception innerException)
            : base(moduleName, string.Format("初始化模块[{0}]({1})失败：{2}", moduleName, moduleAssembly, message), innerException) { }
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
    }

    public class ModuleDownloadProgressChangedEventArgs : EventArgs
    {
    }
}
