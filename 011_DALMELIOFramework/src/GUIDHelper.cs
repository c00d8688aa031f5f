/*
 * Returns a new random GUID as text, either in the 36-character hyphenated form or as 32 hex
 * digits without hyphens.
 */
using System;

namespace DALMELIO.Framework
{
    public class GuidHelper
    {
        public static string GetGuid()
        {
            string strGuid = string.Empty;
            Guid guid;
            guid = Guid.NewGuid();
            strGuid = guid.ToString();
            return strGuid;
        }

        public static string GetGuidN()
        {
            string strGuid = string.Empty;
            Guid guid;
            guid = Guid.NewGuid();
            strGuid = guid.ToString("N");//为不加“-”的32位GUID
            return strGuid;
        }
    }
}
