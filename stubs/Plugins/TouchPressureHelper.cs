// Stand-in for the pressure-touch (3D Touch) plug-in: unsupported unless a test says otherwise.
public class TouchPressureHelper
{
	static TouchPressureHelper instance;
	static TouchPressureHelper() { UnityEngine.EngineHost.Resetting += () => { instance = null; TestSupported = false; TestForce = 0; }; }
	public static TouchPressureHelper Instance { get { return instance ?? (instance = new TouchPressureHelper()); } }

	// Test hooks: whether the device reports pressure, and the force of every held touch (0 = not pressed, 1 = the maximum).
	public static bool TestSupported;
	public static float TestForce;

	public bool touchPressureSupported { get { return TestSupported; } }
	public float getPressure(int touchID) { return TestForce; }
	public float getMaximumPossiblePressure(int touchID) { return 1f; }
	public int getTouchID(int pointerId) { return pointerId; }
	public bool isPressed(int touchID) { return TestForce > 0f; }
	public static void touch3DVibrate(int vibrationId) { }
}
