/*
 * Produces new random GUIDs as strings: GetGuid uses the hyphenated 36-character form, GetGuidN
 * the plain hex form, and each returns an empty string if generation throws.
 */
using System;

namespace DALMELIO.Core.Util
{
    /// <summary>
    /// 生成GUID
    /// </summary>
    public class GuidHepler
    {
        /// <summary>
        /// 获取36位GUID
        /// </summary>
        public static string GetGuid()
        {
            string CODE = string.Empty;
            try
            {
                Guid NewGuid = new Guid();
                NewGuid = Guid.NewGuid();
                CODE = NewGuid.ToString();
            }
            catch (Exception)
            {
                CODE = string.Empty;
            }
            return CODE;
        }

        /// <summary>
        /// 获取32位GUID
        /// </summary>
        public static string GetGuidN()
        {
            string CODE = string.Empty;
            try
            {
                Guid NewGuid = new Guid();
                NewGuid = Guid.NewGuid();
                // The "N" format drops the four hyphens, leaving 32 lowercase hex digits.
                CODE = NewGuid.ToString("N");
            }
            catch (Exception)
            {
                CODE = string.Empty;
            }
            return CODE;
        }
    }
}
