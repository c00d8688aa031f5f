using System;
using System.Linq;
using System.Reflection;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Finds the view of a page model by name: XxxModel -> Xxx (e.g. SystemSettingPageModel -> SystemSettingPage), else
    /// XxxPageModel -> Xxx (RobotBrowserPageModel -> RobotBrowser); first in the model's namespace and assembly, then by
    /// simple name in the model's assembly, then in the loaded assemblies. Creates the view and binds it.
    /// </summary>
    public static class ViewLocationProvider
    {
        public static object AutoWireViewModelChanged(PageModelBase viewModel, Action<object, PageModelBase> bind)
        {
            var viewType = FindViewType(viewModel.GetType());
            if (viewType == null) return null;
            var view = Activator.CreateInstance(viewType);
            bind(view, viewModel);
            return view;
        }

        static Type FindViewType(Type modelType)
        {
            var names = new[] { modelType.Name.TrimEnd("Model"), modelType.Name.TrimEnd("PageModel") }
                .Where(n => !string.IsNullOrEmpty(n) && n != modelType.Name).Distinct().ToList();
            foreach (var name in names)
            {
                var type = modelType.Assembly.GetType(modelType.Namespace + "." + name);
                if (IsView(type)) return type;
            }
            var assemblies = new[] { modelType.Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a != modelType.Assembly));
            foreach (var name in names)
            {
                foreach (var assembly in assemblies)
                {
                    Type[] types;
                    try { types = assembly.GetTypes(); }
                    catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                    catch { continue; }
                    var type = types.FirstOrDefault(t => t.Name == name && IsView(t));
                    if (type != null) return type;
                }
            }
            return null;
        }

        static bool IsView(Type type)
        {
            return type != null && !type.IsAbstract && !typeof(PageModelBase).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null;
        }
    }
}
