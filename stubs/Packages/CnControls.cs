// Stand-in for the CnControls on-screen joystick package: its input manager reads the axis the
// host gives (Input.GetAxis), as the joystick would report it.
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        public static float GetAxis(string axisName) => Input.GetAxis(axisName);
    }
}
