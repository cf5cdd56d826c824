/*
 * Builds a hardware-based identifier and reports it, together with the version and configuration
 * values, to a statistics service, storing some replies in a local file. ActivedRequest fills the
 * shared activeStr field with the first processor ID, the first board serial and an adapter MAC,
 * each prefixed by an underscore. CreatActivedString and CreatMDString both read that field, so
 * they give full results only after it is set. The content string and an MD5 check value, built
 * from the same fields plus a timestamp, go into the request path sent through Proxy.WebRequest.
 */
using System;
using System.Linq;
using System.Text;
using System.Management;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Security.Cryptography;

namespace AdbTools
{
    public static class ActivedStat
    {
         /// <summary>
         /// Holds _processorId_boardSerial_mac after ActivedRequest runs; it is empty until then
         /// and rebuilt from scratch on each call.
         /// </summary>
         private static string activeStr = "";
         /// <summary>
         /// 发送激活请求
         /// </summary>
         public static void ActivedRequest()
         {
             //获取CPU的ID
             ManagementClass processorClass = new ManagementClass("Win32_Processor");
             ManagementObjectCollection processors = processorClass.GetInstances();
             string processorId = null;

             // Only the first processor instance is used, because the loop breaks after one pass;
             // the board loop below works the same way.
             foreach (ManagementObject processor in processors)
             {                 
                     processorId = processor.Properties["ProcessorId"].Value.ToString();                 
                 break;
             }
             //先加入CPU的ID
             activeStr = "_" + processorId;
             //获取主板序列号
             ManagementClass boardClass = new ManagementClass("Win32_BaseBoard");
             ManagementObjectCollection boards = boardClass.GetInstances();
             string motherBoardId =null;
             foreach (ManagementObject board in boards)
             {
                 motherBoardId = board.Properties["SerialNumber"].Value.ToString();
                 break;
             }
             activeStr +="_"+ motherBoardId;//再加入主板序列号
             activeStr += "_" + GetNetCardMacAddress();//最后加入网卡物理地址
             // Unused, but it pays the first MD5.Create's start-up cost before the two DateTime.Now
             // reads below, and so keeps the gap between them short.
             MD5 md5 = MD5.Create();
             string url = @"http://www.channelstat.example/helper/api/channelstat/content/" + CreatActivedString() + "/verifystring/" + CreatMDString();
             string strRet = Proxy.WebRequest(url);
             //判断是否为空，不为空则继续
             if (string.IsNullOrEmpty(strRet))
             {
                 return;
             }
             // A reply that contains 100 anywhere is not saved, while any other non-empty reply
             // overwrites Actived.xml in the startup folder.
             if (!strRet.Contains("100"))
             {
                 string path = Application.StartupPath + "\\Actived.xml";
                 if (File.Exists(path))
                 {
                     File.WriteAllText(path,strRet);
                 }
                 else
                 {
                     File.Create(path).Close();//之前确定这个文件不存在
                     File.WriteAllText(path, strRet);
                 }
             }
         }  

        /// <summary>
        /// 获取网卡硬件地址
        /// </summary>
        /// <returns></returns>
        public static string GetNetCardMacAddress()
        {
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration"); //用于查询一些如系统账户的信息
            ManagementObjectCollection moc = mc.GetInstances();  //获取所有的网卡信息
            string mac = "";
            foreach (ManagementObject mo in moc) //遍历寻找IPEnabled的网卡，因为可能存在虚拟网卡
            {
                // Every IPEnabled adapter overwrites mac, so the last one enumerated wins; when
                // there is none, an empty string is returned.
                if ((bool)mo["IPEnabled"]) 
                {
                    mac = mo["MacAddress"].ToString(); //网卡参数还有包括"IPAddress"等
                }
            }
            return mac;
        }

        /// <summary>
        /// 获取物理硬件地址
        /// </summary>
        /// <returns></returns>
        public static string GetMacByIPConfig()
        {
            string macStr="";
            ProcessStartInfo startinfo = new ProcessStartInfo("ipconfig", "/all");
            startinfo.UseShellExecute = false;
            startinfo.RedirectStandardInput = true;
            startinfo.RedirectStandardOutput = true;
            startinfo.RedirectStandardError = true;
            startinfo.CreateNoWindow = true;
            //cmd进程
            Process pro = Process.Start(startinfo);
            //获取输出流
            StreamReader StrRead = pro.StandardOutput;
            string Line = StrRead.ReadLine();

            while (Line != null)
            {
                if (!(string.IsNullOrEmpty(Line)))
                {
                    Line = Line.Trim();
                    // Only lines that start with Physical Address match, so only English ipconfig
                    // output works; the last match wins and keeps the text after the first colon,
                    // including its leading space.
                    if (Line.StartsWith("Physical Address"))
                    {
                        macStr = Line.Substring(Line.IndexOf(":") + 1);
                    }
                }
                Line = StrRead.ReadLine();
            }
           pro.WaitForExit();//这行代码是关键，一定要加上
           pro.Close();
           StrRead.Close();
           return macStr;
        }

        /// <summary>
        /// 获取配置文件appSettings中的值
        /// </summary>
        /// <param name="InputStr">appSettings中的键名</param>
        /// <returns>对应的值，不存在时返回"N"</returns>
        public static string GetSettingString(string InputStr)
        {

            string SourceStr = System.Configuration.ConfigurationManager.AppSettings[InputStr];
            if (SourceStr != null)
            {
                return SourceStr;
            }
            return "N";
        }

        /// <summary>
        /// Returns the whole text of channel.ini in the startup folder, or _N_N when that file is
        /// absent.
        /// </summary>
        private static string loadChannelString()
        {
            string path = Application.StartupPath + "\\" + "channel.ini";
            if (File.Exists(path))
            {

                return File.ReadAllText(path);
            }
            else
            {
                return "_N_N";
            }

        }

        /// <summary>
        /// 构建激活请求的内容字符串
        /// </summary>
        /// <returns>激活请求的内容字符串</returns>
        private static string CreatActivedString()
        {
            string strTemp = Application.ProductVersion + "_" + ActivedStat.GetSettingString("Cid") + "_" + ActivedStat.GetSettingString("CSid");
            strTemp = strTemp+activeStr;
            strTemp = strTemp + "_"+System.DateTime.Now.ToString("yyyyMMddHHmmss");

            return strTemp;
        }

        /// <summary>
        /// 构建验证码
        /// </summary>
        /// <returns>验证码</returns>
        private static string CreatMDString()
        {
            string str = @"10001_" + Application.ProductVersion + "_" + ActivedStat.GetSettingString("Cid") + "_" + ActivedStat.GetSettingString("CSid");
            str = str + activeStr;
            MD5 md5 = MD5.Create();
            // The time is read again here, so it can differ from the one in the content string if
            // a second boundary passes between the two calls; a fixed suffix is appended before
            // hashing.
            str = str + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + "_YOUR_VERIFY_SALT";
            // Encoding.Default depends on the runtime, and on .NET Framework it is the system code
            // page, so non-ASCII values can hash differently across machines; BitConverter gives
            // dash-separated uppercase hex, and removing the dashes leaves 32 hex characters.
            byte[] hashBytes = md5.ComputeHash(Encoding.Default.GetBytes(str));
            str = BitConverter.ToString(hashBytes);
            str = str.Replace("-", "");

            return str;
        }

    }
}
