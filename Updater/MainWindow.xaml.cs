/*
 * Runs the update when the window loads. If the manager executable is in the base folder, the
 * newest service entry's version is compared with the executable's file version. On a mismatch the
 * matching zip is downloaded with progress shown, extracted over the installation and then
 * deleted. The manager is then started and the updater shuts down, and every failure is written to
 * updater.log and also ends in shutdown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.IO.Compression;
using StringHelper;

namespace Updater
{
    /// <summary>
    /// Interakční logika pro MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Path of the manager executable, set on load and used both to read its version and to
        /// start it.
        /// </summary>
        private string LocManagerEXEpath;

        public MainWindow()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LocManagerEXEpath = AppDomain.CurrentDomain.BaseDirectory + "\\CZManagerV2.exe";
            string fileName = "";
            try
            {
                if (File.Exists(LocManagerEXEpath))
                {
                    General api = new General();
                    var updatesList = await api.GetUpdate();
                    // The newest entry is the one with the highest id, not the highest version or
                    // latest release date; a null list leaves lastOne null, so nothing is
                    // downloaded.
                    var lastOne = updatesList?.OrderByDescending(u => u.id).FirstOrDefault();

                    txtNews.Text = lastOne?.note;

                    FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(LocManagerEXEpath);

                    string version = $"{myFileVersionInfo.FileMajorPart}.{myFileVersionInfo.FileMinorPart}.{myFileVersionInfo.FileBuildPart}.{myFileVersionInfo.FilePrivatePart}";

                    if (lastOne != null && version != lastOne.version)
                    {
                        fileName = $"update_{lastOne.version}.zip";
                        // Awaiting here keeps extraction from starting before the file is
                        // complete; a failed download faults this task and lands in the outer
                        // catch.
                        await DownloadFileAsync(StringHelperClass.API_DOWN + $"/updates/{fileName}", fileName);
                    }
                }
                else
                {
                    AddToGlobalLog("(UPDATER)ManagerEXE", "Cannot find manager.exe file.", QuataNix.clsLogging.logType.ERROR);
                    Application.Current.Shutdown();
                }

                // fileName stays empty when the executable is missing, the list is unavailable or
                // the versions match, so extraction is skipped in those cases.
                if (fileName != "")
                using (ZipStorer zip = ZipStorer.Open(AppDomain.CurrentDomain.BaseDirectory + fileName, FileAccess.Read))
                {
                    
                    List<ZipStorer.ZipFileEntry> dir = zip.ReadCentralDir();
                    foreach (ZipStorer.ZipFileEntry entry in dir)
                    {
                        try
                        {
                            // These libraries are loaded by this updater itself, so overwriting
                            // them while it runs would fail.
                            if (entry.FilenameInZip == "Newtonsoft.Json.dll" || entry.FilenameInZip == "StringHelper.dll")
                            {
                                AddToGlobalLog("(UPDATER)Skipping", $"Skipping file: {entry.FilenameInZip} it is used by update, so it cannot be updated on the fly.", QuataNix.clsLogging.logType.DEBUG);
                            }else 
                            zip.ExtractFile(entry, GetPathInsideBase(AppDomain.CurrentDomain.BaseDirectory, entry.FilenameInZip));
                        }
                        catch (Exception ex)
                        {
                            AddToGlobalLog("(UPDATER)Extract ZIP", ex.Message, QuataNix.clsLogging.logType.ERROR);
                            // A failing entry is logged and skipped, so the remaining files are
                            // still extracted.
                            continue;
                        }
                    }
                    zip.Close();
                }

                Thread.Sleep(2000);

                try
                {
                    // With an empty fileName the path is the base folder itself, and File.Exists
                    // reports false for a directory, so nothing is deleted.
                    if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + fileName))
                    {
                        File.Delete( AppDomain.CurrentDomain.BaseDirectory + fileName);
                    }
                }
                catch (Exception ex)
                {

                    AddToGlobalLog("(UPDATER)Remove ZIP", ex.Message, QuataNix.clsLogging.logType.ERROR);
                }

                Process.Start(LocManagerEXEpath);
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                AddToGlobalLog("(UPDATER)Load", ex.Message, QuataNix.clsLogging.logType.ERROR);
                Application.Current.Shutdown();
            }


        }

        /// <summary>
        /// Resolves an entry path under baseDir and throws IOException when the result lands
        /// outside it. The trailing separator stops C:\App from accepting C:\AppOld\x.dll by prefix
        /// match; ..\x.dll resolves to C:\x.dll and is rejected.
        /// </summary>
        private static string GetPathInsideBase(string baseDir, string relativePath)
        {
            string root = Path.GetFullPath(baseDir);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(Path.Combine(root, relativePath));
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException($"Entry {relativePath} lies outside the target folder.");
            }
            return fullPath;
        }

        private bool RemoveUpdate(string fileName)
        {
            try
            {
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + fileName))
                {
                    Task.Delay(100);
                    File.Delete(AppDomain.CurrentDomain.BaseDirectory + fileName);
                }

                return true;
            }
            catch (Exception ex)
            {
                AddToGlobalLog("(UPDATER)Remove ZIP", ex.Message, QuataNix.clsLogging.logType.ERROR);
                return false;
            }
        }

        private async Task DownloadFileAsync(string url, string filename)
        {
            lblStateOfActualization.Content = filename;

            CWebDownloadOwn client = new CWebDownloadOwn();
            // Sends Basic authentication built from StringHelperClass.DownloadAccounPair, encoded
            // as ASCII and then Base64.
            client.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(StringHelperClass.DownloadAccounPair)));
            client.Timeout = 60000;

            // WebClient raises these events on the UI thread that started the download, so the
            // handlers can set controls directly.
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += client_DownloadFileCompleted;

            await client.DownloadFileTaskAsync(new Uri(url), AppDomain.CurrentDomain.BaseDirectory + filename);
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            pbProgress.Value = e.ProgressPercentage;
            lblPercentDone.Text = e.ProgressPercentage.ToString() + " %";
        }
        /// <summary>
        /// Only logs the outcome. The rethrow is caught right away, so nothing escapes the handler,
        /// and the awaiting caller sees a failure through the faulted task.
        /// </summary>
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                try
                {
                    AddToGlobalLog("(UPDATER)e.Cancelled", e.Error.ToString(), QuataNix.clsLogging.logType.ERROR);
                    throw e.Error;
                }
                catch (Exception ex)
                {
                    AddToGlobalLog("(UPDATER)DownloadFileCompleted(Exception ex)", ex.Message, QuataNix.clsLogging.logType.ERROR);
                }
            }
            if (e.Cancelled)
            {
                AddToGlobalLog("(UPDATER)e.Cancelled", "Stahovani cancelled..", QuataNix.clsLogging.logType.WARNING);
            }

            AddToGlobalLog("(UPDATER)client_DownloadFileCompleted(Final)", e.ToString(), QuataNix.clsLogging.logType.WARNING);
        }

        /// <summary>
        /// A new logger is created on each call and writes to updater.log in the base folder; the
        /// method is static so it can be used without a window instance.
        /// </summary>
        public static void AddToGlobalLog(string code, string message, QuataNix.clsLogging.logType LogType = QuataNix.clsLogging.logType.INFO)
        {
            QuataNix.clsLogging clsGlobalLog = new QuataNix.clsLogging();
            clsGlobalLog.logfilename = AppDomain.CurrentDomain.BaseDirectory + "\\updater.log";
            clsGlobalLog.write(code, LogType, message, "LOG CONSTUCT", "");
        }
    }
}
