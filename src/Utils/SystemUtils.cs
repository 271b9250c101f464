/*
 * Static helpers shared by the logger. Identity properties (assembly, process, machine, user) are
 * read live on each access and feed LogHeader; the assembly behind the name and version is set
 * once from outside. File helpers copy, zip and delete log folders and keep going past per-file
 * errors, reporting them to LogCollectorService.Logger, debug output or the console depending on
 * the helper. Further helpers find a process's executable path, read and write files protected
 * with the Windows Data Protection API, and produce random byte arrays.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Lleap.Common.Logger.LogCollector;

namespace Lleap.Common.Logger.Utils
{
    /// <summary>
    /// A utility class which exposes our commonly used tasks
    /// </summary>
    public static class SystemUtils
    {
        private static Assembly assembly;
        public static Assembly Assembly
        {
            get => SystemUtils.assembly;
            // Only the first non-null value sticks and later assignments are ignored, so whichever
            // caller sets it first decides the name and version in headers; assigning null leaves
            // it open.
            set
            {
                if (SystemUtils.assembly == default)
                    SystemUtils.assembly = value;
            }
        }

        /// <summary>
        /// Without an assembly set, the name falls back to this class's namespace and
        /// AssemblyVersion is null.
        /// </summary>
        public static string Namespace => Assembly != default ? Assembly.GetName().Name : typeof(SystemUtils).Namespace;
        public static Version AssemblyVersion => Assembly?.GetName().Version;
        /// <summary>
        /// Each read queries again; Process.GetCurrentProcess creates a new Process object per
        /// call.
        /// </summary>
        public static long ProcessId => Process.GetCurrentProcess().Id;
        public static string DotnetVersion => RuntimeInformation.FrameworkDescription;
        public static string MachineName => Environment.MachineName;
        public static int ProcessorCount => Environment.ProcessorCount;
        public static string OsVersion => Environment.OSVersion?.ToString();
        public static bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;
        public static bool Is64BitProcess => Environment.Is64BitProcess;
        public static long WorkingSet => Environment.WorkingSet;
        public static string CommandLine => Environment.CommandLine;
        public static string UserName => Environment.UserName;
        public static string UserDomainName => Environment.UserDomainName;

        /// <summary>
        /// Creates a Directory if it doesn't exist and recreates it if it already exists and force is set
        /// </summary>
        public static void CreateDirectory(string targetDir, bool force = false)
        {
            // Missing folders are created together with their parents. Failures only reach debug
            // output, so callers get no signal and must check existence themselves.
            if (!Directory.Exists(targetDir))
            {
                try
                {
                    Directory.CreateDirectory(targetDir);
                }
                catch (Exception e)
                {
                    Debug.WriteLine(e);
                }
            }
            else
            {
                // With force, the existing folder and everything in it is deleted first, leaving
                // an empty folder; DeleteDirectory hides its own errors, so if deletion fails the
                // create just finds the folder still there.
                if (force)
                {
                    Debug.WriteLine("Directory " + targetDir +
                                    " already exists. Force creating it (Delete current and create new)");
                    try
                    {
                        DeleteDirectory(targetDir);
                        Directory.CreateDirectory(targetDir);
                    }
                    catch (Exception e)
                    {
                        Debug.WriteLine(e);
                    }
                }
            }
        }

        /// <summary>
        /// Copy the Files respecting the Filter
        /// </summary>
        public static void CopyFiles(string targetDir, string sourceDir, string prependWith = "", string filter = "*",
            bool overwrite = true, bool decryptBeforeCopying = false, bool recursivelyCopy = true)
        {
            // A missing or empty source is a silent no-op; the target folder is created on demand.
            if (string.IsNullOrEmpty(sourceDir) || !Directory.Exists(sourceDir))
                return;

            if (!Directory.Exists(targetDir))
            {
                CreateDirectory(targetDir);
            }

            // Both paths lose a trailing separator so the Contains and Replace below compare like
            // with like, e.g. "C:\Logs\" becomes "C:\Logs"; a leading one stays, so absolute paths
            // stay absolute.
            sourceDir = sourceDir.TrimEnd(Path.DirectorySeparatorChar);
            targetDir = targetDir.TrimEnd(Path.DirectorySeparatorChar);

            // Recursion is turned off when the target sits inside the source, so copied files are
            // not picked up again: source C:\Logs and target C:\Logs\Out give "C:\Logs\Out\"
            // containing "C:\Logs\", hence TopDirectoryOnly.
            SearchOption searchStrategy = recursivelyCopy
                && !(targetDir + Path.DirectorySeparatorChar).Contains(sourceDir + Path.DirectorySeparatorChar)
                ? SearchOption.AllDirectories
                : SearchOption.TopDirectoryOnly;


            try
            {
                foreach (string file in Directory.GetFiles(sourceDir, filter, searchStrategy))
                {
                    try
                    {
                        // Swapping the source prefix for the target keeps the relative layout,
                        // e.g. C:\Logs\app\a.json copied to D:\Out lands in D:\Out\app, which is
                        // created before the copy.
                        string outputDir = new FileInfo(file.Replace(sourceDir, targetDir)).DirectoryName;
                        string targetFileName = GetFileName(file, outputDir, prependWith);
                        string targetFilePath = Path.Combine(outputDir, targetFileName);
                        Directory.CreateDirectory(Path.GetDirectoryName(targetFilePath));
                        // The first name ignores the overwrite flag; only when overwrite is off
                        // and that name is already taken is a counted name from GetFileName used
                        // instead.
                        if (!overwrite && File.Exists(targetFilePath))
                        {
                            targetFileName = GetFileName(file, outputDir, prependWith, overwrite);
                            targetFilePath = Path.Combine(outputDir, targetFileName);

                            DecryptAndCopy(file, targetFilePath, decryptBeforeCopying, overwrite);
                        }
                        else
                        {
                            DecryptAndCopy(file, targetFilePath, decryptBeforeCopying, overwrite);
                        }
                    }
                    catch (Exception ex)
                    {
                        // One bad file is logged and skipped, and the loop continues.
                        LogCollectorService.Logger?.Error("Failed to copy file: " + ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when listing the source itself fails; no file is copied then.
                LogCollectorService.Logger?.Error("Failed to iterate files: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// With overwrite, "a.json" and prefix "x_" gives "x_a.json". Otherwise the count of files
        /// matching "x_a*.json" is added, e.g. two matches give "x_a (2).json".
        /// </summary>
        private static string GetFileName(string currentFilePath, string targetDir, string prependWith = "",
            bool overwrite = true)
        {
            var fileInfo = new FileInfo(currentFilePath);
            var extension = fileInfo.Extension;
            // With no extension the full name is kept; otherwise the extension is split off so the
            // prefix and counter go around the base name.
            var currentFileName = string.IsNullOrEmpty(extension) ? fileInfo.Name : Path.GetFileNameWithoutExtension(fileInfo.Name);

            if (overwrite)
            {
                return string.IsNullOrEmpty(prependWith) ? currentFileName + extension : prependWith + currentFileName + extension;
            }
            
            var searchFilter = prependWith + currentFileName + "*" + extension;
            var existingSimilarFiles = Directory.GetFiles(targetDir, searchFilter, SearchOption.TopDirectoryOnly);
            // The count includes the existing same-name file, so the first duplicate of a.json
            // becomes "a (1).json".
            var targetFileName = string.Format("{0} ({1}){2}", currentFileName, existingSimilarFiles.Length, extension);
            return string.IsNullOrEmpty(prependWith) ? targetFileName : prependWith + targetFileName;
        }

        private static void DecryptAndCopy(string source, string target, bool decryptBeforeCopying, bool overwrite)
        {
            if (decryptBeforeCopying)
            {
                // Opened with FileShare.ReadWrite so a log file still held open by its writer can
                // be read.
                using (var stream = new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var decryptStream = new EncryptionStream(stream, false))
                {
                    // The content is read into one array of the length EncryptionStream reports
                    // and written in one go. File.WriteAllBytes replaces any existing target, so
                    // overwrite matters only for the File.Copy branch.
                    long length = decryptStream.Length;
                    byte[] bytes = new byte[length];
                    decryptStream.ReadExactly(bytes, 0, (int)length);
                    File.WriteAllBytes(target, bytes);
                }
            }
            else
            {
                File.Copy(source, target, overwrite);
            }
        }

        /// <summary>
        /// Copy the Source Directory Information With all sub-Directories
        /// </summary>
        public static void CopyDirectory(string targetDir, string sourceDir, string prependWith = "")
        {
            try
            {
                // Stops if the target lies inside the source, which would make the recursion copy
                // into itself; the source's trailing separator is trimmed first so C:\Logs\ and
                // C:\Logs test alike.
                if (string.IsNullOrEmpty(sourceDir) || (targetDir + Path.DirectorySeparatorChar)
                    .Contains(Path.TrimEndingDirectorySeparator(sourceDir) + Path.DirectorySeparatorChar))
                {
                    return;
                }

                if (!Directory.Exists(sourceDir))
                {
                    return;
                }

                string[] directories =
                    Directory.GetDirectories(sourceDir, "*", SearchOption.TopDirectoryOnly);
                // Subfolders are handled first, depth-first; prependWith is added to every folder
                // name at each level but never to file names.
                foreach (string dir in directories)
                {
                    try
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(dir);
                        string dirName = prependWith + directoryInfo.Name;
                        string subDirName = Path.Combine(targetDir, dirName);
                        CreateDirectory(subDirName);
                        CopyDirectory(subDirName, dir, prependWith);
                    }
                    catch (Exception ex)
                    {
                        LogCollectorService.Logger?.Error("Failed to copy file: " + ex.Message, ex);
                    }
                }

                string[] files =
                    Directory.GetFiles(sourceDir, "*.*", SearchOption.TopDirectoryOnly);
                foreach (string file in files)
                {
                    try
                    {
                        FileInfo fileInfo = new FileInfo(file);
                        string fileName = Path.Combine(targetDir, fileInfo.Name);
                        // Files at this level always overwrite existing targets, unlike CopyFiles
                        // where overwrite is optional.
                        File.Copy(file, fileName, true);
                    }
                    catch (Exception ex)
                    {
                        LogCollectorService.Logger?.Error("Failed to copy file: " + ex.Message, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                LogCollectorService.Logger?.Error("Failed to iterate files: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Opens file Explorer
        /// </summary>
        public static void OpenFileExplorer(string targetDir)
        {
            try
            {
                // A missing folder does nothing; any start failure only reaches debug output.
                if (Directory.Exists(targetDir))
                {
                    Process.Start(targetDir);
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Error showing zipped content: {e}");
            }
        }

        /// <summary>
        /// Deletes Directory
        /// </summary>
        public static void DeleteDirectory(string dirPath)
        {
            try
            {
                // Null, empty and missing paths are no-ops; the delete is recursive and its errors
                // are swallowed.
                if (!string.IsNullOrEmpty(dirPath))
                {
                    if (Directory.Exists(dirPath))
                    {
                        Directory.Delete(dirPath, true);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine($"Error deleting tmp content: {e}");
            }
        }

        /// <summary>
        /// Creates a zip file from a directory
        /// </summary>
        public static void ZipDirectory(string targetZipFile, string sourceDirPath)
        {
            if (string.IsNullOrEmpty(targetZipFile) || string.IsNullOrEmpty(sourceDirPath))
            {
                Debug.WriteLine("TargetZipFile or SourceDirPath not provided");
                return;
            }

            string parentDir = Path.GetDirectoryName(targetZipFile);
            // The zip's parent folder is created if missing and keeps its other files; only an
            // earlier zip of the same name is replaced.
            CreateDirectory(parentDir);

            try
            {
                // ZipFile.CreateFromDirectory fails when the target already exists, so any earlier
                // zip is removed first; File.Delete does not throw for a missing file. Errors go
                // to the console, not to the logger.
                File.Delete(targetZipFile);
                ZipFile.CreateFromDirectory(sourceDirPath, targetZipFile);
            }
            catch (Exception e)
            {
                System.Console.WriteLine($"Failed to zip up collected logs {e}");
            }
        }

        /// <summary>
        /// Gets the Main Module File Path of the process and fallbacks to Win32 query if Core API fails
        /// </summary>
        /// <param name="process">The Process for which path needs to be retried</param>
        public static string ProcessExecutablePath(Process process)
        {
            try
            {
                // MainModule can throw, e.g. for processes the caller may not inspect; the
                // fallback asks WMI for every process's path and matches by id.
                return process.MainModule.FileName;
            }
            catch
            {
                string wmiQueryString =
                    $"SELECT ExecutablePath, ProcessID FROM Win32_Process";
                using var searcher = new ManagementObjectSearcher(wmiQueryString);
                using var results = searcher.Get();
                foreach (var result in results)
                {
                    var id = result["ProcessID"];
                    var obj = result["ExecutablePath"];
                    // Ids are compared as strings, and a process whose path WMI leaves null is
                    // skipped; errors from the WMI query itself are not caught here.
                    if (obj != null && id.ToString() == process.Id.ToString())
                    {
                        return obj.ToString();
                    }
                }
            }

            // Reached when WMI lists no path for the id.
            return string.Empty;
        }
        
        
        public static bool IsWindows()
        {
            OperatingSystem operatingSystem = Environment.OSVersion;
            // Only the Win32NT platform counts as Windows.
            if (operatingSystem.Platform.Equals(PlatformID.Win32NT))
            {
                return true;
            }

            return false;
        }

        public static void WriteToProtectedFile(byte[] data, string filePath, DataProtectionScope scope = DataProtectionScope.LocalMachine)
        {
            if (!IsWindows())
            {
                throw new NotImplementedException("Logger is not designed to work on platforms other than Windows.");
            }

            // Protect is called with no additional entropy. With LocalMachine scope any account on
            // the same machine can unprotect the data, while CurrentUser ties it to one user. The
            // parent folder is created and any existing file is replaced.
            byte[] secret = ProtectedData.Protect(data, null, scope);
            var fileInfo = new FileInfo(filePath);
            var parentDirectory = fileInfo.Directory.FullName;
            Directory.CreateDirectory(parentDirectory);
            File.WriteAllBytes(filePath, secret);
        }


        public static byte[] ReadFromProtectedFile(string filePath, DataProtectionScope scope = DataProtectionScope.LocalMachine)
        {
            // The file must exist, and a missing file throws the same exception as a non-Windows
            // platform; reading needs the same scope and null entropy used when writing.
            if (!File.Exists(filePath) || !IsWindows())
            {
                throw new NotImplementedException("Logger is not designed to work on platforms other than Windows.");
            }

            byte[] protectedData = File.ReadAllBytes(filePath);
            byte[] unprotected = ProtectedData.Unprotect(protectedData, null, scope);
            return unprotected;
        }

        public static byte[] GenerateRandomBytes(int length)
        {
            // Length 0 returns an empty array at once; a negative length throws at array creation.
            byte[] vector = new byte[length];
            using (var random = new RNGCryptoServiceProvider())
            {
                do
                {
                    // The whole array is redrawn until no byte equals 10, so output never contains
                    // that value; for 16 bytes about 94% of first draws pass, since (255/256)^16 ≈
                    // 0.94.
                    random.GetBytes(vector);
                } while (vector.Contains((byte)10));
            }
            return vector;
        }
    }
}
