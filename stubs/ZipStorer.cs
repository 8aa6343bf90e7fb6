// Stand-in for ZipStorer, a third-party zip library that no package registry here serves.
// It holds only the members that the Updater's MainWindow calls and hands the work on to
// System.IO.Compression.ZipArchive.
using System.Collections.Generic;
using System.IO;

namespace System.IO.Compression
{
    public class ZipStorer : IDisposable
    {
        public class ZipFileEntry
        {
            public string FilenameInZip;
            internal ZipArchiveEntry ArchiveEntry;
        }

        private ZipArchive archive;

        public static ZipStorer Open(string filename, FileAccess access)
        {
            var mode = access == FileAccess.Read ? ZipArchiveMode.Read : ZipArchiveMode.Update;
            return new ZipStorer { archive = new ZipArchive(new FileStream(filename, FileMode.Open, access), mode) };
        }

        public List<ZipFileEntry> ReadCentralDir()
        {
            var entries = new List<ZipFileEntry>();
            foreach (ZipArchiveEntry archiveEntry in archive.Entries)
            {
                entries.Add(new ZipFileEntry { FilenameInZip = archiveEntry.FullName, ArchiveEntry = archiveEntry });
            }
            return entries;
        }

        /// <summary>
        /// Returns nothing and leaves the extracted file with the time of writing, whereas
        /// ZipStorer's ExtractFile returns a bool and sets the file's times from the entry.
        /// </summary>
        public void ExtractFile(ZipFileEntry entry, string filename)
        {
            if (entry.FilenameInZip.EndsWith("/"))
            {
                Directory.CreateDirectory(filename);
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            using (Stream input = entry.ArchiveEntry.Open())
            using (FileStream output = File.Create(filename))
            {
                input.CopyTo(output);
            }
        }

        public void Close()
        {
            archive?.Dispose();
            archive = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
