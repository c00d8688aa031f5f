namespace DALMELIO.Extension.Ixsatia.Command
{
    /// <summary>
    /// 选择的CA方式: the CA kind chosen for the bid (a SelectCA.CA方式类型 name), which SyncData writes into the
    /// bidder's basic information; empty until one is chosen.
    /// </summary>
    public static class CATypeClass
    {
        public static string 选择的CA方式 { get; set; } = string.Empty;
    }
}
