/*
 * Abstract Razor template base that gives each template instance its own Pager; Engine registers
 * it as the base template type.
 */
using RazorEngine.Configuration;
using RazorEngine.Templating;

namespace DALMELIO.Framework
{
    // 自定义视图模板基类
    public abstract class CustomTemplateBase<T> : TemplateBase<T>
    {
        public CustomTemplateBase()
        {
            Pager = new Pager(); 
        }
        public Pager Pager { get; set; }
    }
}
