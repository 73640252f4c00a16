// Stand-in for UnityEngine.Transform in 2D: local position, a rotation about z and a scale; world values go through the
// parents' translation, rotation and scale (mirroring included).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Vector3 localPos, scale = Vector3.one;
		internal float angle;
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();

		internal void CopyLocal(Transform t) { localPos = t.localPos; scale = t.scale; angle = t.angle; }

		static void CosSin(float deg, out float c, out float s)
		{
			deg = Mathf.Repeat(deg, 360);
			if (deg % 90 == 0)
			{
				int q = (int)(deg / 90);
				c = q == 0 ? 1 : q == 2 ? -1 : 0;
				s = q == 1 ? 1 : q == 3 ? -1 : 0;
				return;
			}
			double r = deg * Math.PI / 180;
			c = (float)Math.Cos(r);
			s = (float)Math.Sin(r);
		}

		// World point of a local point of this transform.
		internal Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; t != null; t = t.parentT)
			{
				float c, s, x = p.x * t.scale.x, y = p.y * t.scale.y;
				CosSin(t.angle, out c, out s);
				p = new Vector3(c * x - s * y + t.localPos.x, s * x + c * y + t.localPos.y, p.z + t.localPos.z);
			}
			return p;
		}
		// Local point of a world point.
		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT != null)
				p = parentT.InverseTransformPoint(p);
			float c, s, x = p.x - localPos.x, y = p.y - localPos.y;
			CosSin(-angle, out c, out s);
			return new Vector3((c * x - s * y) / scale.x, (s * x + c * y) / scale.y, p.z - localPos.z);
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 position
		{
			get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
			set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Vector3 localScale { get { return scale; } set { scale = value; } }
		internal Vector3 lossyScale { get { Vector3 s = scale; for (Transform t = parentT; t != null; t = t.parentT) s = new Vector3(s.x * t.scale.x, s.y * t.scale.y, s.z * t.scale.z); return s; } }
		internal float worldAngle { get { float a = 0; for (Transform t = this; t != null; t = t.parentT) a += t.angle; return Mathf.Repeat(a, 360); } }
		public Quaternion rotation
		{
			get { return Quaternion.Euler(0, 0, worldAngle); }
			set { angle = Mathf.Repeat(value.angle - (parentT == null ? 0 : parentT.worldAngle), 360); }
		}
		/// <summary>
		/// Read-only in this stub; Unity's eulerAngles can also be set.
		/// </summary>
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		/// <summary>
		/// Only e.z is applied, as a turn about z; Unity's Rotate also turns about x and y.
		/// </summary>
		public void Rotate(Vector3 e) { angle = Mathf.Repeat(angle + e.z, 360); }
		public void Translate(Vector3 v)
		{
			float c, s;
			CosSin(worldAngle, out c, out s);
			position += new Vector3(c * v.x - s * v.y, s * v.x + c * v.y, v.z);
		}

		public Transform parent { get { return parentT; } set { SetParent(value); } }
		/// <summary>
		/// With worldPositionStays, this stub keeps the local scale as it was; Unity adjusts
		/// localScale so the world scale is kept too.
		/// </summary>
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position;
			float a = worldAngle;
			if (parentT != null)
				parentT.children.Remove(this);
			parentT = p;
			if (p != null)
				p.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				angle = Mathf.Repeat(a - (p == null ? 0 : p.worldAngle), 360);
			}
			if (gameObject.activeInHierarchy)
				Player.AwakeTree(gameObject);
		}
		public Transform root { get { Transform t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public Transform GetChild(int i) { return children[i]; }
		public int childCount { get { return children.Count; } }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
