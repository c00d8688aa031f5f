using System.Windows;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Returns resources from the apps Resource dictionary using dynamic resource binding e.g. GetResource("CloseWindowCommand").
    /// This is useful within View Models to allow external configuration or localisation.
    /// </summary>
    public class ResourceLocator
    {
        /// <summary>
        /// Null when no application exists, for example in a designer or unit test; GetResource
        /// then cannot be used.
        /// </summary>
        private readonly Application _application;

        /// <summary>
        /// Uses the running application, so lookups search whatever resource dictionaries it holds
        /// at call time.
        /// </summary>
        public ResourceLocator() : this(Application.Current)
        {
        }

        public ResourceLocator(Application application)
        {
            _application = application;
        }

        /// <summary>
        /// Virtual so a subclass can supply resources another way. TryFindResource returns null,
        /// not an exception, when the key is absent.
        /// </summary>
        public virtual object GetResource(object key)
        {
            return _application.TryFindResource(key);
        }
    }
}
