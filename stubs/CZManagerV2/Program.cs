// Stand-in for the mod manager program (CZManagerV2.exe), a host program that is not rebuilt here.
// Both updaters start it when they are done; it only records that it was started.
using System;
using System.IO;

namespace CZManagerV2
{
    class Program
    {
        static void Main(string[] args)
        {
            File.AppendAllText("manager-started.txt", $"{DateTime.Now:O} started with [{string.Join(" ", args)}]" + Environment.NewLine);
            Console.WriteLine("CZManagerV2 stand-in started.");
        }
    }
}
