using System;
using System.IO;
using DALMELIO.Framework;

namespace DALMELIO.Bidder.Tests
{
    /// <summary>
    /// Packages made the way the suite makes them: a folder zipped with a ZipComment header.
    /// </summary>
    static class Packages
    {
        public static string NewDir()
        {
            // Each call gets a fresh folder under one shared parent in the temp path. Nothing here
            // deletes it.
            var dir = Path.Combine(Path.GetTempPath(), "DALMELIO.Bidder.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static string Make(string folder, string zip, string region, string kind)
        {
            // The ZipComment is turned into the comment text by its conversion to string.
            string comment = new ZipComment { 专业标识 = region, 文件标识 = kind, 文件生成时间 = DateTime.Now };
            ZipHelper.ZipFolder(folder, zip, comment);
            return zip;
        }

        public static string MakeWithFile(string region, string kind, string name = "a.txt", string text = "x")
        {
            var dir = NewDir();
            var content = Path.Combine(dir, "content");
            Directory.CreateDirectory(content);
            File.WriteAllText(Path.Combine(content, name), text);
            // The package goes beside the content folder, not inside it, so the zip never contains
            // itself.
            return Make(content, Path.Combine(dir, kind + ".pkg"), region, kind);
        }
    }
}
