using System;

namespace JetBrains.Annotations
{
    /// <summary>
    /// Marks a method that raises PropertyChanged for the property named by its argument (a code
    /// analysis hint; it does nothing at run time).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
