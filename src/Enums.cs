namespace AdbTools
{
    /// <summary>
    /// 关闭窗口的方法
    /// </summary>
    public enum CloseType
    {
        /// <summary>
        /// Values differ in whether the window is hidden or closed and whether settings are saved.
        /// </summary>
        Nothing,
        Hiden,
        Close,
        HiddenNoSave,
        CloseNoSave,
    }
    /// <summary>
    /// 连接方式
    /// </summary>
    public enum NetType
    {
        USB,
        WiFi
    }
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileType
    {
        Dir,
        F,
        IF,
        CW,
        Title,
        Soft
    }
    /// <summary>
    /// 主要用于键值对中的关键字的限制
    /// </summary>
    public enum KeyClass
    {
        /// <summary>
        /// Names serve as keys, so renaming a member changes the key text it produces.
        /// </summary>
        SUpdate,//自我升级的地址
        AUpdate,//广告页升级的地址
        MUpdate,//首页升级的地址
        Logo,//lOGO的地址
        basePage,//初始页面的地址
        WebDownLoad,//请求下载的地址
        MSoft,//应用的地址
        MImage,//图片页
        MSound,//铃声页
        MEbook,//电子书
        MTask,//进程管理 
        search,//搜索
        Feedback,//在线反馈
        Set,//系统设置
        CopyMessage,//远程复制短信到PC
        RMessage,//远程短信到手机

        OpenFtpSDcard, //打开手机的SD卡
        
        //文件管理
        CAddApk,//添加应用文件
        CAUIApk,//添加应用和界面文件
        CUIApk,//不卸载，只添加界面文件

        //不同的应用
        UpdateApk,//保持数据安装app包
        IgUpdateApk,//不保持数据安装app包

        //图片管理
        CAddImage,//添加图片
        CDeleteImage,//删除图片
        GetImage,//获取图片
        SetWallPaper,//设置壁纸
        RestImage,//还原默认图片

        //铃声管理
        CAddSound,//添加铃声文件
        CDeleteSound,//删除铃声文件
        GetSound,//获取铃声文件
        RestSound,//还原默认铃声文件
        SetRingtongr,//设置铃声
        
        //电子书管理
        CAddEbook,//添加电子书
        CDeleteEbook,//删除电子书
        GetEbook,//获取电子书
        RestEbook,//还原默认电子书

        //工具箱
        ToolsVideo,//视频文件
        ToolsFile,//连连看文件
        ToolsBPInstall,//批量安装
        
        //服务端接受的请求,
        install,
        uninstall,
        aupdate,
        mupdate,

        //发送请求
        live,
        close,
        FailConnect,
        error,
        download,
        isapk,
        log,
        list
    }
    /// <summary>
    /// 错误类型
    /// </summary>
    public enum ErrorType
    {
        /// <summary>
        /// Member names are Chinese text and may be shown directly as messages, so renaming changes
        /// displayed text.
        /// </summary>
        Noting,
        文件异常,
        请检查输入文件名,
        失去客户端连接,
        无法找到客户端,
        异常结束,
        试图删除根目录,
        没有该目录读写权限,
        无此文件或文件夹,
        该软件已经安装过,
        卸载失败,
        删除失败,
        套接字为空,
    }
    /// <summary>
    /// 与手机连接时，客户端可能有的状态，
    /// 已装驱动,未装驱动,已连接,已断开,离线,USb调试未开启
    /// </summary>
    public enum ClientType
    {
        已装驱动,
        未装驱动,
        已连接,
        已断开,
        离线,
        USb调试未开启,
    }
    /// <summary>
    /// 请求操作apk的类型
    /// ShowInstalled,UnInstall, PushFile, PullFile, Install
    /// </summary>
    public enum SDKType
    {
        /// <summary>
        /// 显示已安装
        /// </summary>
        ShowInstalled,
        /// <summary>
        /// 卸载
        /// </summary>
        UnInstall,
        /// <summary>
        /// 讲文件推送到手机上
        /// </summary>
        PushFile,
        /// <summary>
        /// 讲文件从手机上拉取下来
        /// </summary>
        PullFile,
        /// <summary>
        /// 安装
        /// </summary>
        Install
    }
    /// <summary>
    /// sd卡的状态，
    /// 可用空间，磁盘的状态，未装SDCard
    /// </summary>
    public enum SDCardState
    {
        charge,
        disk,
        none,
    }
}
