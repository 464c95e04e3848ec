// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

#pragma warning disable CS0660, CS0661
namespace UnityEngine
{
	public class Object
	{
		internal string m_Name = "";
		internal bool m_Destroyed;

		// A component's name is its GameObject's.
		public string name
		{
			get { var c = this as Component; return c != null ? c.m_GO.m_Name : m_Name; }
			set { var c = this as Component; if (c != null) c.m_GO.m_Name = value; else m_Name = value; }
		}

		internal static bool Alive(Object o) { return (object)o != null && !o.m_Destroyed; }
		public static bool operator ==(Object a, Object b) { return (object)a == null ? !Alive(b) : (object)b == null ? !Alive(a) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object exists) { return Alive(exists); }

		internal Object Copy() { return (Object)MemberwiseClone(); }

		public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)EngineHost.Clone(original, parent); }
		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) { EngineHost.Destroy(obj); }
		public static void DestroyObject(Object obj) { EngineHost.Destroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var g = target as GameObject ?? ((Component)target).m_GO;
			// The root of the hierarchy is kept even when target is a child. Unity only accepts
			// root objects and otherwise just logs a warning.
			g.Root.m_Scene = EngineHost.DDOL;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var r = new List<T>();
			foreach (GameObject g in EngineHost.objects.ToArray())
				if (g.activeInHierarchy)
				{
					if (g is T) r.Add(g as T);
					r.AddRange(g.m_Comps.OfType<T>());
				}
			return r.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Comps = new List<Component>();
		internal bool m_Active = true, m_Asset;
		internal string m_Scene;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components) : this(name, new Transform())
		{
			EngineHost.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, Transform t) { m_Name = name; t.m_GO = this; m_Comps.Add(t); }

		public Transform transform { get { return (Transform)m_Comps[0]; } }
		public GameObject gameObject { get { return this; } }
		public Scene scene { get { return new Scene(Root.m_Scene); } }
		internal GameObject Root { get { var t = transform; while (t.m_Parent != null) t = t.m_Parent; return t.m_GO; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy { get { var p = transform.m_Parent; return m_Active && (p == null || p.m_GO.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			EngineHost.SyncTree(this);
		}

		public T GetComponent<T>() { return m_Comps.OfType<T>().FirstOrDefault(); }
		public Component GetComponent(Type type) { return m_Comps.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return m_Comps.OfType<T>().ToArray(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			Collect(r, includeInactive);
			return r.ToArray();
		}

		void Collect<T>(List<T> r, bool all)
		{
			if (!all && !activeInHierarchy) return;
			r.AddRange(m_Comps.OfType<T>());
			foreach (Transform t in transform.m_Ch) t.m_GO.Collect(r, all);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type) == null) AddComponent(r.m_Type);
			if (typeof(Transform).IsAssignableFrom(type)) return type == typeof(RectTransform) ? ToRect() : transform;
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GO = this;
			m_Comps.Add(c);
			EngineHost.Added(c);
			return c;
		}

		// Swaps the plain Transform for a RectTransform, keeping the hierarchy.
		RectTransform ToRect()
		{
			Transform old = transform;
			if (old is RectTransform) return (RectTransform)old;
			var n = new RectTransform { m_GO = this, m_Parent = old.m_Parent, localPosition = old.localPosition };
			n.m_Ch.AddRange(old.m_Ch);
			foreach (Transform c in n.m_Ch) c.m_Parent = n;
			if (n.m_Parent != null) n.m_Parent.m_Ch[n.m_Parent.m_Ch.IndexOf(old)] = n;
			m_Comps[0] = n;
			return n;
		}

		// Active objects of loaded scenes only.
		public static GameObject Find(string name) { return EngineHost.objects.FirstOrDefault(g => g.m_Name == name && g.activeInHierarchy); }
		/// <summary>
		/// An unknown tag just gives null here, while Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return EngineHost.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }

		// Calls the method on every MonoBehaviour of this object that declares it.
		public void SendMessage(string methodName, object value = null)
		{
			// A name that no component implements does nothing here. Unity's SendMessage logs an
			// error when no receiver is found, since it requires one by default.
			foreach (Component c in m_Comps.ToArray())
				if (c is MonoBehaviour) EngineHost.Call((MonoBehaviour)c, methodName, value);
		}
	}

	public class Component : Object
	{
		internal GameObject m_GO;
		public GameObject gameObject { get { return m_GO; } }
		public Transform transform { get { return m_GO.transform; } }
		public T GetComponent<T>() { return m_GO.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GO.GetComponents<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour) EngineHost.Sync((MonoBehaviour)this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && m_GO.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_OnEnabled, m_Started;
		internal int m_Seq;
		internal readonly List<Coroutine> m_Routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.Run(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null) { return EngineHost.Run(this, EngineHost.Call(this, methodName, value) as IEnumerator, methodName); }
		public void StopCoroutine(string methodName) { foreach (Coroutine c in m_Routines.ToArray()) if (c.m_Name == methodName) c.Stop(); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in m_Routines.ToArray()) c.Stop(); }
		public void Invoke(string methodName, float time) { EngineHost.invokes.Add((this, methodName, Time.m_Time + time, Time.frameCount)); }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Ch = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Transform parent { get { return m_Parent; } set { SetParent(value); } }
		public int childCount { get { return m_Ch.Count; } }

		// A child by name, or by path "a/b".
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string s in n.Split('/')) if (t != null) t = t.m_Ch.FirstOrDefault(c => c.m_GO.m_Name == s);
			return t;
		}

		public void SetParent(Transform parent) { EngineHost.Reparent(this, parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays) { EngineHost.Reparent(this, parent, worldPositionStays); }
		public void SetAsLastSibling() { if (m_Parent != null) { m_Parent.m_Ch.Remove(this); m_Parent.m_Ch.Add(this); } }
		public IEnumerator GetEnumerator() { return m_Ch.ToArray().GetEnumerator(); }

		// Positions add up the hierarchy (no rotation or scale).
		internal Vector3 World()
		{
			Vector3 p = localPosition;
			for (Transform t = m_Parent; t != null; t = t.m_Parent) { p.x += t.localPosition.x; p.y += t.localPosition.y; p.z += t.localPosition.z; }
			return p;
		}
	}

	// Pivot in the centre; the rect is sizeDelta (anchors are not modelled).
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; }
		public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

		// Bottom-left, top-left, top-right, bottom-right.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			Vector3 w = World();
			fourCornersArray[0] = new Vector3(w.x + r.x, w.y + r.y, w.z);
			fourCornersArray[1] = new Vector3(w.x + r.x, w.y + r.y + r.height, w.z);
			fourCornersArray[2] = new Vector3(w.x + r.x + r.width, w.y + r.y + r.height, w.z);
			fourCornersArray[3] = new Vector3(w.x + r.x + r.width, w.y + r.y, w.z);
		}
	}

	public static class RectTransformUtility
	{
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 w = rect.World();
			// The screen point is taken as a world point with cam ignored, and the result is
			// always true. Unity projects the point through the camera onto the rectangle's plane
			// and returns false when it misses that plane.
			localPoint = new Vector2(screenPoint.x - w.x, screenPoint.y - w.y);
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		internal Type m_Type;
		public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
	}

	// Awake order of the objects a scene builder creates: lower first.
	[AttributeUsage(AttributeTargets.Class)]
	public class DefaultExecutionOrder : Attribute
	{
		public int order { get; private set; }
		public DefaultExecutionOrder(int order) { this.order = order; }
	}
}
