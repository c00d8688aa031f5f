/*
 * Holds one catalog entry: a title, its catalog level and the page where that title actually
 * appears.
 */
namespace DALMELIO.Framework
{
    public class CatalogInfo
    {
        public string title { get; set; }

        /// <summary>
        ///     目录级别
        /// </summary>
        public int grade { get; set; }

        /// <summary>
        ///     标题实际页码
        /// </summary>
        public int pageNumber { get; set; }
    }
}
