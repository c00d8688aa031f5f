namespace DALMELIO.ViewModels
{
    /// <summary>
    /// The template a project is made from: region, industry, profession (and second industry).
    /// </summary>
    public class Template
    {
        public Template(string region, string industry, string profession, string industry2)
        {
            Region = region;
            Industry = industry;
            Profession = profession;
            Industry2 = industry2;
        }

        public string Region { get; set; }
        public string Industry { get; set; }
        public string Profession { get; set; }
        public string Industry2 { get; set; }

        public string TemplateName
        {
            get { return Region + "/" + Industry + "/" + Industry2 + Profession; }
        }
    }
}
