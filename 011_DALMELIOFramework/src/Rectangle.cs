/*
 * Mutable value type holding four integer edges: left, top, right, bottom.
 */
namespace DALMELIO.Framework
{
    public struct Rectangle
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
