/*
 * Command-line entry that passes one APK path to APKHelper twice, first to GetAPKInfor for the
 * three text fields and then to GetIco for the icon. It exits with 2 when the argument count is
 * wrong and 0 otherwise.
 */
using System;
using System.Drawing;
using AdbTools;

namespace Example
{
    /// <summary>
    /// Prints an APK's package name, label, version and icon size through APKHelper.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: Example.exe <file.apk>");
                return 2;
            }
            string apkName, softnam, banben;
            APKHelper.GetAPKInfor(args[0], out apkName, out softnam, out banben);
            Console.WriteLine("package: " + apkName);
            Console.WriteLine("label:   " + softnam);
            Console.WriteLine("version: " + banben);
            Bitmap icon = APKHelper.GetIco(args[0]);
            // A null icon prints as none, so an APK without a readable icon never reaches Width or
            // Height.
            Console.WriteLine("icon:    " + (icon == null ? "none" : icon.Width + "x" + icon.Height));
            return 0;
        }
    }
}
