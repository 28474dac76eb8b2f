/// <summary>
/// Holds names of statistic events, each string equal to its own field name.
/// </summary>
public class TALTARENStatisticKeys {
	public static string STATISTIC_PUSH_DEVICE_ID = "STATISTIC_PUSH_DEVICE_ID";
    public static string STATISTIC_ENTER_GAME = "STATISTIC_ENTER_GAME";
    public static string STATISTIC_LEVEL_UP = "STATISTIC_LEVEL_UP";
	public static string STATISTIC_VIP_UP = "STATISTIC_VIP_UP";
    
}
