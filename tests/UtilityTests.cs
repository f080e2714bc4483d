/*
 * Drives Utility's static helpers against the real registry, environment, shell and temp files,
 * using fixed keys it clears or restores in finally blocks. Each Fact covers one area: registry
 * reads and writes, system info, known folders, paths, file hashing, version comparison, and hex
 * and string conversion.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace CommonUtils.Tests
{
    public class UtilityTests
    {
        private const string UninstallKey = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{83DA80E4-1023-4A37-AF34-65E2E6352B28}";
        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        [Fact]
        public void ProductCopyrightComesFromTheBuild()
        {
            Assert.Equal("© 2017 Example Systems LLC. All right reserved.", Utility.GetProductCopyright());
        }

        [Fact]
        public void ProductVersionFromRegReadsDisplayVersion()
        {
            // Passing false means no exception when the key is already absent, so the test starts
            // from a known state.
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            try
            {
                // Expected results differ: an empty string when the uninstall key is missing, null
                // when the key exists without DisplayVersion.
                Assert.Equal("", Utility.GetProductVersionFromReg());

                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey))
                {
                    Assert.Null(Utility.GetProductVersionFromReg());
                    key.SetValue("DisplayVersion", "2.3.4");
                }
                Assert.Equal("2.3.4", Utility.GetProductVersionFromReg());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            }
        }

        [Fact]
        public void SystemInfo()
        {
            string manufacturer = "maker", model = "model";
            // The test expects both ref arguments to come back with the values passed in.
            Utility.GetOSInfo(ref manufacturer, ref model);
            Assert.Equal("maker", manufacturer);
            Assert.Equal("model", model);

            Environment.SetEnvironmentVariable("ComputerName", "TEST-PC");
            Assert.Equal("TEST-PC", Utility.GetComputerName());

            string[] parts = Utility.GetSystemVersion().Split('.');
            // Expected short form is the first two parts of a four-part version, for example
            // "10.0.19045.0" gives "10.0"; any other part count expects an empty string.
            string expected = parts.Length == 4 ? parts[0] + "." + parts[1] : "";
            Assert.Equal(expected, Utility.GetSystemVerionShort());
        }

        [Fact]
        public void KnownFolderPathGoesThroughTheShell()
        {
            Guid documents = new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7");
            // A random GUID names no known folder, so the shell call fails and an empty string is
            // expected.
            Assert.Equal(Environment.GetEnvironmentVariable("HOME") + "/Documents", Utility.GetKnownFolderPath(documents));
            Assert.Equal("", Utility.GetKnownFolderPath(Guid.NewGuid()));
        }

        [Fact]
        public void SetAutoRunWritesAndRemovesTheRunValue()
        {
            // Makes sure the Run key exists so the OpenSubKey calls below never return null.
            Registry.CurrentUser.CreateSubKey(RunKey).Dispose();
            Utility.SetAutoRun("CommonUtilsTest", "/opt/app.exe", true);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
                Assert.Equal("/opt/app.exe", key.GetValue("CommonUtilsTest"));

            Utility.SetAutoRun("CommonUtilsTest", "/opt/app.exe", false);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
                Assert.Null(key.GetValue("CommonUtilsTest"));
        }

        [Fact]
        public void PathHelpers()
        {
            Assert.True(Utility.IsNetworkPath(@"\\srv\share"));
            // A bare double backslash has no server name and must not count as a network path.
            Assert.False(Utility.IsNetworkPath(@"\\"));
            Assert.False(Utility.IsNetworkPath(null));

            Assert.Equal("file.zip", Utility.GetFileNameFromUrl("http://host/dir/file.zip"));
            Assert.Equal("file.zip", Utility.GetFileNameFromUrl(@"C:\dir\file.zip"));
            Assert.Equal("file.zip", Utility.GetFileNameFromUrl("file.zip"));
            // Both slash kinds act as separators, and a trailing separator leaves no name, giving
            // an empty string.
            Assert.Equal("", Utility.GetFileNameFromUrl("http://host/dir/"));

            string temp = Utility.CreateSystemTempFile();
            // The temp file must exist and be empty, so it is created rather than only named.
            Assert.Equal(0, new FileInfo(temp).Length);
            File.Delete(temp);
        }

        [Fact]
        public void FileIntegrity()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "hello\n");
            const string md5 = "b1946ac92492d2347c6235b4d2611184";
            try
            {
                Assert.Equal(md5, Utility.GetMD5HashFromFile(path));
                // Another reader that shares only reading must not stop the hash.
                using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                    Assert.Equal(md5, Utility.GetMD5HashFromFile(path));
                // Six bytes: "hello" plus a newline; a size of 7 fails even with the right hash.
                Assert.True(Utility.IsFileValid(path, md5, 6));
                Assert.True(Utility.IsFileValid(path, md5.ToUpperInvariant(), 6));
                Assert.False(Utility.IsFileValid(path, md5, 7));
                // Swapping the first two hex digits turns "b1…" into "00…", so the hash no longer
                // matches.
                Assert.False(Utility.IsFileValid(path, "00" + md5.Substring(2), 6));
            }
            finally
            {
                File.Delete(path);
            }
            // After deletion, hashing gives an empty string rather than throwing, and validation
            // fails.
            Assert.Equal("", Utility.GetMD5HashFromFile(path));
            Assert.False(Utility.IsFileValid(path, md5, 6));
        }

        [Fact]
        public void CompareVersion()
        {
            // Parts compare as numbers: 10 is greater than 9, though "1.10" sorts before "1.9" as
            // text.
            Assert.Equal(1, Utility.CompareVersion("1.10", "1.9"));
            Assert.Equal(0, Utility.CompareVersion("1.2.3", "1.2.3"));
            // A version with fewer parts ranks lower even when the extra part is zero.
            Assert.Equal(-1, Utility.CompareVersion("1.2", "1.2.0"));
            Assert.Equal(-1, Utility.CompareVersion("", "1.0"));
            Assert.Equal(1, Utility.CompareVersion("1.0", null));
            // A part that is not a number makes the comparison return 0.
            Assert.Equal(0, Utility.CompareVersion("1.a", "1.2"));
        }

        [Fact]
        public void StringAndNumberHelpers()
        {
            Assert.Equal("cba", Utility.ReverseString("abc"));
            // 0x1F is 1*16 + 15 = 31; a bare "0x" prefix gives 0.
            Assert.Equal(31, Utility.HexStringToInt("0x1F"));
            Assert.Equal(0, Utility.HexStringToInt("0x"));
            Assert.Equal("0x1F", Utility.IntToHexString(31));
            // Negative values print as their 32-bit two's-complement bits, in upper case.
            Assert.Equal("0xFFFFFFFF", Utility.IntToHexString(-1));
        }
    }
}
