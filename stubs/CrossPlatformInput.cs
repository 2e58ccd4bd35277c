// Stand-in for the standard assets' cross-platform input: the virtual axes that the on-screen
// joystick sets.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        public static float GetAxis(string name) => _axes.TryGetValue(name, out var v) ? v : 0;
        public static void SetAxis(string name, float value) => _axes[name] = value;
    }
}
