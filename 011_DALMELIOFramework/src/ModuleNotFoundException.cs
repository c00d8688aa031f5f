/*
 * Reports a missing module, with five constructors that forward their message, module name and
 * inner exception unchanged to the matching ModularityException overloads.
 */
using System;

namespace DALMELIO.Framework
{
    /// <summary>
    /// 作用：模块没有找到的异常
    /// </summary>
    public class ModuleNotFoundException : ModularityException
    {
        public ModuleNotFoundException()
            : base()
        { }

        public ModuleNotFoundException(string message)
            : base(message)
        { }

        public ModuleNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Note that the two-string overload takes the module name first and the message second.
        /// </summary>
        public ModuleNotFoundException(string moduleName, string message)
            : base(moduleName, message)
        { }

        public ModuleNotFoundException(string moduleName, string message, Exception innerException)
            : base(moduleName, message, innerException)
        { }
    }
}
