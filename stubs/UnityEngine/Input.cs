// Stand-in for UnityEngine's Input, Screen and Camera: keys and touches of the current frame are set by the host or a
// test (PressKey, AddTouch) and last one frame; the camera converts between screen and world points.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static List<Touch> frameTouches = new List<Touch>();
		public static void PressKey(KeyCode k) { keys.Add(k); }
		public static void AddTouch(Touch t) { frameTouches.Add(t); }
		internal static void Clear() { keys.Clear(); frameTouches.Clear(); }
		public static bool GetKeyDown(KeyCode k) { return keys.Contains(k); }
		public static int touchCount { get { return frameTouches.Count; } }
		public static Touch GetTouch(int i) { return frameTouches[i]; }
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 960 by 640 in this stub, whereas Unity reports the actual
		/// display size.
		/// </summary>
		public static int width = 960, height = 640;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public bool orthographic = true;
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Player.sceneObjects)
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null)
						return go.GetComponent<Camera>();
				return null;
			}
		}
		float unitsPerPixel { get { return 2 * orthographicSize / Screen.height; } }
		/// <summary>
		/// The conversion treats the camera as orthographic and unrotated whatever orthographic
		/// holds, whereas Unity uses the camera's real projection.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unitsPerPixel, c.y + (p.y - Screen.height / 2f) * unitsPerPixel, p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / unitsPerPixel + Screen.width / 2f, (p.y - c.y) / unitsPerPixel + Screen.height / 2f, p.z);
		}
	}
}
