namespace DALMELIO.Core.Controls.GridExtra
{
    /// <summary>The three widths where a responsive grid changes size class.</summary>
    public class BreakPoints
    {
        public int XS_SM { get; set; }
        public int SM_MD { get; set; }
        public int MD_LG { get; set; }
    }
}
