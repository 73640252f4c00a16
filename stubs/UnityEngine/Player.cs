// Stand-in for the Unity player: the scene's objects, the frame loop (Awake, deferred Start, FixedUpdate unless timeScale
// is 0, physics, Update, coroutines, end-of-frame Destroy) and scene loading through builders registered by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		public static bool assetMode;
		public static bool quit;
		public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		// Exceptions thrown by the game's scripts; the player logs them and goes on, as Unity does.
		public static List<Exception> errors = new List<Exception>();
		internal static List<GameObject> sceneObjects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Action> endOfFrame = new List<Action>();
		internal static string pendingScene;
		internal static AsyncOperation pendingOp;
		internal static bool inFixedUpdate;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static void Reset()
		{
			foreach (GameObject go in sceneObjects.ToArray())
				MarkDestroyed(go);
			sceneObjects.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			endOfFrame.Clear();
			pendingScene = null;
			quit = false;
			Time.timeScale = 1;
			Time.frameCount = 0;
			Application.loadedLevelName = "";
			Input.Clear();
		}

		// Most derived declaration of a method, private ones of base classes included.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (c.Name == name)
						m = c;
			return methods[key] = m;
		}

		internal static void Call(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				if (e is TargetInvocationException)
					e = e.InnerException;
				errors.Add(e);
				Console.Error.WriteLine("Exception: " + e);
			}
		}

		static Action Message(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMethod(b.GetType(), name);
			return m == null || m.GetParameters().Length > 0 ? null : (Action)Delegate.CreateDelegate(typeof(Action), b, m);
		}

		internal static void Awake(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || b.awoken || b.destroyed)
				return;
			b.awoken = true;
			b.fixedUpdate = Message(b, "FixedUpdate");
			b.update = Message(b, "Update");
			Action a = Message(b, "Awake");
			if (a != null)
				Call(a);
		}

		internal static void AwakeTree(GameObject go)
		{
			if (!go.activeSelf_ || go.isAsset)
				return;
			foreach (Component c in go.components.ToArray())
				Awake(c);
			foreach (Transform t in go.transform.children.ToArray())
				AwakeTree(t.gameObject);
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in sceneObjects)
				foreach (Component c in go.components)
					if (c is MonoBehaviour)
						list.Add((MonoBehaviour)c);
			return list;
		}

		static void Starts()
		{
			foreach (MonoBehaviour b in Behaviours())
				if (!b.started && Live(b))
				{
					b.started = true;
					Action a = Message(b, "Start");
					if (a != null)
						Call(a);
				}
		}

		public static void Frame()
		{
			Time.frameCount++;
			Starts();
			// FixedUpdate and physics run exactly once per frame with a step of 0.02 whenever
			// timeScale is not 0, whereas Unity runs them as many times as elapsed scaled time
			// requires.
			if (Time.timeScale != 0)
			{
				inFixedUpdate = true;
				foreach (MonoBehaviour b in Behaviours())
					if (b.fixedUpdate != null && Live(b))
						Call(b.fixedUpdate);
				Physics2D.Step();
				inFixedUpdate = false;
				Starts();
			}
			foreach (MonoBehaviour b in Behaviours())
				if (b.update != null && Live(b))
					Call(b.update);
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
					coroutines.Remove(c);
				else
					Call(() => { if (!c.Step()) coroutines.Remove(c); });
			foreach (Action a in endOfFrame.ToArray())
				Call(a);
			endOfFrame.Clear();
			DestroyQueued();
			if (pendingScene != null)
				LoadScene();
			Input.Clear();
		}

		public static void Frames(int n)
		{
			for (int i = 0; i < n && !quit; i++)
				Frame();
		}

		// Tells every script that the app went to the background (true) or came back (false).
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				MethodInfo m = FindMethod(b.GetType(), "OnApplicationPause");
				if (m != null && Live(b))
					Call(() => m.Invoke(b, new object[] { paused }));
			}
		}

		static void DestroyQueued()
		{
			foreach (Object o in destroyQueue.ToArray())
			{
				if (o is GameObject)
					DestroyTree((GameObject)o);
				else if (o is Component && !o.destroyed)
				{
					((Component)o).gameObject.components.Remove((Component)o);
					o.destroyed = true;
				}
			}
			destroyQueue.Clear();
		}

		static void DestroyTree(GameObject go)
		{
			if (go.destroyed)
				return;
			if (go.transform.parentT != null)
				go.transform.parentT.children.Remove(go.transform);
			MarkDestroyed(go);
		}

		/// <summary>
		/// No OnDisable or OnDestroy messages are sent in this stub, whereas Unity sends them to
		/// the scripts of destroyed objects.
		/// </summary>
		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			sceneObjects.Remove(go);
			foreach (Component c in go.components)
				c.destroyed = true;
			foreach (Transform t in go.transform.children)
				MarkDestroyed(t.gameObject);
		}

		static void LoadScene()
		{
			string scene = pendingScene;
			pendingScene = null;
			foreach (GameObject go in sceneObjects.ToArray())
				if (go.transform.parentT == null && !go.keep)
					DestroyTree(go);
			coroutines.Clear();
			Application.loadedLevelName = scene;
			scenes[scene]();
			if (pendingOp != null)
				pendingOp.isDone = true;
			pendingOp = null;
		}
	}

	public static class Time
	{
		public static float timeScale = 1;
		public static int frameCount;
		/// <summary>
		/// Outside FixedUpdate the frame time is fixed at timeScale / 60 in this stub, for example
		/// 1/60 at timeScale 1, whereas Unity measures the real time the frame took.
		/// </summary>
		public static float deltaTime { get { return Player.inFixedUpdate ? 0.02f : timeScale / 60f; } }
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static string loadedLevelName = "";
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static void LoadLevel(string name) { Player.pendingScene = name; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			// The scene still loads completely at the end of this frame, so the operation is done
			// one frame later, whereas Unity loads it over several frames.
			Player.pendingScene = name;
			return Player.pendingOp = new AsyncOperation();
		}
		public static void Quit()
		{
			PlayerPrefs.Save();
			Player.quit = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}
