// Stand-in for the Unity engine's cameras, renderers, world texts, immediate-mode GUI and UI. Not Unity's code:
// a plain renderer that prints the texts it shows when they change, and keeps what the GUI drew this frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float fieldOfView = 60;

		public static Camera main
		{
			get
			{
				foreach (Component c in Engine.components)
				{
					if (c is Camera cam && !c.destroyed && c.gameObject.tag == "MainCamera" && c.gameObject.activeInHierarchy) return cam;
				}
				return null;
			}
		}

		float FocalLength { get { return Screen.height * 0.5f / (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		// screen points in pixels from the bottom left; z is the depth in front of the camera
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 l = transform.InverseTransformDirection(position - transform.position);
			return new Vector3(Screen.width * 0.5f + l.x / l.z * FocalLength, Screen.height * 0.5f + l.y / l.z * FocalLength, l.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 d = new Vector3(position.x - Screen.width * 0.5f, position.y - Screen.height * 0.5f, FocalLength);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	public class Texture : Object { }

	public class Material : Object
	{
		public Color color = Color.white;
		public Vector2 mainTextureOffset;

		public void SetTextureOffset(string propertyName, Vector2 offset) { if (propertyName == "_MainTex") mainTextureOffset = offset; }
		public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class TextMesh : Component
	{
		[SerializeField]
		string shown;
		public Color color = Color.white;

		public string text
		{
			get { return shown; }
			set
			{
				if (value != shown) Console.WriteLine("[world] " + value + " at " + transform.position);
				shown = value;
			}
		}
	}

	public class GUIStyle
	{
		public static GUIStyle none = new GUIStyle();
	}

	public static class GUI
	{
		// what OnGUI drew this frame, in GUI coordinates (pixels from the top left)
		public static List<(Rect rect, Texture image)> drawn = new List<(Rect, Texture)>();

		internal static void BeginFrame() { drawn.Clear(); }

		public static void DrawTexture(Rect position, Texture image) { drawn.Add((position, image)); }

		// true when mouse button 0 went down inside it
		public static bool Button(Rect position, Texture image, GUIStyle style)
		{
			drawn.Add((position, image));
			return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		[SerializeField]
		string shown;

		public string text
		{
			get { return shown; }
			set
			{
				if (value != shown) Console.WriteLine("[" + name + "] " + value);
				shown = value;
			}
		}
	}

	public class Image : Behaviour { }
}
