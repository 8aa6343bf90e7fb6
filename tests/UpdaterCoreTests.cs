/*
 * Runs UpdaterCore.exe as a separate mono process inside a fresh temp folder that holds copies of
 * it and of CZManagerV2.exe, both taken from beside the test assembly. Each test fills the folder
 * through a callback and passes command-line arguments. It then checks that named files were
 * replaced by their ".update" copies and what updater.log records. The helper itself checks that
 * the manager was started, shown by a manager-started.txt file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    // Starts the built UpdaterCore.exe under Mono, as its users start it: from a folder that holds
    // the manager stand-in, with that folder as the working directory.
    public class UpdaterCoreTests
    {
        private static string RunUpdaterCore(Action<string> prepare, string arguments)
        {
            string folder = Path.Combine(Path.GetTempPath(), "updatercore-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string exe in new[] { "UpdaterCore.exe", "CZManagerV2.exe" })
            {
                File.Copy(Path.Combine(Path.GetDirectoryName(typeof(UpdaterCoreTests).Assembly.Location), exe), Path.Combine(folder, exe));
            }
            // Runs after the copies and before the process starts, so prepared files are present
            // when the updater looks for them.
            prepare(folder);
            var psi = new ProcessStartInfo("mono", "UpdaterCore.exe " + arguments) { WorkingDirectory = folder, UseShellExecute = false };
            // Makes Mono resolve file paths without regard to case and slash direction.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(psi))
            {
                Assert.True(process.WaitForExit(30000), "UpdaterCore did not end");
            }
            // The manager can write its marker after UpdaterCore has exited, so the check polls up
            // to 100 times at 100 ms, about ten seconds.
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(folder, "manager-started.txt")); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(Path.Combine(folder, "manager-started.txt")), "the manager was not started");
            return folder;
        }

        [Fact]
        public void NamedPathsAreSwappedFromTheirPendingCopies()
        {
            string folder = RunUpdaterCore(dir =>
            {
                File.WriteAllText(Path.Combine(dir, "a.txt"), "old");
                File.WriteAllText(Path.Combine(dir, "a.txt.update"), "new");
                File.WriteAllText(Path.Combine(dir, "b.txt"), "kept");
            }, "'\"a.txt\"' b.txt");

            Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "a.txt")));
            Assert.False(File.Exists(Path.Combine(folder, "a.txt.update")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(folder, "b.txt")));
            string log = File.ReadAllText(Path.Combine(folder, "updater.log"));
            Assert.Contains("INFO", log);
            // Matches the logged message word for word, so changing its text breaks this test.
            Assert.Contains("File a.txt updated successfuly.", log);
        }

        [Fact]
        public void WithoutArgumentsTheUpdatersOwnFilesAreSwapped()
        {
            string[] names = { "StringHelper.dll", "Newtonsoft.Json.dll", "Updater.exe" };
            string folder = RunUpdaterCore(dir =>
            {
                foreach (string name in names)
                {
                    File.WriteAllText(Path.Combine(dir, name), "old");
                    File.WriteAllText(Path.Combine(dir, name + ".update"), "new " + name);
                }
            }, "");

            foreach (string name in names)
            {
                Assert.Equal("new " + name, File.ReadAllText(Path.Combine(folder, name)));
                Assert.False(File.Exists(Path.Combine(folder, name + ".update")));
            }
        }

        [Fact]
        public void AFailedSwapIsLoggedAndTheManagerStillStarts()
        {
            string folder = RunUpdaterCore(dir =>
            {
                // A folder named a.txt makes the swap fail. The pending copy must survive, and the
                // helper has already required the manager to start.
                Directory.CreateDirectory(Path.Combine(dir, "a.txt"));
                File.WriteAllText(Path.Combine(dir, "a.txt.update"), "new");
            }, "a.txt");

            Assert.Contains("ERROR", File.ReadAllText(Path.Combine(folder, "updater.log")));
            Assert.True(File.Exists(Path.Combine(folder, "a.txt.update")));
        }
    }
}
