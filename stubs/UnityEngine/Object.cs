// Stand-in for UnityEngine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
// Destroyed objects compare equal to null; Instantiate deep-clones a hierarchy and remaps references into the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objName;
		internal bool destroyed;
		public string name
		{
			get { Component c = this as Component; return c != null && c.gameObject != null ? c.gameObject.name : objName; }
			set { objName = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone.Of(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Clone.Of(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : ((Component)o).transform;
			t.position = position;
			t.rotation = rotation;
			return o;
		}
		public static void Destroy(Object o) { if (!IsNull(o)) Player.destroyQueue.Add(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is GameObject ? (GameObject)o : ((Component)o).gameObject;
			// DontDestroyOnLoad keeps the whole tree from its root in this stub, whereas Unity
			// applies it only to root objects and warns for others.
			go.transform.root.gameObject.keep = true;
		}
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in Player.sceneObjects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (type.IsInstanceOfType(c))
							return c;
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool activeSelf_ = true, isAsset, keep;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = Player.assetMode;
			if (!isAsset)
				Player.sceneObjects.Add(this);
			transform = new Transform();
			Attach(transform);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentT)
					if (!t.gameObject.activeSelf_ || t.gameObject.destroyed)
						return false;
				return !isAsset;
			}
		}
		public void SetActive(bool value)
		{
			activeSelf_ = value;
			// Activation only runs Awake in this stub, and deactivation sends nothing, whereas
			// Unity also sends OnEnable and OnDisable.
			if (value && activeInHierarchy)
				Player.AwakeTree(this);
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T && !c.destroyed)
					return c as T;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type)
						return c;
			return null;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (activeInHierarchy)
				Player.Awake(c);
			return c;
		}

		/// <summary>
		/// Find compares whole names in this stub, whereas Unity also accepts a path separated by
		/// '/'.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Player.sceneObjects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public void SendMessage(string method, object arg = null)
		{
			// Components without the method are skipped silently in this stub, whereas Unity's
			// default options log an error when no receiver exists.
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = Player.FindMethod(c.GetType(), method);
				if (m != null)
					Player.Call(() => m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg }));
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public bool CompareTag(string t) { return gameObject.tag == t; }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		internal virtual Component CopyFor(GameObject go) { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal Action fixedUpdate, update;

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Player.FindMethod(GetType(), methodName);
			Coroutine c = new Coroutine { owner = this, routine = (IEnumerator)m.Invoke(this, null) };
			if (c.Step())
				Player.coroutines.Add(c);
			return c;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		// Runs the routine to its next yield; false once it ended. An AsyncOperation holds it until done.
		internal bool Step()
		{
			// Any yielded value other than an AsyncOperation, a nested Coroutine included, resumes
			// on the next frame in this stub, whereas Unity waits for a nested coroutine to
			// finish.
			AsyncOperation op = routine.Current as AsyncOperation;
			if (op != null && !op.isDone)
				return true;
			return routine.MoveNext();
		}
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	// Deep copy of a hierarchy: public fields of scripts, all state of built-in components; references into the copied
	// hierarchy point at the copy, other references stay.
	static class Clone
	{
		public static Object Of(Object original)
		{
			GameObject root = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasAsset = Player.assetMode;
			Player.assetMode = false;
			GameObject copy = CopyTree(root, null, map);
			Player.assetMode = wasAsset;
			copy.name = root.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is MonoBehaviour)
					CopyFields(p.Key, p.Value, p.Key.GetType(), map);
			if (copy.activeInHierarchy)
				Player.AwakeTree(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag;
			go.layer = src.layer;
			go.activeSelf_ = src.activeSelf_;
			go.transform.CopyLocal(src.transform);
			go.transform.parentT = parent;
			if (parent != null)
				parent.children.Add(go.transform);
			map[src] = go;
			map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform)
					continue;
				Component n = c is MonoBehaviour ? (Component)Activator.CreateInstance(c.GetType()) : c.CopyFor(go);
				n.destroyed = false;
				go.Attach(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
				CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
		{
			// Only public fields are copied in this stub, whereas Unity also copies private fields
			// marked SerializeField.
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
						f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray)
				return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| t.Namespace == "UnityEngine" && t.IsValueType || t.IsSerializable && !t.IsGenericType;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
				return v;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Array a = v as Array;
			if (a != null)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			IList l = v as IList;
			if (l != null)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l)
					n.Add(CopyValue(e, map));
				return n;
			}
			if (v.GetType().Namespace == "UnityEngine")
				return v;
			object copy = Activator.CreateInstance(v.GetType());
			CopyFields(v, copy, v.GetType(), map);
			return copy;
		}
	}
}
