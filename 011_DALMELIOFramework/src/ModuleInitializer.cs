/*
 * Turns a module description into a running module. It resolves the named module type through the
 * container, then calls OnInitialized with that container. Any failure is normalised into a
 * ModuleInitializeException, logged and rethrown. Type lookup and construction happen in
 * CreateModule, and error wrapping happens in HandleModuleInitializationError.
 */
using System;
using System.Globalization;
using DALMELIO.Framework.Properties;

namespace DALMELIO.Framework
{
    public class ModuleInitializer : IModuleInitializer
    {
        private readonly IContainerExtension _containerExtension;
        private readonly ILoggerFacade _loggerFacade;

        /// <summary>
        /// Both dependencies are required up front, because Initialize uses the container and the
        /// error path uses the logger.
        /// </summary>
        public ModuleInitializer(IContainerExtension containerExtension, ILoggerFacade loggerFacade)
        {
            if (containerExtension == null)
                throw new ArgumentNullException("containerExtension");

            _containerExtension = containerExtension;

            if (loggerFacade == null)
                throw new ArgumentNullException("loggerFacade");

            _loggerFacade = loggerFacade;
        }

        public void Initialize(IModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
                throw new ArgumentNullException("moduleInfo");

            IModule moduleInstance = null;
            try
            {
                // The instance is declared outside the try so the catch can tell how far it got.
                // If creation failed it is null and no assembly name is reported; if only
                // OnInitialized failed, the module's assembly name is included.
                moduleInstance = CreateModule(moduleInfo);

                if (moduleInstance != null)
                {
                    moduleInstance.OnInitialized(_containerExtension);
                }
            }
            catch (Exception ex)
            {
                HandleModuleInitializationError(
                    moduleInfo,
                    moduleInstance != null ? moduleInstance.GetType().Assembly.FullName : null,
                    ex);
            }
        }

        /// <summary>
        /// Always ends by throwing, so a failed module stops the caller unless an override changes
        /// this.
        /// </summary>
        public virtual void HandleModuleInitializationError(IModuleInfo moduleInfo, string assemblyName, Exception exception)
        {
            if (moduleInfo == null)
                throw new ArgumentNullException("moduleInfo");

            if (exception == null)
                throw new ArgumentNullException("exception");

            Exception moduleException;

            // An exception that is already a ModuleInitializeException, such as the one from
            // CreateModule, is passed through rather than wrapped a second time.
            if (exception is ModuleInitializeException)
            {
                moduleException = exception;
            }
            else
            {
                if (!string.IsNullOrEmpty(assemblyName))
                {
                    moduleException = new ModuleInitializeException(moduleInfo.ModuleName, assemblyName, exception.Message, exception);
                }
                else
                {
                    moduleException = new ModuleInitializeException(moduleInfo.ModuleName, exception.Message, exception);
                }
            }
            _loggerFacade.Error(moduleException.ToString());
            throw moduleException;
        }

        protected virtual IModule CreateModule(IModuleInfo moduleInfo)
        {
            if (moduleInfo == null)
                throw new ArgumentNullException("moduleInfo");

            return CreateModule(moduleInfo.ModuleType);
        }

        protected virtual IModule CreateModule(string typeName)
        {
            // This overload returns null instead of throwing when the type is not found. A name
            // that is not assembly-qualified is only searched in the calling assembly and
            // mscorlib.
            Type moduleType = Type.GetType(typeName);

            if (moduleType == null)
            {
                throw new ModuleInitializeException(string.Format(CultureInfo.CurrentCulture, Resources.FailedToGetType, typeName));
            }

            // The container extension must also implement IContainerProvider; if the cast fails,
            // Initialize wraps the resulting exception like any other.
            return (IModule)((IContainerProvider)_containerExtension).Resolve(moduleType);
        }
    }
}
