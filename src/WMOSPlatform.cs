/// <summary>
/// Platform identifiers with explicit integer values from zero to eight, where zero is UNKOWN.
/// </summary>
public enum WMOSPlatform
{
    UNKOWN = 0,
    ANDROID = 1,
    IOS = 2,
    WSA = 3,
    WIN = 4,
    LINUX = 5,
    MACOS = 6,
    STEAM = 7,
    WEB = 8
};
