// Stand-in for the Control Freak 2 input package (ControlFreak2.CF2Input): no touch controls, it
// reads the engine's UnityEngine.Input.
using UnityEngine;

namespace ControlFreak2 {
	public static class CF2Input {
		public static bool GetKey(KeyCode key) {
			return Input.GetKey(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return Input.GetKeyDown(key);
		}

		public static float GetAxis(string axisName) {
			return Input.GetAxis(axisName);
		}
	}
}
