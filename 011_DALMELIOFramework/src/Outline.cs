/*
 * Builds a tree of outline entries, each with a title, page, position, target file and child
 * items; FilesCount walks the tree and counts the target files that exist on disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DALMELIO.Framework
{
    public class Outline
    {
        private Outline _parent;

        public string title { get; set; }

        public int page { get; set; }

        public int x { get; set; }

        public int y { get; set; }

        public string dest { get; set; }

        public bool readOnly { get; set; }

        public string target { get; set; }

        public List<Outline> items { get; set; }

        public Outline Parent
        {
            get => _parent;
            set => _parent = value;
        }

        public bool isLoadBookMark { get; set; }

        /// <summary>
        /// Counts this node and all its descendants whose target exists: a root with no target and
        /// two children, only one pointing to an existing file, yields 1. Null items count as no
        /// children.
        /// </summary>
        public int FilesCount()
        {
            var num = 0;
            if (items != null)
                num += items.Sum(p => p.FilesCount());
            if (!string.IsNullOrEmpty(target) && File.Exists(target))
                num++;
            return num;
        }
    }
}
