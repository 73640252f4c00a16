// Stand-in for the art of the Unity scenes and prefabs: blank sprites, materials and audio clips put into the public art
// fields that the editor would have filled.
using System;
using System.Reflection;
using UnityEngine;

public static class Art
{
	public static Sprite[] Sprites(int n)
	{
		Sprite[] a = new Sprite[n];
		for(int i = 0; i < n; i++)
		{
			a[i] = new Sprite { name = "sprite " + i };
		}
		return a;
	}

	// Every public Sprite, Sprite[], Material or AudioClip field of c left null (or empty) gets a blank one; elements of
	// arrays of [Serializable] classes are filled the same way.
	public static void Fill(object c)
	{
		foreach(FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			object v = f.GetValue(c);
			Type t = f.FieldType;
			if(t == typeof(Sprite) && v == null)
			{
				f.SetValue(c, new Sprite { name = f.Name });
			}
			else if(t == typeof(Sprite[]) && (v == null || ((Array)v).Length == 0))
			{
				f.SetValue(c, Sprites(64));
			}
			else if(t == typeof(Material) && v == null)
			{
				f.SetValue(c, new Material { name = f.Name });
			}
			else if(t == typeof(AudioClip) && v == null)
			{
				f.SetValue(c, new AudioClip { name = f.Name });
			}
			else if(t.IsArray && v != null && t.GetElementType().IsClass && t.GetElementType().IsSerializable)
			{
				foreach(object e in (Array)v)
				{
					if(e != null)
					{
						Fill(e);
					}
				}
			}
		}
	}
}
