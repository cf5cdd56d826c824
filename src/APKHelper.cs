/*
 * Reads metadata and the icon from an APK by running the bundled aapt tool with "d badging" and
 * taking quoted values out of its text output, and unpacks ebook archives into a target folder.
 * GetAPKInfor and GetIco each start their own aapt process and read all of stdout. They then pass
 * that text to small parsers, each of which finds a marker and takes the text between the next
 * pair of single quotes. GetIco passes the path it finds inside the archive to UnZipFile, which
 * scans the APK as a zip stream and decodes the matching entry into a Bitmap. UnZipEbook uses
 * CopyFileReSetnameDisc to pick an unused .txt name, and GetHardDiskFreeSpace stores drive space
 * figures in AdbHelper.ClientPrememorry.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;
namespace AdbTools
{
    public static class APKHelper
    {
        /// <summary>
        /// 获取APK信息
        /// </summary>
        /// <param name="file">文件路径</param>
        /// <param name="apkName">包名</param>
        /// <param name="softnam">程序名称</param>
        /// <param name="banben">版本</param>
        public static void GetAPKInfor(string file, out string apkName, out string softnam, out string banben)
        {
            Process p = new Process();
            p.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory+"\\apktool\\aapt.exe";     //命令行程序,Android开发工具包Bulid-Tools的一个程序
            // The APK path is wrapped in double quotes so that a path containing spaces reaches
            // aapt as one argument.
            p.StartInfo.Arguments = "d badging \"" + file + "\"";
            p.StartInfo.UseShellExecute = false;       //是否使用Shell
            p.StartInfo.RedirectStandardInput = true; //接受来自调用程序的输入信息
            p.StartInfo.RedirectStandardOutput = true;//由调用程序获取输出信息
            p.StartInfo.RedirectStandardError = true;//重定向标准错误输出
            p.StartInfo.CreateNoWindow = true;       //不显示程序窗口
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.StandardOutputEncoding = UTF8Encoding.UTF8;
            p.Start();//启动程序
            // stderr is drained in the background so that a full error pipe cannot stall aapt.
            p.BeginErrorReadLine();
            // All of stdout is read before WaitForExit, because waiting first could hang once aapt
            // fills the output pipe and blocks while writing.
            string result = p.StandardOutput.ReadToEnd();//aapt输出的时utf8编码
            p.WaitForExit();
            p.Close();
            
            //提取apk的包名
            apkName = GetName(result);
            //提取apk的程序名字
            softnam = GetLable(result);
            //提取apk的版本
            banben = GetVersionName(result);
        }
        /// <summary>
        /// 获取apk的包名
        /// </summary>
        /// <param name="info">aapt返回的数据</param>
        /// <returns></returns>
        private static string GetName(string info)
        {
            string str = "package: name";
            // Example: for output containing package: name='com.example.app' versionCode='3', end
            // is the space before versionCode, the slice is package: name='com.example.app', and
            // the text between its first two quotes, com.example.app, is returned.
            int index = info.IndexOf(str, 0, info.Length);

            if (index < 0)
            {
                // Unlike the version and label parsers, a missing marker gives null here rather
                // than an empty string.
                return null;
            }

            int end = info.IndexOf(" ", index + str.Length);
            string result = info.Substring(index, end - index);
            int indxStart = result.IndexOf("'", 0);
            int indxEnd = result.IndexOf("'", indxStart+1);

            return result.Substring(indxStart+1, indxEnd - indxStart-1);
        }
        /// <summary>
        /// 获取apk的版本
        /// </summary>
        /// <param name="info">aapt返回的数据</param>
        /// <returns></returns>
        private static string GetVersionName(string info)
        {
            string str = "versionName";
            //返回一个索引。
            int index = info.IndexOf(str, 0, info.Length);

            if (index == -1)
            {
                return "";
            }

            // The value is looked for only up to the next CRLF after versionName, so if no CRLF
            // follows, an empty string is returned even when a value is present.
            int end = info.IndexOf("\r\n", index);
            if (end == -1)
            {
                return "";
            }
            string result = info.Substring(index, end - index);
            int indxStart = result.IndexOf("'", 0);
            int indxEnd = result.IndexOf("'", indxStart + 1);
            // When that line has no closing quote, the value runs to the end of the slice, which
            // is up to the line break.
            if (indxEnd == -1)
            {
                indxEnd = result.Length;
            }
            return result.Substring(indxStart + 1, indxEnd - indxStart - 1);
        }
        /// <summary>
        /// 获取apk的程序名字
        /// </summary>
        /// <param name="info">aapt返回的数据</param>
        /// <returns></returns>
        private static string GetLable(string info)
        {
            string str = "application: label";
            //返回一个索引。
            int index = info.IndexOf(str, 0, info.Length);

            if (index == -1)
            {
                return "";
            }
            // The label is taken between the first two single quotes after the marker, so it may
            // contain spaces, whereas GetName cuts its slice at the next space.
            int start = info.IndexOf("'", index + str.Length);
            int end = info.IndexOf("'", start + 1);

            return info.Substring(start + 1, end - start - 1);
        }
        /// <summary>
        /// 获取apk的图标
        /// </summary>
        /// <param name="file">文件路径</param>
        /// <returns></returns>
        public static Bitmap GetIco(string file)
        {
            Process p = new Process();
            p.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\apktool\\aapt.exe";     //命令行程序,Android开发工具包Bulid-Tools的一个程序
            p.StartInfo.Arguments = "d badging \"" + file + "\"";
            p.StartInfo.UseShellExecute = false;       //是否使用Shell
            p.StartInfo.RedirectStandardInput = true; //接受来自调用程序的输入信息
            p.StartInfo.RedirectStandardOutput = true;//由调用程序获取输出信息，；
            p.StartInfo.RedirectStandardError = true;//重定向标准错误输出
            p.StartInfo.CreateNoWindow = true;       //不显示程序窗口
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.StartInfo.StandardOutputEncoding = UTF8Encoding.UTF8;
            p.Start();//启动程序
            // GetIco runs aapt itself rather than reusing GetAPKInfor's output, so each call to it
            // costs its own aapt process.
            p.BeginErrorReadLine();
            string result = p.StandardOutput.ReadToEnd();//aapt输出的时utf8编码
            p.WaitForExit();
            p.Close();
            if (result == null)
            {
                return null;
            }
            FileInfo apkFile = new FileInfo(file);
            string str = "icon";
            //返回一个索引。
            int index = result.IndexOf(str, 0, result.Length);
            if (index == -1)
            {
                return null;
            }
            int end = result.IndexOf(" ", index + str.Length);
            string iconAttribute = result.Substring(index, end - index);
            int indxStart = iconAttribute.IndexOf("'", 0);
            int indxEnd = iconAttribute.IndexOf("'", indxStart + 1);
            string icopath = iconAttribute.Substring(indxStart + 1, indxEnd - indxStart - 1);
            string err = "";
            // The APK is opened a second time, now as a zip, and the err text from UnZipFile is
            // dropped, so callers see only null on failure.
            return UnZipFile(apkFile.FullName, icopath, out err);
        }
        /// <summary>
        /// 从压缩包中指定的文件中读取图片，返回指定文件的图片
        /// </summary>
        /// <param name="zipFilePath">压缩包的地址</param>
        /// <param name="icopath">图片在压缩包中的位置</param>
        /// <param name="err">返回错误信息</param>
        /// <returns>返回图片</returns>
        public static Bitmap UnZipFile(string zipFilePath, string icopath, out string err)
        {
            err = "";
            // Only the empty string is rejected here, and a null path falls through to
            // File.Exists, which returns false, so the caller gets the not-found message.
            if (zipFilePath == string.Empty)
            {
                err = "压缩文件不能为空！";
                return null;
            }
            if (!File.Exists(zipFilePath))
            {
                err = "压缩文件不存在！";
                return null;
            }
            try
            {
                //解压Zip
                using (ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath)))
                {
                    ZipEntry theEntry;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        // Entry names are compared exactly and case-sensitively with icopath, and
                        // the first match ends the scan; if no entry matches, the method returns
                        // null with an empty err.
                        if (icopath.Equals(theEntry.Name))
                        {
                            // A matching entry whose name ends in a directory separator has an
                            // empty file name, so it yields null.
                            string fileName = Path.GetFileName(theEntry.Name);

                            //从压缩流中读取图片
                            if (fileName != string.Empty)
                            {
                                // GDI+ needs the source stream for the bitmap's lifetime, and the zip
                                // stream is disposed when the using block exits, so the image is
                                // copied into a memory stream that the bitmap keeps; the copy leaves the
                                // memory stream at its end, so it is rewound for the bitmap to read.
                                MemoryStream ms = new MemoryStream();
                                s.CopyTo(ms);
                                ms.Position = 0;
                                return new Bitmap(ms);
                            }
                            return null;

                        }
                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure, including a corrupt archive or undecodable image, returns null with
                // the exception's message in err.
                err = ex.Message;
                return null;
            }
            return null;
        }
        /// <summary>
        /// 获取手机端sd卡的可用空间和总空间
        /// </summary>
        /// <param name="str_HardDiskName">手机sd卡在手机上的分区名，一般是"/sdcard/"</param>
        public static void GetHardDiskFreeSpace(string str_HardDiskName)
        {
            // Each local drive is compared by exact name with str_HardDiskName, so the argument
            // must match DriveInfo.Name as written, for example C:\ with its trailing backslash;
            // when nothing matches, AdbHelper.ClientPrememorry keeps its previous values.
            System.IO.DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (System.IO.DriveInfo drive in drives)
            {
                if (drive.Name == str_HardDiskName)
                {
                    AdbHelper.ClientPrememorry.sdfree  = drive.TotalFreeSpace;
                    AdbHelper.ClientPrememorry.sdsum = drive.TotalSize;
                }
            }
        }
        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="zipFilePath">要解压的文件的地址</param>
        /// <param name="ebookdirectory">要解压的文件的存储的地址</param>
        /// <param name="ebookPath">文件txt存储的地址</param>
        /// <param name="ebookImagePath">文本png图片的地址</param>
        public static void UnZipEbook(string zipFilePath, string ebookdirectory, out string ebookPath, out string ebookImagePath)
        {
            // The archive is opened before the try block, so a missing or unreadable file throws
            // to the caller instead of clearing the out values.
            ZipInputStream s = new ZipInputStream(File.OpenRead(zipFilePath));
            try
            {
                ZipEntry theEntry;
                // The image folder name is formed by appending Image directly to ebookdirectory,
                // with no separator added.
                string imageDirectory = ebookdirectory + "Image";
                // Both output paths are fixed before any entry is read: the text file keeps the
                // archive's base name, and the image takes the base name of the final text path,
                // so a text renamed to book(1).txt gives book(1).png.
                ebookPath = ebookdirectory +"\\"+Path.GetFileNameWithoutExtension(zipFilePath)+".txt";

                //如果文件已经存在，就取一个不存在的名字
                if (File.Exists(ebookPath))
                {
                    ebookPath = APKHelper.CopyFileReSetnameDisc(ebookPath);
                }
                ebookImagePath = imageDirectory +"\\"+ Path.GetFileNameWithoutExtension(ebookPath)+".png";
                //如果前面的名字可用，这个名字也会可用
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Folders are created only once an entry is seen, so an empty archive creates
                    // nothing yet still returns both paths.
                    if (!Directory.Exists(ebookdirectory))
                    {
                        Directory.CreateDirectory(ebookdirectory);//生成解压目录 
                    }
                    if (!Directory.Exists(imageDirectory))
                    {
                        Directory.CreateDirectory(imageDirectory);//生成解压目录 
                    }
                    string fileName = Path.GetFileName(theEntry.Name);
                    FileStream streamWriter = null;
                    if (fileName != string.Empty)
                    {
                        // Only .txt and .png entries get a target; any other entry is skipped.
                        if (Path.GetExtension(fileName) == ".txt")
                        {
                            streamWriter = File.Create(ebookPath);
                        }
                        if (Path.GetExtension(fileName) == ".png")
                        {
                            if (File.Exists(ebookImagePath))//这一块是针对压缩包里选了多个文件就会删除这个文件的问题
                            {
                                File.Delete(ebookImagePath);
                            }
                            streamWriter = File.Create(ebookImagePath);
                        }
                        if (streamWriter == null)
                        {
                            continue;
                        }
                        int size = 2048;
                        byte[] data = new byte[size];

                        while (true)
                        {
                            // ZipInputStream.Read returns 0 at the end of the current entry, so
                            // this loop copies exactly one entry in chunks of 2048 bytes.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {

                                break;
                            }
                        }
                        streamWriter.Close();
                    }

                }
                s.Close();
            }
            catch (Exception)
            {
                // Any failure during extraction sets both paths to empty strings, and that is how
                // callers learn that it failed.
                ebookPath = "";
                ebookImagePath = "";
            }
            finally
            {
                s.Close();
            }
        }
        /// <summary>
        ///  文件重新设置名字
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns>返回一个新的可用的没有使用的文件的名字</returns>
        public static string CopyFileReSetnameDisc(string path)
        {
            // Tries path as given, then inserts (1), (2) and so on before the extension until a
            // name is free. Example: if a.txt exists, the first pass splits at the last dot and
            // builds a(1).txt; if that also exists, its length now differs from the original, so
            // lastIndex is moved back over (1), leaving a, and a(2).txt is built.
            int i = 1;
            int originalLength = path.Length;//最初的文件名的长度
            while (true)
            {
                int currentLength = path.Length;//新文件名的长度
                int lastIndex = 0;//路径中最后一个.的位置
                //如果文件不存在，就返回这个文件名
                if (!File.Exists(path))
                {
                    break;
                }
                lastIndex = path.LastIndexOf(".");//获取文件路径中"."最后一次出现的地方的索引
                string pathWithoutExtension = "";//不包含扩展名的文件路径
                string extension = "";//扩展名
                // A renamed path is detected by length alone, and the first rename always changes
                // the length, so every later pass strips the previous (n).
                if (originalLength != currentLength)//如果文件名改变过了，使用这个，
                {
                    extension = path.Substring(lastIndex + 1);
                    // The suffix removed, (n), is 2 characters plus the digit count of i-1; at
                    // i=11 the previous suffix (10) is 4 characters, and lastIndex moves back
                    // 3+2-1=4.
                    lastIndex = lastIndex - 3 - (i - 1).ToString().Length + 1;//"("+i-1.ToString()+").".Length=3+(i-1).ToString().Length
                    pathWithoutExtension = path.Substring(0, lastIndex);//不包含扩展名的文件路径
                }
                else//如果没有改变过，
                {
                    pathWithoutExtension = path.Substring(0, lastIndex);//不包含扩展名的文件路径
                    extension = path.Substring(lastIndex + 1);//扩展名
                }
                path = new StringBuilder().Append(pathWithoutExtension).Append("(").Append(i).Append(").").Append(extension).ToString();
                i++;
            }
            return path;
        }
    }
}
