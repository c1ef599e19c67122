using PluginsTemplate.Managers;
using PluginsTemplate.Resolution;

namespace ClashOfClickers
{
    /// <summary>
    /// Screen-shape questions of the game, answered from the device that ResolutionManager picked
    /// for the current screen.
    /// </summary>
    public static class ResolutionCocfigurator
    {
        /// <summary>
        /// Long side over short side from which a screen counts as super panoramic (18:9 and
        /// longer, the notched phones that get the "Iphonex" camera moves).
        /// </summary>
        private const float SuperPanoramicAspect = 2f;

        public static bool DeviceHasSuperPanoramicScreen()
        {
            Device device = ResolutionManager.Instance.GetDevice();
            float longSide = UnityEngine.Mathf.Max(device.Width, device.Height);
            float shortSide = UnityEngine.Mathf.Min(device.Width, device.Height);
            return longSide >= SuperPanoramicAspect * shortSide;
        }
    }
}
