// Stand-in for the CN Controls virtual joystick package, written from the game's callers: the player sets the axes.
using System.Collections.Generic;

namespace CnControls
{
    public static class CnInputManager
    {
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName)
        {
            float value;
            return s_Axes.TryGetValue(axisName, out value) ? value : 0;
        }

        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }
    }
}
