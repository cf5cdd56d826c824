namespace AdbTools
{
    /// <summary>
    /// 手机端的状态，APKHelper.GetHardDiskFreeSpace写入其中的内存信息
    /// </summary>
    public static class AdbHelper
    {
        /// <summary>
        /// 手机的内存信息，只创建一次
        /// </summary>
        public static Prememorry ClientPrememorry = new Prememorry();
    }
    /// <summary>
    /// 手机sd卡的可用空间和总空间
    /// </summary>
    public class Prememorry
    {
        /// <summary>
        /// sd卡的可用空间
        /// </summary>
        public long sdfree;
        /// <summary>
        /// sd卡的总空间
        /// </summary>
        public long sdsum;
    }
}
