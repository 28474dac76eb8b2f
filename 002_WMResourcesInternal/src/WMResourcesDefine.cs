public class WMResourcesDefine
{
}
