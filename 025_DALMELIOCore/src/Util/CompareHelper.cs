/*
 * For any non-null src and dest, Compare returns a list holding exactly one CompareInfo, with
 * Type, Src, Dest and MSG all left null.
 */
using System;
using System.Collections.Generic;
namespace DALMELIO.Core.Util
{
    public static class CompareHelper
    {
        /// <summary>
        /// The record the result list holds: a type label, the two compared objects and a message.
        /// </summary>
        public class CompareInfo
        {
            public string Type { get; set; }

            public object Src { get; set; }

            public object Dest { get; set; }

            public string MSG { get; set; }


        }

        public static List<CompareInfo> Compare(List<object> src, List<object> dest, List<string> matchs, List<string> disPlays)
        {
            List<CompareInfo> result = new List<CompareInfo>();

            Dictionary<string, string> matchVals = new Dictionary<string, string>();

            foreach (var item in src)
            {
            }

            Dictionary<string, string> srcValues = new Dictionary<string, string>();

            foreach (var item in dest)
            {

            }

            var info = new CompareInfo();
            result.Add(info);
            return result;
        }
    }
}
