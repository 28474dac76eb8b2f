/// <summary>
/// Holds ushort command codes: main command 10, common sub-command 11.
/// </summary>
public class TCP_CLIENT_RPC_CMD
{
    public static ushort MAIN_CMD = 10;
    public static ushort SUB_COMMON_CMD = 11;  
}
