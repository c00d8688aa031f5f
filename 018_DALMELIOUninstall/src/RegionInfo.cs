/*
 * Shapes deserialized from each module's JSON. RootViewModel builds its package tree from the 地区,
 * 行业, optional 子行业 and 专业 nodes.
 */
namespace DALMELIO.Uninstall
{
    /// <summary>
    /// 地区、行业、子行业、专业，节点，图标
    /// </summary>
    public class RegionInfo
    {
        public RNode 地区 { get; set; }

        public RNode 行业 { get; set; }
        public RNode 子行业 { get; set; }
        public RNode 专业 { get; set; }
    }

    public class RNode
    {
        public string 名称 { get; set; }
        public string 显示名 { get; set; }
        public string 图标 { get; set; }
        public int 顺序 { get; set; }
        public bool 启用 { get; set; } = true;
    }
}
