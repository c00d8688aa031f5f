/*
 * Attribute for properties and fields, repeatable on one member, whose constructor stores a single
 * property name in PropertyName.
 */
using System;
namespace DALMELIO.Framework
{
    [AttributeUsage(
        AttributeTargets.Property | AttributeTargets.Field,
        AllowMultiple = true)]
    public class AlsoValidateForAttribute : Attribute
    {
        public string PropertyName { get; set; }
        public AlsoValidateForAttribute(string property)
        {
            PropertyName = property;
        }
    }
}
