/*
 * Static helpers for a Windows desktop application that read machine and product facts from WMI,
 * the registry, file version resources, environment variables and the shell known-folder API, and
 * that compare dotted versions, check files by size and MD5, convert hex and create temp files.
 * GetSystemVersion fills a static kernel32 version cache, GetSystemVerionShort cuts that version
 * down, and IsWin7 parses the short form. IsFileValid builds on GetMD5HashFromFile. Many methods
 * catch every exception and fall back to an empty string, zero, false, null or a fixed text, while
 * SetAutoRun, GetFileNameFromUrl and ReverseString let errors reach the caller.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using CommonUtils.APIWrapper;
using Microsoft.Win32;

namespace CommonUtils
{
    public class Utility
    {
        private static Log _log = new Log("CommonUtils_Utility",true,Log4netWrapper.Default);
        /// <summary>
        /// Cache of the kernel32.dll product version: the first GetSystemVersion call that reads a
        /// non-empty one fills it, and later calls return it without touching the file.
        /// </summary>
        private static string _kernel32Version = string.Empty;

        /// <summary>
        /// Queries Win32_ComputerSystem through WMI, echoes both fields to the console and hands
        /// them back trimmed through the ref arguments. If several instances come back, the last
        /// one wins. On any error the arguments keep what they held, which can be an untrimmed
        /// manufacturer when only the model read throws.
        /// </summary>
        public static void GetOSInfo( ref string manufacturer, ref string model)
        {
            try
            {
                using (ManagementObjectSearcher mos = new ManagementObjectSearcher(new SelectQuery("Select * from Win32_ComputerSystem")))
                {
                    foreach (ManagementObject os in mos.Get())
                    {
                        os.Get();
                        Console.WriteLine("/*********Operating System Information ***************/");
                        Console.WriteLine("{0}{1}", "System Manufacturer:", os["Manufacturer"]);
                        Console.WriteLine("{0}{1}", " System Model:", os["Model"]);
                        manufacturer = os["Manufacturer"].ToString();
                        model = os["Model"].ToString();
                        manufacturer = manufacturer.Trim();
                        model = model.Trim();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static string GetKnownFolderPath(Guid knownFolderId)
        {
            IntPtr pathPtr = IntPtr.Zero;
            string folderPath = string.Empty;
            try
            {
                // A non-negative HRESULT means success. The shell allocates the path buffer, so
                // the finally block frees it with FreeCoTaskMem even when the call failed or the
                // conversion threw.
                int hr = Kernel32API.SHGetKnownFolderPath(knownFolderId, 0, IntPtr.Zero, out pathPtr);

                if (hr >= 0)
                    folderPath = Marshal.PtrToStringAuto(pathPtr);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (pathPtr != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(pathPtr);
            }
            // Empty when the folder could not be resolved.
            return folderPath;
        }

        public static string GetProductVersion()
        {
            string version = string.Empty;
            try
            {
                // GetEntryAssembly is null when there is no managed entry point, which surfaces
                // here as an exception that is logged before the fallback.
                version = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
            }
            catch (Exception ex)
            {
                _log.E("GetEntryAssembly exception:  " + ex.Message);
            }

            // Falls back to the assembly holding this code. Only an exception there yields
            // "Unknown"; a missing version resource can still leave null or empty.
            if (string.IsNullOrEmpty(version))
            {
                try
                {
                    version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                }
                catch (Exception)
                {
                    version = "Unknown";
                }
            }
            return version;
        }

        public static string GetProductVersionFromReg()
        {
            // The {0} slot takes an optional WOW6432Node segment, and the doubled braces become
            // literal braces after string.Format. On a 64-bit OS the key is
            // SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{…}, the view where
            // 32-bit installers register.
            string path = @"SOFTWARE\{0}Microsoft\Windows\CurrentVersion\Uninstall\{{83DA80E4-1023-4A37-AF34-65E2E6352B28}}";

            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    path = string.Format(path, "WOW6432Node\\");
                }
                else
                {
                    path = string.Format(path, "");
                }

                // Opened read-only. A missing key gives empty, while a key without DisplayVersion
                // gives null through the null-conditional.
                using (var key = Registry.LocalMachine.OpenSubKey(path, false))
                {
                    if (key != null)
                    {
                        return key.GetValue("DisplayVersion")?.ToString();
                    }
                }                
            }
            catch (Exception)
            {
            }            

            return string.Empty;
        }

        public static string GetProductCopyright()
        {
            string copyright = string.Empty;

            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            try
            {
                // An empty LegalCopyright leaves the result empty; the fixed text is used only
                // when reading the version info throws.
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
                if (!string.IsNullOrEmpty(fileVersionInfo.LegalCopyright))
                    copyright = fileVersionInfo.LegalCopyright;
            }
            catch (Exception)
            {
                copyright = "© 2017 Example Systems LLC. All right reserved.";
            }

            return copyright;
        }

        public static string GetComputerName()
        {
            try
            {
                // Null when the variable is not set; empty only if reading it throws.
                return Environment.GetEnvironmentVariable("ComputerName");
            }
            catch
            {
                return "";
            }
        }

        public static bool IsNetworkPath(string path)
        {
            // Needs at least three characters and a leading \\ or /, so \\a is true, // is false,
            // and drive paths such as C:\x are false.
            return (path != null)
                   && (path.Length >= 3)
                   &&
                   (path.StartsWith(@"\\") || path.StartsWith("/"));
        }

        public static string GetFileNameFromUrl(string url)
        {
            string result = url;
            // Backslashes become slashes first so Windows paths split too: C:\dir\a.txt gives
            // a.txt. A name with no separator comes back unchanged, a trailing slash gives an
            // empty string, and url must not be null.
            url = url.Replace('\\', '/');
            int index = url.LastIndexOf('/');
            if (index >= 0)
            {
                result = url.Substring(index + 1);
            }
            return result;
        }

        public static int CompareVersion(string version1, string version2)
        {
            // A null or empty side sorts below a non-empty one, and two empty sides are equal.
            if (string.IsNullOrEmpty(version1) || string.IsNullOrEmpty(version2))
            {
                if (!string.IsNullOrEmpty(version1))
                    return 1;
                if (!string.IsNullOrEmpty(version2))
                    return -1;

                return 0;
            }

            try
            {
                var list1 = version1.Split(new char[] { '.' });
                var list2 = version2.Split(new char[] { '.' });
                if(list1 == null || list2 == null)
                {
                    if(list1 == null)
                        return (list2 == null) ? 0 : -1;
                    else
                        return 1;
                }

                int result = 0;
                // Parts are compared numerically, pair by pair, up to the shorter length, so 1.10
                // is above 1.9 because 10 > 9.
                int nCount = Math.Min(list1.Count(), list2.Count());
                for (int index = 0; index < nCount; index++)
                {
                    // An empty part, as in 1..2, becomes int.MinValue and sorts below any number,
                    // so 1..2 is below 1.0.2.
                    int part1 = string.IsNullOrEmpty(list1[index]) ? int.MinValue : int.Parse(list1[index]);
                    int part2 = string.IsNullOrEmpty(list2[index]) ? int.MinValue : int.Parse(list2[index]);
                    if (part1 != part2)
                    {
                        result = (part1 < part2) ? -1 : 1;
                        break;
                    }
                }

                // With an equal common prefix the longer string wins: 1.2 is below 1.2.0.
                if(result == 0 && list1.Count() != list2.Count())
                {
                    result = (list1.Count() < list2.Count()) ? -1 : 1;
                }

                return result;
            }
            catch(Exception)
            {
                // A part that is not an int, such as 2b, makes Parse throw, and the two versions
                // then count as equal.
                return 0;
            }
        }

        public static void SetAutoRun(string name, string exePath, bool isTurnOn)
        {
            // Errors are not caught here and reach the caller; for example, DeleteValue throws
            // ArgumentException when no value called name exists under Run.
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
            {
                if (isTurnOn)
                {
                    rk.SetValue(name, exePath);
                }
                else
                {
                    rk.DeleteValue(name);
                }
            }
        }

        public static string GetSystemVersion()
        {
            string version = string.Empty;
            try
            {
                // Served from the cache after the first successful read.
                if (string.IsNullOrEmpty(_kernel32Version) == false)
                    return _kernel32Version;

                string path = Environment.SystemDirectory;
                path = Path.Combine(path, "kernel32.dll");
                // The ProductVersion of kernel32.dll carries build and revision, e.g.
                // 6.1.7601.17514. It is cached only when the file exists and reading it does not
                // throw, and an empty value leaves the cache unset.
                if (File.Exists(path))
                {
                    var fvi = FileVersionInfo.GetVersionInfo(path);
                    version = fvi.ProductVersion;
                    _kernel32Version = version;
                }
            }
            catch (Exception)
            {
            }

            if(string.IsNullOrEmpty(version))
            {
                // Falls back to the runtime's OS version when the file gave nothing; this value is
                // not cached.
                version = Environment.OSVersion.Version.ToString();
            }

            return version;
        }

        public static string GetSystemVerionShort()
        {
            string[] items = GetSystemVersion().Split(new char[] {'.'});
            // Only a four-part version yields a result: 6.1.7601.17514 gives 6.1, and anything
            // else gives empty.
            if(items.Length != 4)
                return string.Empty;

            return string.Format("{0}.{1}", items[0], items[1]);
        }
        // Calculate hash code of file
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                byte[] retVal;
                using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                using (MD5 md5 = new MD5CryptoServiceProvider())
                {
                    retVal = md5.ComputeHash(file);
                }

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // x2 gives two lower-case hex digits per byte, so the 16-byte digest becomes a
                    // 32-character string.
                    sb.Append(retVal[i].ToString("x2"));
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Errors are logged and become an empty string, which IsFileValid treats as a
                // mismatch.
                new Log(typeof (Utility).ToString()).E(ex);
            }
            return string.Empty;
        }

        public static bool IsFileValid(string filePath, string fileMd5, long fileSize)
        {
            try
            {
                var fileInfo = new FileInfo(filePath);
                // Size is checked first, so a wrong-sized file is rejected without hashing. A
                // missing file throws here and yields false.
                if (fileInfo.Length != fileSize)
                    return false;

                string strRealMd5 = GetMD5HashFromFile(filePath);
                // The hex comparison ignores case, so an upper-case expected hash still matches.
                if (string.IsNullOrEmpty(strRealMd5) || string.Compare(strRealMd5, fileMd5, true) != 0)
                    return false;

                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public static string ReverseString(string original)
        {
            // Reverses the UTF-16 chars one by one; a null argument throws.
            char[] buffer = original.ToCharArray();
            Array.Reverse(buffer);
            return new string(buffer);
        }

        public static string CreateSystemTempFile()
        {
            string fileName = string.Empty;
            try
            {
                // GetTempFileName creates a zero-byte file with a unique name. If marking it
                // Hidden and Temporary fails, the name is still returned; only a failed creation
                // gives empty.
                fileName = Path.GetTempFileName();
                FileInfo fileInfo = new FileInfo(fileName);
                fileInfo.Attributes = FileAttributes.Hidden | FileAttributes.Temporary;
            }
            catch(Exception)
            {
            }

            return fileName;
        }

        public static bool IsWin7()
        {
            try
            {
                // Kernel32 6.1.7601.17514 shortens to 6.1 and passes, while 10.0.x shortens to
                // 10.0 and fails.
                string sys = GetSystemVerionShort();
                double dSysVersion = 0.0;
                // The invariant culture makes "6.1" parse the same whatever the user's decimal
                // separator.
                // Any version up to 6.1 counts, not just 6.1; one that does not parse does not.
                if (double.TryParse(sys, NumberStyles.Float, CultureInfo.InvariantCulture, out dSysVersion) && dSysVersion <= 6.1)
                    return true;
            }
            catch (Exception ex)
            {
                _log.E("IsWin7 ex: {0}", ex.ToString());
            }

            return false;
        }

        public static int HexStringToInt(string hexString)
        {
            int intValue = 0;
            try
            {
                // The first two characters are dropped unchecked, as a prefix such as 0x, so
                // strings of two characters or fewer give 0.
                if (!string.IsNullOrEmpty(hexString) && hexString.Length > 2)
                {
                    hexString = hexString.Substring(2);
                    // The rest is parsed as an unsigned 16-bit hex value: 0x1F gives 31. 0x12345
                    // overflows, and that or a non-hex digit leaves 0.
                    intValue = Convert.ToUInt16(hexString, 16);
                }
            }
            catch (Exception)
            {

            }
            return intValue;
        }

        public static string IntToHexString(int iValue)
        {
            try
            {
                // Upper-case digits with no padding: 255 gives 0xFF and -1 gives 0xFFFFFFFF, so
                // only 0 to 0xFFFF round-trips through HexStringToInt.
                return string.Format("0x{0:X}", iValue); 
            }
            catch(Exception)
            {
            }

            return string.Empty;
        }
    }
}
