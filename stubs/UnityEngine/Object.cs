// Stand-in for the Unity engine's objects: Object (with Unity's null), GameObject, Component, Behaviour,
// MonoBehaviour and Transform. Not Unity's code: written for this project from what the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// Unity's null: a destroyed object compares equal to null and is false
		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && !this; }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Unity's ToString adds the type in parentheses after the name; this stub gives the name
		/// alone.
		/// </summary>
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			return Instantiate(original, source.transform.position, source.transform.rotation);
		}

		// Copies the hierarchy: each component a new instance with its serialized fields copied,
		// references into the copied hierarchy pointed at the copies; then Awake, as Unity does
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyHierarchy(source, null, map);
			foreach (var pair in map)
			{
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, pair.Value, map);
				}
			}
			copy.transform.localPosition = position;
			copy.transform.localRotation = rotation;
			Engine.Wake(copy);
			return (T)map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			// The copy keeps the source's name, whereas Unity appends "(Clone)" to the name of the
			// copied root.
			GameObject copy = new GameObject(source.name);
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.active = source.active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParentLocal(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (!(c is Transform))
				{
					map[c] = copy.AddComponentUnawake(c.GetType());
				}
			}
			foreach (Transform child in source.transform.children)
			{
				CopyHierarchy(child.gameObject, copy.transform, map);
			}
			return copy;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			// Unity also leaves out public fields marked NonSerialized; this test does not look at
			// that attribute, so such fields are copied here.
			return (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsStatic && !f.IsInitOnly
				&& !typeof(Delegate).IsAssignableFrom(f.FieldType);
		}

		static void CopyFields(object source, object copy, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f))
					{
						f.SetValue(copy, Remap(f.GetValue(source), map));
					}
				}
			}
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o)
			{
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			}
			if (value is Array array)
			{
				Array a = (Array)array.Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			if (value is IList list)
			{
				IList l = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) l.Add(Remap(item, map));
				return l;
			}
			// Any other reference value, such as an instance of a serializable class, is given to
			// the copy as the same instance here, whereas Unity's cloning gives the copy its own.
			return value;
		}

		public static void Destroy(Object obj, float t = 0)
		{
			if (obj)
			{
				Engine.destroys.Add((obj, Time.time + t));
			}
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// Only components are searched, so asking for GameObject or an asset type returns an
			// empty array, unlike Unity.
			return Engine.components.OfType<T>().Where(c => c && ((Component)(Object)c).gameObject.activeInHierarchy).ToArray();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Engine.keptOnLoad.Add(target as GameObject ?? ((Component)target).gameObject);
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = (Transform)AddComponentUnawake(typeof(Transform));
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			active = value;
			Engine.Wake(this);
		}

		internal Component AddComponentUnawake(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Engine.components.Add(c);
			return c;
		}

		// As Unity does, a new component gets empty lists and arrays in its null serialized fields
		public T AddComponent<T>() where T : Component
		{
			Component c = AddComponentUnawake(typeof(T));
			for (Type t = typeof(T); t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f) && f.GetValue(c) == null && (f.FieldType.IsArray || typeof(IList).IsAssignableFrom(f.FieldType)))
					{
						f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
					}
				}
			}
			Engine.Wake(this);
			return (T)c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T found && !c.destroyed) return found;
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.Send(this, methodName, value);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

		public T[] GetComponents<T>()
		{
			var found = new List<T>();
			foreach (Component c in gameObject.components)
			{
				if (c is T t && !c.destroyed) found.Add(t);
			}
			return found.ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			if (includeInactive || gameObject.activeInHierarchy)
			{
				found.AddRange(GetComponents<T>());
				foreach (Transform child in transform.children)
				{
					found.AddRange(child.GetComponentsInChildren<T>(includeInactive));
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField]
		bool isEnabled = true;
		/// <summary>
		/// Setting enabled only stores the flag here; Unity also calls OnEnable or OnDisable on a
		/// MonoBehaviour whose object is active.
		/// </summary>
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.time + time, repeat = -1 });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, due = Time.time + time, repeat = repeatRate });
		}
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal void SetParentLocal(Transform p)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
		}

		// Setting the parent keeps the world pose
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentLocal(value);
				position = p;
				rotation = r;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : (parentTransform.rotation * localRotation).Normalized(); }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public void Rotate(Vector3 eulers) { localRotation = (localRotation * Quaternion.Euler(eulers)).Normalized(); }
		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = InverseTransformDirection(p - position), s = lossyScale;
			return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
		}
	}
}
