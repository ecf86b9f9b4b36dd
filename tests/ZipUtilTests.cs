using System.IO;
using System.Linq;
using FGDConverter;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Tests
{
    public class ZipUtilTests : TempDirTests
    {
        private string MakeSource()
        {
            string src = Path.Combine(dir, "src");
            Directory.CreateDirectory(Path.Combine(src, "sub"));
            File.WriteAllText(Path.Combine(src, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "beta");
            return src;
        }

        private static void AssertSameFiles(string extracted)
        {
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(extracted, "a.txt")));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(extracted, "sub", "b.txt")));
        }

        [Fact]
        public void ZipToFileAndUnZipIntoFolderNamedAfterTheZip()
        {
            string zipPath = Path.Combine(dir, "data.zip");
            // The trailing separator must not leak into entry names.
            ZipUtil.Zip(MakeSource() + Path.DirectorySeparatorChar, zipPath);

            using (ZipFile zip = new ZipFile(zipPath))
            {
                Assert.Equal(new[] { "a.txt", "sub/b.txt" }, zip.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
            }
            var paths = ZipUtil.UnZip(zipPath, Path.Combine(dir, "out"), true);

            Assert.Equal(2, paths.Count);
            // The files land in "out/data", named after "data.zip".
            AssertSameFiles(Path.Combine(dir, "out", "data"));
        }

        [Fact]
        public void ZipToMemoryStreamAndUnZipFromStream()
        {
            MemoryStream zipped = ZipUtil.Zip(MakeSource());

            ZipUtil.UnZip(zipped, Path.Combine(dir, "out"));

            AssertSameFiles(Path.Combine(dir, "out"));
        }

        [Fact]
        public void UnZipSkipsEntryLeadingOutsideTheExtractFolder()
        {
            MemoryStream ms = new MemoryStream();
            // IsStreamOwner = false keeps ms open after the archive is finished, so it can be
            // rewound and read.
            using (ZipOutputStream zos = new ZipOutputStream(ms) { IsStreamOwner = false })
            {
                foreach (string name in new[] { "../evil.txt", "good.txt" })
                {
                    zos.PutNextEntry(new ZipEntry(name));
                    zos.Write(new byte[] { 1, 2 }, 0, 2);
                }
            }
            ms.Position = 0;
            string extractDir = Path.Combine(dir, "out");

            var paths = ZipUtil.UnZip(ms, extractDir);

            // "../evil.txt" would resolve to dir/evil.txt, outside "out", so only good.txt is
            // written and listed.
            Assert.Equal(new[] { Path.Combine(extractDir, "good.txt") }, paths);
            Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));
        }
    }
}
