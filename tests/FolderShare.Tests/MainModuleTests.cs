/*
 * Runs the program's entry point with command-line arguments and checks its exit codes and console
 * output. The share table lives in a per-test text file, and the registry lives in a shared folder
 * under temp. xUnit builds a new instance for each test, so each test gets its own folder and
 * console writer. Parallel runs are disabled because the tests set environment variables and
 * Console.Out for the whole process.
 */
using Microsoft.Win32;

using System;
using System.IO;

using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FolderShare.Tests
{
    /// <summary>Runs MainModule.Main as the program does, with the registry and the share table in a temp folder</summary>
    public class MainModuleTests : IDisposable
    {
        /// <summary>
        /// A new GUID name gives each test its own share file, and Dispose deletes the folder
        /// recursively.
        /// </summary>
        private readonly string tempFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly StringWriter output = new StringWriter();

        public MainModuleTests()
        {
            Directory.CreateDirectory(tempFolder);
            // Mono reads MONO_REGISTRY_PATH once, at the first access to HKLM.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "FolderShare.Tests.Registry"));
            // The share table is read from and appended to the file this variable names, so each
            // test starts with no shares.
            Environment.SetEnvironmentVariable("WMI_SHARE_FILE", Path.Combine(tempFolder, "shares.txt"));
            // Output from every Run in one test builds up in this writer, which Assert.Contains
            // then searches.
            Console.SetOut(output);
        }

        public void Dispose()
        {
            Directory.Delete(tempFolder, true);
        }

        private int Run(params string[] args)
        {
            return MainModule.Main(args);
        }

        private string NewFolder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(tempFolder, name)).FullName;
        }

        //-------------------------

        [Fact]
        public void CesPath_WritesFolderWithAtuscesTxtToRegistry()
        {
            string folder = NewFolder("ces");
            // The expected key path depends on process bitness, under Wow6432Node for a 64-bit
            // process.
            string key = Environment.Is64BitProcess ? @"SOFTWARE\Wow6432Node\IXTELIX\CES" : @"SOFTWARE\IXTELIX\CES";

            // A folder and a path already ending in atusces.txt must both store the same full file
            // path.
            foreach (string given in new[] { folder, folder + @"\atusces.txt" })
            {
                Assert.Equal(0, Run("/A:CesPath", given));
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(key))
                    Assert.Equal(Path.Combine(folder, "atusces.txt"), regKey.GetValue("Cespfad"));
            }
        }

        [Fact]
        public void CesPath_MissingFolderGives11_NoFolderGivesMinus1()
        {
            Assert.Equal(11, Run("/A:CesPath", Path.Combine(tempFolder, "fehlt")));
            Assert.Contains("Pfad konnte nicht gefunden werden", output.ToString());

            Assert.Equal(-1, Run("/A:CesPath"));
            Assert.Contains("Error: System.ArgumentNullException", output.ToString());
        }

        [Fact]
        public void Arguments_UnknownNameGivesMinus1_MissingOrUnknownActionGivesMinus2()
        {
            Assert.Equal(-1, Run("/A:Exists", "/Foo:1"));
            Assert.Contains("/Foo:1", output.ToString());

            Assert.Equal(-2, Run("/N:Daten"));
            Assert.Equal(-2, Run("-action:Umbenennen", "/N:Daten"));
            Assert.Contains("Ungültige Action", output.ToString());
        }

        [Fact]
        public void Create_AddsShare_AndRejectsDuplicateMissingFolderUnknownGroupAndNoName()
        {
            string folder = NewFolder("daten");

            Assert.Equal(0, Run("/A:Create", folder, "/N:Daten", "/Desc:Meine Daten", "/Grant:root"));
            Assert.Equal(0, Run("/A:Exists", "/N:daten"));

            // Names match regardless of case, so DATEN collides with Daten.
            Assert.Equal(22, Run("/A:Create", folder, "/N:DATEN", "/Grant:root"));
            Assert.Equal(24, Run("/A:Create", Path.Combine(tempFolder, "fehlt"), "/N:Andere", "/Grant:root"));
            Assert.Equal(21, Run("/A:Create", folder, "/N:Andere", "/Grant:KeineGruppe"));
            Assert.Equal(-1, Run("/A:Create", folder, "/Grant:root"));
            // None of the rejected calls added a share, so Andere is still unknown.
            Assert.Equal(1, Run("/A:Exists", "/N:Andere"));
        }

        [Fact]
        public void Delete_RemovesShare_ThenGives1()
        {
            Assert.Equal(0, Run("/A:Create", NewFolder("daten"), "/N:Daten", "/Grant:root"));

            Assert.Equal(0, Run("/A:Delete", "/N:Daten"));
            Assert.Equal(1, Run("/A:Exists", "/N:Daten"));
            // A second delete finds no share, exits with 1 and logs status 1.
            Assert.Equal(1, Run("/A:Delete", "/N:Daten"));
            Assert.Contains("Status 1: Freigabe nicht Vorhanden", output.ToString());
        }
    }
}
