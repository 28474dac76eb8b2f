/// <summary>
/// Declares an empty class that holds no members.
/// </summary>
public class WMResourcesDefine
{
}
