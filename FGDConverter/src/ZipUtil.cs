/*
 * Extracts zip archives into a folder and builds zip archives from a folder tree, using
 * SharpZipLib streams. The unzip overloads lead to the stream version: the path overloads open the
 * archive or make a subfolder for it, and the stream version writes each file entry under the
 * target folder and returns the written paths. The zip overloads lead to the stream version, which
 * stores every file under the folder by its relative path with its CRC and size. The memory and
 * file overloads create and close the output stream. A geometry-type enum is declared alongside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;
namespace FGDConverter
{
    /// <summary>
    /// Specifies the type of geometry
    /// </summary>
    public enum FgdGeometryType
    {
        pos = 1, 
        loc = 3,
        area = 5
    }

    public class ZipUtil
    {
        /// <summary>
        /// unzips file
        /// </summary>
        public static List<String> UnZip(String zipPath, String extractDir, Boolean isCreateUnZipDir)
        {
            // When set, output goes into a subfolder named after the archive without its
            // extension, so "data/a.zip" into "out" becomes "out/a", created if missing.
            if (isCreateUnZipDir)
            {
                extractDir += Path.DirectorySeparatorChar;
                extractDir += Path.GetFileNameWithoutExtension(zipPath);
                if (!Directory.Exists(extractDir))
                    Directory.CreateDirectory(extractDir);
            }
            return UnZip(zipPath, extractDir);
        }
        public static List<String> UnZip(String zipPath, String extractDir)
        {
            // The archive is opened with FileShare.Read, so others may still read it, and it is
            // closed once extraction returns.
            using (FileStream reader = new FileStream(zipPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return ZipUtil.UnZip(reader, extractDir);
            }
        }
        public static List<String> UnZip(Stream zipFileStream, String extractDir)
        {
            List<String> dsPaths = new List<String>();
            // An empty or null target means the current directory. The trailing separator stops
            // the prefix test below from accepting a sibling such as "out2" for "out".
            String baseDir = Path.GetFullPath(String.IsNullOrEmpty(extractDir) ? "." : extractDir);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            using (ZipInputStream zipInStream = new ZipInputStream(zipFileStream))
            {
                ZipEntry entry;

                while ((entry = zipInStream.GetNextEntry()) != null)
                {
                    // Directory entries are skipped, and folders are created from each file
                    // entry's own path instead.
                    if (!entry.IsDirectory)
                    {
                        string fileName = Path.GetFileName(entry.Name);

                        string targetDir = Path.Combine(extractDir, Path.GetDirectoryName(entry.Name));
                        string targetPath = Path.Combine(targetDir, fileName);

                        // Entries that resolve outside the base folder are skipped, with case
                        // ignored. For example, "../x.txt" under "/out" resolves to "/x.txt",
                        // which lacks the "/out/" prefix.
                        if (!Path.GetFullPath(targetPath).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                            continue;

                        Directory.CreateDirectory(targetDir);

                        // FileMode.Create overwrites an existing file with the same name.
                        using (FileStream fw = new FileStream(targetPath, FileMode.Create, FileAccess.Write, FileShare.Write))
                        {
                            byte[] buffer = new byte[2048];
                            // Copies the current entry in 2 KB blocks until Read returns 0 at the
                            // entry's end.
                            int blocksize = zipInStream.Read(buffer, 0, buffer.Length);

                            while (blocksize > 0)
                            {
                                fw.Write(buffer, 0, blocksize);
                                blocksize = zipInStream.Read(buffer, 0, buffer.Length);
                            }
                        }
                        dsPaths.Add(targetPath);
                    }
                }
            }
            return dsPaths;
        }
        public static MemoryStream Zip(String targetDir)
        {
            Stream os = null;
            try
            {
                os = new MemoryStream();
                ZipUtil.Zip(targetDir, ref os);
                // Returns a new stream over a copy of the bytes, positioned at 0, because the
                // original stream is closed in the finally block.
                return new MemoryStream(((MemoryStream)os).ToArray());
            }
            finally
            {
                if (os != null)
                    os.Close();
            }
        }
        public static void Zip(String targetDir, String zipPath)
        {
            Stream os = null;
            try
            {
                os = new FileStream(zipPath, FileMode.Create, FileAccess.Write, FileShare.Write);
                ZipUtil.Zip(targetDir, ref os);
            }
            finally
            {
                if (os != null)
                    os.Close();
            }
        }
        public static void Zip(String targetDir, ref Stream writer)
        {
            // Files in all subfolders are included, but empty folders produce no entries.
            String[] fileNames = Directory.GetFiles(targetDir, "*", SearchOption.AllDirectories);

            Crc32 crc32 = new Crc32();
            using (ZipOutputStream zipOutStream = new ZipOutputStream(writer))
            {
                foreach (String fileName in fileNames)
                {
                    // Names are relative to the folder, so "dir/sub/a.txt" under "dir" becomes
                    // "sub/a.txt".
                    String entryName = Path.GetRelativePath(targetDir, fileName);
                    ZipEntry zipEntry = new ZipEntry(entryName);

                    byte[] data;
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        data = new byte[fileStream.Length];
                        fileStream.Read(data, 0, data.Length);
                    }

                    // The CRC is reset for each file so that an entry's checksum covers only its
                    // own bytes. The CRC and size are set before PutNextEntry.
                    crc32.Reset();
                    crc32.Update(data);
                    zipEntry.Crc = crc32.Value;
                    zipEntry.Size = data.Length;
                    // Entries are stamped with the time of zipping, not the file's own time.
                    zipEntry.DateTime = DateTime.Now;
                    zipOutStream.PutNextEntry(zipEntry);
                    zipOutStream.Write(data, 0, data.Length);
                }
            }
        }
    }

}
