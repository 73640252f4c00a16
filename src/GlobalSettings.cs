using UnityEngine;

/// <summary>
/// Screen and camera settings shared by every scene, plus a scene object holding the build flags.
/// The statics are valid from first use (static constructor) and recomputed from the screen size.
/// </summary>
public class GlobalSettings : MonoBehaviour
{
	public static GlobalSettings instance;
	// Editor builds read levels from the loose files beside the project instead of Resources.
	public bool editorBuild = false;

	// Orthographic half-height at normal zoom.
	public static float cameraZoomNormalSize = 160f;
	// Screen width / height.
	public static float screenRatio;
	// screenRatio against the 1.5 (3:2) layout the UI is drawn for.
	public static float ratioCoef;
	// Visible size in world units at normal zoom, despite the names.
	public static float screenWidthInPixels;
	public static float screenHeightInPixels;

	static GlobalSettings()
	{
		computeCameraSettings();
	}
	private void Awake()
	{
		instance = this;
		computeCameraSettings();
	}
	public static void computeCameraSettings()
	{
		screenRatio = (float)Screen.width / Screen.height;
		ratioCoef = screenRatio / 1.5f;
		screenHeightInPixels = cameraZoomNormalSize * 2;
		screenWidthInPixels = screenHeightInPixels * screenRatio;
	}
	/// <summary>
	/// The free-gems pad is offered until its share reward has been taken.
	/// </summary>
	public static bool shouldShowFreeGems()
	{
		return PlayerPrefs.GetInt("free gems taken") != 1;
	}
}
