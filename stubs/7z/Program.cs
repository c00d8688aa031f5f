// Stand-in for the 7-Zip command-line program (7z.exe) that 011's UpdateProgressPageModel runs to unpack a framework
// update package (.gip) and the app.g7z inside it: `7z x "<archive>" -o"<dir>" [-aoa]` only, extracting every entry
// with its path through SharpCompress, which reads 7z, zip, tar, gzip, bzip2 and rar archives. Without -aoa an
// existing file is an error. Exit codes as 7-Zip's: 0 done, 2 the archive could not be extracted, 7 a command line
// it does not take.
using System;
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;

namespace SevenZip
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string archive = null, output = Directory.GetCurrentDirectory();
            var overwrite = false;
            var bad = args.Length < 2 || args[0] != "x";
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i].StartsWith("-o")) output = args[i].Substring(2);
                else if (args[i] == "-aoa") overwrite = true;
                else if (archive == null && !args[i].StartsWith("-")) archive = args[i];
                else bad = true;
            }
            if (bad || archive == null)
            {
                Console.Error.WriteLine("usage: 7z x <archive> [-o<dir>] [-aoa]");
                return 7;
            }
            try
            {
                Directory.CreateDirectory(output);
                using (var source = ArchiveFactory.Open(archive))
                {
                    foreach (var entry in source.Entries)
                    {
                        if (entry.IsDirectory) Directory.CreateDirectory(Path.Combine(output, entry.Key));
                        else entry.WriteToDirectory(output, new ExtractionOptions { ExtractFullPath = true, Overwrite = overwrite });
                        Console.WriteLine("- " + entry.Key);
                    }
                }
                Console.WriteLine("Everything is Ok");
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("ERROR: " + archive + " : " + ex.Message);
                return 2;
            }
        }
    }
}
