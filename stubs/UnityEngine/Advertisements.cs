// Stand-in for Unity Ads' device information (UnityEngine.Advertisements): the platform class the
// game's DeviceInfoEditor derives from, with the one member it overrides.
namespace UnityEngine.Advertisements
{
    public abstract class DeviceInfoPlatform
    {
        public abstract string name();
    }
}
