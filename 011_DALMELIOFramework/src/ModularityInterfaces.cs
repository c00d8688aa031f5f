/*
 * Contracts for a container-based module system. Registration (IContainerRegistry) and lookup
 * (IContainerProvider) are separate roles that IContainerExtension joins. OnInitialized hands
 * modules only the provider, so through that parameter they can resolve but not register. Catalogs
 * describe modules as ModuleInfo, the manager loads them by name, and the type loader reports
 * progress and completion through events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DALMELIO.Framework
{
    public interface IAssemblyResolver
    {
        void LoadAssemblyFrom(string assemblyFilePath);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
    }

    /// <summary>
    /// Register has a named overload, matching the named Resolve(Type, string) on
    /// IContainerProvider.
    /// </summary>
    public interface IContainerRegistry
    {
        void RegisterInstance(Type type, object instance);
        void RegisterSingleton(Type from, Type to);
        void Register(Type from, Type to);
        void Register(Type from, Type to, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry
    {
        bool SupportsModules { get; }
        void FinalizeExtension();
        object ResolveViewModelForView(object view, Type viewModelType);
    }

    /// <summary>
    /// Adds an Instance of the container type TContainer beside the untyped members.
    /// </summary>
    public interface IContainerExtension<TContainer> : IContainerExtension, IContainerProvider, IContainerRegistry
    {
        TContainer Instance { get; }
    }

    public interface IModule
    {
        void OnInitialized(IContainerProvider containerProvider);
    }

    /// <summary>
    /// Catalog members take the ModuleInfo class, while IModuleInitializer takes the IModuleInfo
    /// interface.
    /// </summary>
    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }
        IEnumerable<ModuleInfo> GetDependentModules(ModuleInfo moduleInfo);
        IEnumerable<ModuleInfo> CompleteListWithDependencies(IEnumerable<ModuleInfo> modules);
        void Initialize();
        IModuleCatalog AddModule(ModuleInfo moduleInfo);
    }

    public interface IModuleGroupsCatalog
    {
        Collection<IModuleCatalogItem> Items { get; }
    }

    /// <summary>
    /// A group is both a catalog item and a list of IModuleInfo, in generic and non-generic form,
    /// with one InitializationMode and Ref for the group.
    /// </summary>
    public interface IModuleInfoGroup : IModuleCatalogItem, IList<IModuleInfo>, IList
    {
        InitializationMode InitializationMode { get; set; }
        string Ref { get; set; }
    }

    public interface IModuleInitializer
    {
        void Initialize(IModuleInfo moduleInfo);
    }

    public interface IModuleManager
    {
        void Run();
        void LoadModule(string moduleName);
        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;
    }

    /// <summary>
    /// CanLoadModuleType says whether this loader handles a ModuleInfo. LoadModuleType returns
    /// nothing, so progress and completion arrive only through the two events.
    /// </summary>
    public interface IModuleTypeLoader
    {
        bool CanLoadModuleType(ModuleInfo moduleInfo);
        void LoadModuleType(ModuleInfo moduleInfo);
        event EventHandler<ModuleDownloadProgressChangedEventArgs> ModuleDownloadProgressChanged;
        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;
    }
}
