/*
 * Replaces files with their pending ".update" copies and then launches CZManagerV2.exe with
 * elevation. With arguments, each argument names a file; with none, three fixed file names are
 * used. Each swap deletes the current file, renames the ".update" copy into its place and appends
 * a line to updater.log. Any exception stops the remaining swaps and is logged as an error, but
 * the relaunch still runs.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace UpdaterCore
{
    class Program
    {
        public static void AddToGlobalLog(string code, string message, QuataNix.clsLogging.logType LogType = QuataNix.clsLogging.logType.INFO)
        {
            // A new logger is built on every call, and the log path comes from the executable's
            // base directory, so it does not depend on the working directory.
            QuataNix.clsLogging log = new QuataNix.clsLogging {logfilename = AppDomain.CurrentDomain.BaseDirectory + "\\updater.log"};
            log.write(code, LogType, message, "LOG CONSTUCT");
        }
        static void Main(string[] args)
        {
            Thread.Sleep(1000);
            String appnameupdate;
            try
            {
                if (args.Length > 0)
                {
                    for (var i = 0; i < args.Length; i++)
                    {
                        // Quote characters are stripped, so an argument like "C:\app\x.dll"
                        // becomes C:\app\x.dll; relative names resolve against the working
                        // directory.
                        appnameupdate = args[i].Replace("\"", "").Replace("'", "");
                        if (File.Exists(appnameupdate + ".update"))
                        {
                            // The old file is deleted first because File.Move throws when the
                            // destination exists; a failure here skips every later argument.
                            if (File.Exists(appnameupdate)) File.Delete(appnameupdate);
                            File.Move(appnameupdate + ".update", appnameupdate);
                            AddToGlobalLog("(UPDATER CORE)", $"File {appnameupdate} updated successfuly.");
                        }
                    }    
                }
                else
                {
                    // With no arguments, these three names are tried in order, each only if its
                    // ".update" copy exists.
                    appnameupdate = "StringHelper.dll";
                    if (File.Exists(appnameupdate + ".update"))
                    {
                        if (File.Exists(appnameupdate)) File.Delete(appnameupdate);
                        File.Move(appnameupdate + ".update", appnameupdate);
                        AddToGlobalLog("(UPDATER CORE)", $"File {appnameupdate} updated successfuly.");
                    }
                    appnameupdate = "Newtonsoft.Json.dll";
                    if (File.Exists(appnameupdate + ".update"))
                    {
                        if (File.Exists(appnameupdate)) File.Delete(appnameupdate);
                        File.Move(appnameupdate + ".update", appnameupdate);
                        AddToGlobalLog("(UPDATER CORE)", $"File {appnameupdate} updated successfuly.");
                    }
                    appnameupdate = "Updater.exe";
                    if (File.Exists(appnameupdate + ".update"))
                    {
                        if (File.Exists(appnameupdate)) File.Delete(appnameupdate);
                        File.Move(appnameupdate + ".update", appnameupdate);
                        AddToGlobalLog("(UPDATER CORE)", $"File {appnameupdate} updated successfuly.");
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message is recorded, not the stack trace.
                AddToGlobalLog("(UPDATER CORE)", e.Message, QuataNix.clsLogging.logType.ERROR);
            }
            Thread.Sleep(1000);
            // With UseShellExecute, the "runas" verb asks Windows to start the program elevated;
            // this call sits outside the try block.
            var psi = new ProcessStartInfo("CZManagerV2.exe")
            {
                UseShellExecute = true,
                Verb = "runas"
            };
            Process.Start(psi);
        }
    }
}

namespace QuataNix
{
    public class clsLogging
    {
        public enum logType
        {
            DEBUG,
            ERROR,
            WARNING,
            INFO
        }

        public string logfilename {get;set;}
        public void write(string subOrfunctionName, clsLogging.logType logtype, string MSG, string other1 = "", string other2 = "")
        {
            try
            {
                // The timestamp has minute precision and no seconds, wrapped in '#' marks.
                string datetime = DateTime.Now.ToString("# dd.MM.yyyy HH:mm #");
                string message = datetime + "  " + logtype.ToString() + "    Sub or Function name=" + subOrfunctionName + "    Message=" + MSG + "   Ex Command=" + other1 + "  " + other2 + "  ";
                File.AppendAllText(logfilename, message + Environment.NewLine);
            }
            catch (Exception EX1)
            {
                // Errors are written to the console instead of being rethrown, so a failed log
                // write never interrupts an update.
                Console.Write(EX1.Message);
            }
        }


    }

}
