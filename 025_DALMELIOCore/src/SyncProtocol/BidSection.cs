namespace DALMELIO.Core.SyncProtocol
{
    /// <summary>A section (标段) of a tender file, as the sync protocol reads it.</summary>
    public class BidSection
    {
        public string Guid { get; set; }
        public string BidCode { get; set; }
        public string BidName { get; set; }
        public bool IsAllowUnite { get; set; }
        public string EvaluationName { get; set; }
    }
}
