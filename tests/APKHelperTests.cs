/*
 * xUnit tests that run APKHelper on a prebuilt sample APK and on zip archives built with
 * SharpZipLib in fresh temporary folders. NewFolder and MakeZip build the inputs, each test calls
 * one APKHelper method, and the asserts pin down its outputs. These cover the returned names and
 * paths, the renaming rules and the error texts. The last test reads its result from the static
 * AdbHelper.ClientPrememorry instead of a return value.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace AdbTools.Tests
{
    /// <summary>
    /// APKHelper's jobs on an APK made by aapt (tests/data/app.apk) and on archives made here.
    /// </summary>
    public class APKHelperTests
    {
        /// <summary>
        /// The path resolves against the test assembly's folder, so data/app.apk has to be copied
        /// next to the built tests.
        /// </summary>
        private static readonly string Apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "app.apk");

        /// <summary>
        /// A fresh empty folder for one test.
        /// </summary>
        private static string NewFolder()
        {
            // A GUID suffix keeps each test's folder apart across tests and runs, and nothing
            // deletes these folders afterwards.
            string dir = Path.Combine(Path.GetTempPath(), "adbtools-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Writes a zip archive holding the given entries.
        /// </summary>
        private static string MakeZip(string dir, string name, params Tuple<string, byte[]>[] entries)
        {
            string path = Path.Combine(dir, name);
            // Disposing the ZipOutputStream finishes the archive and closes the file, so the
            // returned path is complete.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(path)))
            {
                foreach (Tuple<string, byte[]> entry in entries)
                {
                    // Entries are written in the order given, under exactly the names given.
                    zip.PutNextEntry(new ZipEntry(entry.Item1));
                    zip.Write(entry.Item2, 0, entry.Item2.Length);
                }
            }
            return path;
        }

        [Fact]
        public void GetAPKInforReadsPackageLabelAndVersion()
        {
            string apkName, softnam, banben;
            APKHelper.GetAPKInfor(Apk, out apkName, out softnam, out banben);
            Assert.Equal("org.adbtools.sample", apkName);
            Assert.Equal("Sample Tool", softnam);
            Assert.Equal("2.5.1", banben);
        }

        [Fact]
        public void GetIcoReadsTheIconOutOfTheApk()
        {
            using (Bitmap icon = APKHelper.GetIco(Apk))
            {
                // The sample's icon is 24 by 16, so this checks that the icon is decoded to a
                // bitmap of that size, not just found.
                Assert.Equal(new Size(24, 16), icon.Size);
            }
        }

        [Fact]
        public void UnZipFileRejectsAnEmptyOrMissingArchive()
        {
            string err;
            // An empty path and a missing file each give null, and each sets its own message in
            // err.
            Assert.Null(APKHelper.UnZipFile("", "icon.png", out err));
            Assert.Equal("压缩文件不能为空！", err);
            Assert.Null(APKHelper.UnZipFile(Path.Combine(NewFolder(), "none.zip"), "icon.png", out err));
            Assert.Equal("压缩文件不存在！", err);
        }

        [Fact]
        public void UnZipEbookWritesTextAndCoverUnderFreeNames()
        {
            string dir = NewFolder();
            byte[] text = Encoding.UTF8.GetBytes("第一章");
            // Any bytes serve as a cover here, because the test only compares them byte for byte
            // after extraction.
            byte[] cover = File.ReadAllBytes(Apk);
            // A file in the working directory named like the cover entry is none of the archive's.
            string unrelated = Path.GetFullPath("cover-" + Guid.NewGuid().ToString("N") + ".png");
            // Creating this file first lets the test check that extraction neither deletes nor
            // reuses a same-named file outside the target.
            File.WriteAllText(unrelated, "");
            string zip = MakeZip(dir, "book.zip", Tuple.Create("book.txt", text), Tuple.Create(Path.GetFileName(unrelated), cover));
            // The expected paths below show the text landing directly in target and the cover
            // under an Image subfolder. The cover takes the text's base name, so the entry
            // cover-....png comes out as book.png.
            string target = Path.Combine(dir, "out") + Path.DirectorySeparatorChar;
            string ebookPath, ebookImagePath;

            APKHelper.UnZipEbook(zip, target, out ebookPath, out ebookImagePath);
            Assert.Equal(text, File.ReadAllBytes(ebookPath));
            Assert.Equal(cover, File.ReadAllBytes(ebookImagePath));
            Assert.Equal(Path.Combine(dir, "out", "book.txt"), Path.GetFullPath(ebookPath));
            Assert.Equal(Path.Combine(dir, "out", "Image", "book.png"), Path.GetFullPath(ebookImagePath));
            Assert.True(File.Exists(unrelated));
            File.Delete(unrelated);

            // Extracting again into the same folder finds both names taken, so each output gets
            // the suffix (1).
            APKHelper.UnZipEbook(zip, target, out ebookPath, out ebookImagePath);
            Assert.Equal("book(1).txt", Path.GetFileName(ebookPath));
            Assert.Equal("book(1).png", Path.GetFileName(ebookImagePath));
            Assert.Equal(text, File.ReadAllBytes(ebookPath));

            // Both entries carry the same bytes, so this only shows that an extra non-.txt entry
            // ahead of the text still yields a readable text file.
            string mixed = MakeZip(dir, "mixed.zip", Tuple.Create("notes.md", text), Tuple.Create("book.txt", text));
            APKHelper.UnZipEbook(mixed, target, out ebookPath, out ebookImagePath);
            Assert.Equal(text, File.ReadAllBytes(ebookPath));
        }

        [Fact]
        public void CopyFileReSetnameDiscSkipsTakenNames()
        {
            string dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "a.txt"), "");
            File.WriteAllText(Path.Combine(dir, "a(1).txt"), "");
            // With a.txt and a(1).txt already present, the counter climbs past taken names and
            // returns a(2).txt in the same folder.
            Assert.Equal(Path.Combine(dir, "a(2).txt"), APKHelper.CopyFileReSetnameDisc(Path.Combine(dir, "a.txt")));
        }

        [Fact]
        public void GetHardDiskFreeSpaceFillsClientPrememorry()
        {
            // Real sizes are never negative, so presetting -1 proves that the call writes both
            // fields.
            AdbHelper.ClientPrememorry.sdfree = -1;
            AdbHelper.ClientPrememorry.sdsum = -1;
            APKHelper.GetHardDiskFreeSpace("/");
            DriveInfo root = new DriveInfo("/");
            Assert.Equal(root.TotalSize, AdbHelper.ClientPrememorry.sdsum);
            // Free space changes between the call and this check, so it is only range-checked,
            // while the total must match DriveInfo exactly.
            Assert.InRange(AdbHelper.ClientPrememorry.sdfree, 1, root.TotalSize);
        }
    }
}
