namespace System
{
    /// <summary>Argument checks used by TypeExtension.</summary>
    internal static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            // The exception carries name as its parameter name.
            if (value == null)
                throw new ArgumentNullException(name);
        }
    }

    /// <summary>Shared values used by TypeExtension.</summary>
    internal static class Constants
    {
        /// <summary>
        /// A zero-length array, so one shared instance serves every caller.
        /// </summary>
        public static readonly object[] EmptyObjectArray = new object[0];
        public static readonly Type ObjectType = typeof(object);
        /// <summary>
        /// This is the open generic definition, for comparing against a type's
        /// GetGenericTypeDefinition.
        /// </summary>
        public static readonly Type NullableType = typeof(Nullable<>);
    }
}
