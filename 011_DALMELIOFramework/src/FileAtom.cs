/*
 * Wraps file steps for the rest of the program: deleting a folder tree, checking that a file
 * exists, and copying one file or a list of pairs through GFileHelper.
 */
using System.Collections.Generic;
using System.IO;

namespace DALMELIO.Framework
{
    public class FileAtom
    {
        public void FolderDelete(string path)
        {
            // A null, empty or missing path is ignored; otherwise the folder and everything under
            // it is removed.
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                Directory.Delete(path, true);
        }

        public void FileCopy(string source, string dest)
        {
            GFileHelper.FileCopy(source, dest, 5);
        }

        public void FileCopyWithOneExistExt(string source, string dest, params string[] exts)
        {
            GFileHelper.FileCopyWithOneExistExt(source, dest, exts);
        }

        public bool IsExists(string file)
        {
            return File.Exists(file);
        }

        /// <summary>
        /// Copies the pairs one by one in list order, passing the same 5 to GFileHelper.FileCopy as
        /// FileCopy does.
        /// </summary>
        public void FilesCopy(List<SourceToDest> list)
        {
            foreach (var pair in list)
            {
                GFileHelper.FileCopy(pair.Source, pair.Dest, 5);
            }
        }
    }
}
