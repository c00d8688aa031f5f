/*
 * Formats its four integers into a fixed sentence, e.g. (1, 2, 10, 5) gives "themeNum is 1,
 * pageNum is 2, pageSize is 10, pageCount is 5".
 */
namespace DALMELIO.Framework
{
    public class Pager
    {
        public string GetContent(int themeNum, int pageNum, int pageSize, int pageCount)
        {
            string str = "themeNum is {0}, pageNum is {1}, pageSize is {2}, pageCount is {3}";
            return string.Format(str, themeNum, pageNum, pageSize, pageCount);
        }
    }
}
