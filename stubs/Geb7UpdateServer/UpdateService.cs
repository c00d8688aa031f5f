// Replacement for the update server (IGeb7UpdateService, called by DALMELIO.Framework.AutoUpdater and
// UpdateProgressPageModel). Packages and notices come from a folder:
//   <root>\<pkgkey>\<name>_<version>.<ext>   a package (e.g. GTB_A\A_7.8.2.zip, GTB_App\app_7.8.2.gip)
//   <root>\<pkgkey>\<package file>.note.txt  its note (optional)
//   <root>\<pkgkey>\notice.txt               the notice shown for this key (optional)
// pkgkey is what the client asks for: GTB_App / GZB_App, GTB_<专业标识>, GTB_<专业标识>_BV_<业务版本>.
// A framework package (GTB_App\app_<version>.gip) is unpacked by the 7z stand-in (app\7.8.x\7zip\7z.exe, SharpCompress):
// a zip (or 7z) archive holding app\app.g7z, itself a zip (or 7z) archive of the program folder with its md5s.txt
// (<relative path>|<MD5 hex> lines); a region package (GTB_<专业标识>\<name>_<version>.zip) is a zip of the region folder
// with its md5s.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using DALMELIO.Framework;

namespace Geb7UpdateServer
{
    public class UpdateService : IGeb7UpdateService
    {
        const int ChunkSize = 64 * 1024;

        readonly string root;

        public UpdateService(string root)
        {
            this.root = root;
        }

        /// <summary>The highest package of the key whose version is above vers; null when there is none.</summary>
        public UpdatePackage CheckNewPkg(string pkgkey, string vers, string client)
        {
            Version current;
            if (!Version.TryParse(vers, out current)) current = new Version(0, 0);
            var best = Packages(pkgkey).Where(p => p.Value > current).OrderByDescending(p => p.Value).FirstOrDefault();
            if (best.Key == null) return null;
            var note = best.Key + ".note.txt";
            return new UpdatePackage
            {
                guid = Guid(pkgkey, best.Key),
                name = Path.GetFileName(best.Key),
                vers = best.Value.ToString(),
                appvers = "",
                note = File.Exists(note) ? File.ReadAllText(note, Encoding.UTF8) : "",
                md5 = Md5(best.Key),
                must = false,
            };
        }

        /// <summary>Up to ChunkSize bytes of the package from pos; an empty array at the end.</summary>
        public byte[] ReadPkg(string pkgkey, string pkgguid, int pos)
        {
            var file = Packages(pkgkey).Select(p => p.Key).FirstOrDefault(f => Guid(pkgkey, f) == pkgguid);
            if (file == null) throw new FileNotFoundException("更新包不存在", pkgguid);
            using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (pos >= fs.Length) return new byte[0];
                fs.Seek(pos, SeekOrigin.Begin);
                var buffer = new byte[Math.Min(ChunkSize, fs.Length - pos)];
                int read = 0;
                while (read < buffer.Length)
                {
                    int n = fs.Read(buffer, read, buffer.Length - read);
                    if (n <= 0) break;
                    read += n;
                }
                return buffer;
            }
        }

        /// <summary>The notice of the key (notice.txt); null when there is none.</summary>
        public Tasker CheckNewTask(string pkgkey, string client)
        {
            var file = Path.Combine(root, pkgkey, "notice.txt");
            if (!File.Exists(file)) return null;
            return new Tasker { msg = File.ReadAllText(file, Encoding.UTF8), end = File.GetLastWriteTime(file).AddDays(30) };
        }

        IEnumerable<KeyValuePair<string, Version>> Packages(string pkgkey)
        {
            var dir = Path.Combine(root, pkgkey);
            if (!Directory.Exists(dir)) yield break;
            foreach (var file in Directory.GetFiles(dir))
            {
                var name = Path.GetFileName(file);
                if (name.EndsWith(".note.txt") || name == "notice.txt") continue;
                var stem = Path.GetFileNameWithoutExtension(name);
                var index = stem.LastIndexOf('_');
                Version v;
                if (index >= 0 && Version.TryParse(stem.Substring(index + 1), out v))
                    yield return new KeyValuePair<string, Version>(file, v);
            }
        }

        static string Guid(string pkgkey, string file)
        {
            return Md5Of(Encoding.UTF8.GetBytes(pkgkey + "/" + Path.GetFileName(file) + "/" + File.GetLastWriteTimeUtc(file).Ticks));
        }

        static string Md5(string file)
        {
            using (var fs = File.OpenRead(file))
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
        }

        static string Md5Of(byte[] data)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
        }
    }
}
