/// <summary>
/// 封包结构：
/// 4 字节包头，
/// 4 字节主命令
/// 4 字节长度
/// 4 字节预留
/// 变长数据
/// </summary>

internal class TcpDefine
{
    public static byte TCP_NET_VER = 102;//大于1的版本，0和1的老版本已删除

    public static uint TCP_HEADSIZE = 16;			//数据包包头，没有数据
    public static uint TCP_PACKAGE_SIZE = 81920;	//数据包长度的最大值
    public static int TCP_HEART_INTERVAL = 8000;	//8秒心跳间隔
    public static int TCP_HEART_TIMEOUT = 25000;	//25秒没有接受到心跳超时

    /// 主命令
    public static ushort TCP_MAIN_CMD_KN = 0; //系统命令
    /// 子命令
    public static ushort TCP_CMD_HEART = 1;//心跳包
    /// 主命令
    public static ushort TCP_BROAD_CAST = 2; //广播
    public static ushort TCP_REQUEST_CLIENT = 3; //进入

    /// 压缩类型
    public static byte COMPRESSTYPE_NONE = 0;//不压缩
    public static byte COMPRESSTYPE_ZIP = 1;//zlib
    /// <summary>
    /// 加密方式
    /// </summary>
    public enum CRYPTOTYPE
    {
        NONE = 0,        // 无加密
        CUSTOM_SYM_1 = 1,        // 自定义对称加密算法1 异或
        CUSTOM_SYM_2 = 2,        // 自定义对称加密算法2 重排列
    };

    public static int COMPRESS_SIZE = 1024;
}

public class TcpReadData
{
    public ushort mainCmd;
    public ushort subCmd;
    public string data;
    public int recvTick;

    public TcpReadData(ushort mainCmd, ushort subCmd, string data, int recvTick)
    {
        this.mainCmd = mainCmd;
        this.subCmd = subCmd;
        this.data = data;
        this.recvTick = recvTick;
    }
}
