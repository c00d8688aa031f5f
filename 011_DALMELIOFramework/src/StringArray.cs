/*
 * Splits semicolon-separated text into strings or into floats.
 */
using System;

namespace DALMELIO.Framework
{
    public static class StringArray
    {
        public static string[] GetParameters(string inParam)
        {
            return inParam.Split(';');
        }

        public static float[] GetWidths(string widths)
        {
            string[] strings = widths.Split(';');
            int size= strings.Length;
            float[] floats = new float[size];
            for (int i = 0; i < size; i++)
                floats[i] = float.Parse(strings[i]);            
            return floats;
        }
    }
}
