/*
 * Applies a downloaded update file according to its extension: msiexec runs .msi and .msp files,
 * .exe files are launched directly, and .zip archives are unpacked into a target directory.
 * RunInstaller is the only public entry point. Before extracting, every zip entry name is resolved
 * against the target root, and the whole archive is refused if any entry would land outside it.
 */
namespace DALMELIO.Core.AutoUpdateHelper
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text;
    using Ionic.Zip;
    using Process = System.Diagnostics.Process;

    public class RunHelper
    {
        /// <summary>
        /// Dispatches on the lower-cased extension: .msi or .msp goes to RunMs, .exe to RunEXE and
        /// .zip to UnZipFile. Anything else, including no extension, returns silently.
        /// </summary>
        public static void RunInstaller(string path, string target, bool needRestart)
        {

            FileInfo fileInfo = new FileInfo(path);
            // A zero-length file is skipped without error; FileInfo.Length throws
            // FileNotFoundException if the path does not exist.
            if (fileInfo.Length == 0)
            {
                return;
            }
            string ext = Path.GetExtension(path);
            if (ext == null)
            {
                return;
            }
            // Lower-casing makes the match ignore case, so SETUP.EXE is handled the same as
            // setup.exe.
            string ext2 = ext.ToLower();
            if (ext2 != ".msi" && ext2 != ".msp")
            {
                if (ext2 != ".exe")
                {
                    if (ext2 != ".zip")
                    {
                        return;
                    }
                    UnZipFile(path, target);
                    return;
                }
                else
                {
                    RunEXE(path, needRestart);
                    return;
                }
            }
            else
            {
                RunMs(path, ext2);
                return;
            }
        }

        private static void UnZipFile(string zipFilePath, string targetDir)
        {
            string path = zipFilePath;
            ReadOptions encoding = new ReadOptions
            {
                Encoding = Encoding.Default
            };
            // An empty target resolves against the process's current directory, so the check
            // depends on where the program was started.
            string baseDir = string.IsNullOrEmpty(targetDir)
                ? Directory.GetCurrentDirectory()
                : Path.GetFullPath(targetDir);
            using (ZipFile zipFile = ZipFile.Read(path, encoding))
            {
                // Every entry is checked before any is written, so one bad name aborts with an
                // IOException and leaves the target untouched.
                foreach (ZipEntry entry in zipFile)
                {
                    if (!IsInsideDirectory(baseDir, entry.FileName))
                    {
                        throw new IOException("Zip entry is outside the target directory: " + entry.FileName);
                    }
                }
                foreach (ZipEntry entry in zipFile)
                {
                    entry.Extract(targetDir, ExtractExistingFileAction.OverwriteSilently);
                }
            }
        }

        /// <summary>
        /// For root C:\app, "sub/a.dll" resolves to C:\app\sub\a.dll and passes, while "../x.dll"
        /// resolves to C:\x.dll and fails.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string entryName)
        {
            string root = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Zip names use forward slashes; converting them and dropping leading separators makes
            // "/a.txt" resolve under the root instead of at the drive root.
            string relative = entryName.Replace('/', Path.DirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // A name that is still rooted after trimming, such as one with a drive letter, is
            // rejected outright.
            if (Path.IsPathRooted(relative))
            {
                return false;
            }
            string fullPath = Path.GetFullPath(Path.Combine(root, relative))
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Adding a separator before the prefix test stops a sibling such as C:\app2 from
            // matching root C:\app; case is ignored, as it is in Windows paths.
            return string.Equals(fullPath, root, StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static void RunMs(string path, string extension)
        {
            try
            {
                // .msi packages are passed with /i and .msp patches with /update; the path is
                // quoted so that spaces survive.
                ProcessStartInfo startInfo = (extension == ".msi") ? new ProcessStartInfo
                    (
                "msiexec.exe",
                "/i  \"" + path + "\""
                    ) : new ProcessStartInfo
                    (
                "msiexec.exe",
                "/update  \"" + path + "\""
                    );
                startInfo.WindowStyle = ProcessWindowStyle.Normal;
                startInfo.CreateNoWindow = true;
                // Start returns at once and msiexec is not waited for, so RunInstaller returns
                // while the install may still be running.
                System.Diagnostics.Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                GEB7Logger.ErrorFormatted("RunMs Exception ;arg  path:{0} extension:{1} msg:{2}", new object[]
                {
                    path,
                    extension,
                    ex.Message
                });
                throw ex;
            }
        }

        private static void RunEXE(string path, bool needRestart)
        {
            Process process = new Process();
            try
            {
                process.StartInfo.FileName = path;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardInput = true;
                process.StartInfo.CreateNoWindow = false;
                // Without a restart, the executable gets the -q argument and this call blocks
                // until it exits.
                if (!needRestart)
                {
                    process.StartInfo.Arguments = "-q";
                    process.Start();
                    // Closing standard input gives the child end-of-input at once. The
                    // asynchronous reads drain both output pipes, so a full buffer cannot stall
                    // the child before WaitForExit returns.
                    process.StandardInput.Close();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    process.WaitForExit();
                }
                else
                {
                    process.Start();
                    // With a restart, the executable starts without arguments and this process
                    // ends at once with exit code 0; nothing after this line runs.
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                if (!process.HasExited)
                {
                    process.Close();
                }
                throw new Exception(ex.Message);
            }
        }
    }
}
