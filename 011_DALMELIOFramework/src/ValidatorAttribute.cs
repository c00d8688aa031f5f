using System;

namespace DALMELIO.Framework
{
    /// <summary>
    /// Base of the validation attributes: NotifyModel runs them by ascending Order and shows the first message. Validate
    /// returns an empty string when the value passes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public abstract class ValidatorAttribute : Attribute
    {
        /// <summary>
        /// Position among the validators of one member; lower runs first.
        /// </summary>
        public virtual int Order { get { return 0; } }

        /// <summary>
        /// Message shown instead of the validator's own text.
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// Name of the item checked (a column or field title), for lists of errors.
        /// </summary>
        public string ItemName { get; set; }

        public abstract string Validate(object value);
    }
}
