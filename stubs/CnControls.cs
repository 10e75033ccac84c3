// Stand-in for the CnControls joystick package: the joystick's axes, read from the stand-in's Input.
namespace CnControls {
	public static class CnInputManager {
		public static float GetAxis(string name) { return UnityEngine.Input.GetAxis(name); }
	}
}
