// Example for plugin authors: one plugin class that implements both IPlugin and IPluginNew, and a
// Main that does the manager's part. Usage: PluginExample <game folder>
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using PluginManager;

namespace PluginExample
{
    /// <summary>
    /// Every interface member funnels into the three private static workers below, so both plugin
    /// contracts write, delete and check the same kind of file. The IPlugin overloads name that
    /// file after getPluginName, and the IPluginNew overloads after the PluginName the caller
    /// passes.
    /// </summary>
    public class ExamplePlugin : IPlugin, IPluginNew
    {
        public string getPluginName => "ExamplePlugin";
        public int getPluginHashID => 0;
        public int getPluginState => 0;
        public Image getPluginIcon => null;
        public Image getPluginBackgroud => null;
        public int getPluginID => 1;
        public int getRequireFreeSpaceonHDD => 1;
        public string getEXEname => "game.exe";
        public string getEXEversion => "1.0.0.0";
        public string getCZversion => "1.0";
        public string getReleaseDate => "15.12.2026";
        public string getInstallationInstructions => "Writes one file into the game folder.";
        public string getInstallButtonLabel => "Install";
        public string getUnInstallButtonLabel => "Uninstall";
        public string getVerificationButtonLabel => "File Verification";
        public int getInstallType => 0;
        public string getReadMe => "Example plugin: installs one file named after the plugin.";
        public string get_Done_By_Team => "Example team";
        public string getPluginTemplateVersion => "1";
        public bool getPluginHasExternalData => false;

        public Task<int> doInstall(IProgress<Tuple<int, string>> progress, CancellationToken ct, string GameRootPath)
        {
            // The lambda adapts the workers' (percent, message) callback to the caller's
            // IProgress. A null progress is only touched inside Task.Run, so it faults the
            // returned task with a NullReferenceException instead of throwing from this call.
            return Install(GameRootPath, getPluginName, (percent, message) => progress.Report(Tuple.Create(percent, message)), ct);
        }

        public Task<int> doUnInstall(IProgress<Tuple<int, string>> progress, CancellationToken ct, string GameRootPath)
        {
            return UnInstall(GameRootPath, getPluginName, (percent, message) => progress.Report(Tuple.Create(percent, message)), ct);
        }

        public Task<bool> doVerification(IProgress<Tuple<int, string>> progress, CancellationToken ct, string GameRootPath)
        {
            return Verify(GameRootPath, getPluginName, (percent, message) => progress.Report(Tuple.Create(percent, message)), ct);
        }

        public Task<int> doInstall(IProgress<Tuple<int, string, int>> progress, CancellationToken ct, string GameRootPath, string PluginName, List<string> PluginParameters)
        {
            // Same adaptation for the three-item tuple, whose last item is always sent as 0. With
            // PluginName "ExamplePluginNew" the file becomes ExamplePluginNew.txt, not
            // ExamplePlugin.txt.
            return Install(GameRootPath, PluginName, (percent, message) => progress.Report(Tuple.Create(percent, message, 0)), ct);
        }

        public Task<int> doUnInstall(IProgress<Tuple<int, string, int>> progress, CancellationToken ct, string GameRootPath, string PluginName, List<string> PluginParameters)
        {
            return UnInstall(GameRootPath, PluginName, (percent, message) => progress.Report(Tuple.Create(percent, message, 0)), ct);
        }

        public Task<bool> doVerification(IProgress<Tuple<int, string, int>> progress, CancellationToken ct, string GameRootPath, string PluginName, List<string> PluginParameters)
        {
            return Verify(GameRootPath, PluginName, (percent, message) => progress.Report(Tuple.Create(percent, message, 0)), ct);
        }

        /// <summary>
        /// All three workers build the path here, which keeps install, uninstall and verify pointed
        /// at one file: root "/games/x" and name "ExamplePlugin" give "/games/x/ExamplePlugin.txt".
        /// </summary>
        private static string PluginFile(string GameRootPath, string PluginName)
        {
            return Path.Combine(GameRootPath, PluginName + ".txt");
        }

        // Returns -1 when cancelled, as the contract asks, and 0 when done.
        private static Task<int> Install(string GameRootPath, string PluginName, Action<int, string> report, CancellationToken ct)
        {
            // Cancellation is checked once, before any report or file access. A cancel that
            // arrives after that point does not stop the write, and an IO failure such as a
            // missing folder faults the task instead of returning a code.
            return Task.Run(() =>
            {
                if (ct.IsCancellationRequested) return -1;
                report(0, "Writing " + PluginFile(GameRootPath, PluginName));
                // Overwrites any existing file, so installing twice still returns 0; the file
                // holds just the plugin name.
                File.WriteAllText(PluginFile(GameRootPath, PluginName), PluginName);
                report(100, "Installed " + PluginName);
                return 0;
            });
        }

        private static Task<int> UnInstall(string GameRootPath, string PluginName, Action<int, string> report, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                if (ct.IsCancellationRequested) return -1;
                report(0, "Removing " + PluginFile(GameRootPath, PluginName));
                // File.Delete raises no error when the file is already gone, so uninstalling
                // without an install still reports 100 and returns 0.
                File.Delete(PluginFile(GameRootPath, PluginName));
                report(100, "Uninstalled " + PluginName);
                return 0;
            });
        }

        private static Task<bool> Verify(string GameRootPath, string PluginName, Action<int, string> report, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                // Cancellation and a missing file both give false, so a caller cannot tell them
                // apart from the result alone.
                if (ct.IsCancellationRequested) return false;
                report(100, "Checked " + PluginFile(GameRootPath, PluginName));
                return File.Exists(PluginFile(GameRootPath, PluginName));
            });
        }
    }

    // Prints each report at once, in order (Progress<T> would post it to another thread).
    class ConsoleProgress<T> : IProgress<T>
    {
        /// <summary>
        /// Runs on the thread that reports, which for the workers is a pool thread; a tuple prints
        /// as "(0, Writing /games/x/ExamplePlugin.txt)".
        /// </summary>
        public void Report(T value)
        {
            Console.WriteLine("  progress " + value);
        }
    }

    class Program
    {
        static int Main(string[] args)
        {
            // Exit code 1 covers both a wrong argument count and a folder that does not exist,
            // before any file is touched.
            if (args.Length != 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("Usage: PluginExample <existing game folder>");
                return 1;
            }
            string root = args[0];
            // The source is never cancelled, so the -1 and false branches in the workers are not
            // reached from this Main.
            CancellationToken ct = new CancellationTokenSource().Token;

            IPlugin plugin = new ExamplePlugin();
            var progress = new ConsoleProgress<Tuple<int, string>>();
            Console.WriteLine($"IPlugin {plugin.getPluginName}:");
            // Result blocks until each task ends, which keeps the four calls in order; the
            // expected output is 0, True, 0, False, because the check after uninstall finds no
            // file. A faulted task rethrows here as an AggregateException and ends Main without
            // returning 0.
            Console.WriteLine($"install returned {plugin.doInstall(progress, ct, root).Result}");
            Console.WriteLine($"verified {plugin.doVerification(progress, ct, root).Result}");
            Console.WriteLine($"uninstall returned {plugin.doUnInstall(progress, ct, root).Result}");
            Console.WriteLine($"verified {plugin.doVerification(progress, ct, root).Result}");

            IPluginNew pluginNew = new ExamplePlugin();
            var progressNew = new ConsoleProgress<Tuple<int, string, int>>();
            var parameters = new List<string>();
            const string name = "ExamplePluginNew";
            Console.WriteLine($"IPluginNew {name}:");
            Console.WriteLine($"install returned {pluginNew.doInstall(progressNew, ct, root, name, parameters).Result}");
            Console.WriteLine($"verified {pluginNew.doVerification(progressNew, ct, root, name, parameters).Result}");
            Console.WriteLine($"uninstall returned {pluginNew.doUnInstall(progressNew, ct, root, name, parameters).Result}");
            Console.WriteLine($"verified {pluginNew.doVerification(progressNew, ct, root, name, parameters).Result}");
            return 0;
        }
    }
}
