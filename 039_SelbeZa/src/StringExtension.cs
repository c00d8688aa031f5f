namespace System
{
    /// <summary>
    /// ToSafeString as in 011/025's TypeExtension (SelbeZa references neither): null gives "".
    /// </summary>
    internal static class StringExtension
    {
        public static string ToSafeString(this object obj)
        {
            return obj == null ? string.Empty : obj.ToString();
        }
    }
}
