/*
 * Holds one entry of an update file list: a path, a version string and a size, which XmlSerializer
 * maps to the XML attributes path, lastver and size. The empty constructor lets XmlSerializer
 * create instances.
 */
namespace DALMELIO.Core.AutoUpdateHelper
{
    using System.Xml.Serialization;

    public class LocalFile
    {
        private int size;
        private bool needRestart;

        public LocalFile(string path, string ver, int size, bool needRestart)
        {
            this.path = path;
            this.lastver = ver;
            this.size = size;
            this.needRestart = needRestart;
        }

        public LocalFile()
        {
        }

        [XmlAttribute("path")]
        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        [XmlAttribute("lastver")]
        public string LastVer
        {
            get { return lastver; }
            set { lastver = value; }
        }

        [XmlAttribute("size")]
        public int Size
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// Both start empty, so an element without the attribute leaves the property as an empty
        /// string rather than null.
        /// </summary>
        string path = "";
        string lastver = "";
    }
}
