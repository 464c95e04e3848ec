// Stand-in for the Unity player loop: the host side (frames, scenes, messages, prefabs) that the example and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal const string DDOL = "DontDestroyOnLoad";
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour m, string name, double due, int frame)> invokes = new List<(MonoBehaviour, string, double, int)>();
		internal static string scene = "";
		static readonly List<(Action a, double due, int frame)> posted = new List<(Action, double, int)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
		static readonly List<GameObject> prefabs = new List<GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int deferring, seq;

		public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string PersistentDataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void Frame(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);
			Input.Advance();
			(Action a, double due, int frame)[] due;
			lock (posted)
			{
				due = posted.Where(p => p.frame < Time.frameCount && p.due <= Time.m_Real).ToArray();
				foreach (var p in due) posted.Remove(p);
			}
			foreach (var p in due)
				try { p.a(); } catch (Exception e) { Debug.LogException(e); }
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (Live(m) && m.m_OnEnabled && !m.m_Started)
				{
					m.m_Started = true;
					var e = Call(m, "Start", null) as IEnumerator;
					if (e != null) m.StartCoroutine(e);
				}
			// Update runs in registration order only. Unity also sorts by script execution order
			// such as DefaultExecutionOrder, which in this stub affects just the deferred Awake
			// calls of a scene load.
			foreach (MonoBehaviour m in behaviours.ToArray())
				if (Live(m) && m.m_OnEnabled && m.m_Started) Call(m, "Update", null);
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.m_Done && c.Ready()) c.Step();
			foreach (var i in invokes.ToArray())
				if (i.frame < Time.frameCount && i.due <= Time.m_Time)
				{
					invokes.Remove(i);
					if (Live(i.m)) Call(i.m, i.name, null);
				}
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.m_Done && c.m_Wait is WaitForEndOfFrame) c.Step();
			coroutines.RemoveAll(c => c.m_Done);
			while (toDestroy.Count > 0)
			{
				Object[] d = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in d) DestroyNow(o);
			}
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f) { for (int i = 0; i < count; i++) Frame(deltaTime); }

		// Stops early if timeScale is 0 (scaled time would never pass).
		public static void RunFor(float seconds, float deltaTime = 1f / 60f)
		{
			double end = Time.m_Time + seconds - 1e-6;
			while (Time.m_Time < end && Time.timeScale > 0) Frame(deltaTime);
		}

		// Runs on a later frame, after delaySeconds of unscaled time; callable from any thread.
		public static void Post(Action action, float delaySeconds = 0f)
		{
			lock (posted) posted.Add((action, Time.m_Real + delaySeconds, Time.frameCount));
		}

		public static void SendFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }
		public static void SendPause(bool paused) { Broadcast("OnApplicationPause", paused); }

		public static void SendQuit()
		{
			Broadcast("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour m in behaviours.ToArray()) if (Live(m) && m.m_OnEnabled) Call(m, message, arg);
		}

		public static void PressKey(KeyCode key) { Input.Press(key); }
		public static void ReleaseKey(KeyCode key) { Input.Release(key); }

		// An asset: never in a scene, gets no messages, invisible to Find, survives loads. Parent children to it before adding their components.
		public static GameObject CreatePrefab(string name)
		{
			var g = new GameObject(name, new Transform()) { m_Asset = true };
			prefabs.Add(g);
			return g;
		}

		// Raised by Reset, so stand-ins with static state start over as well.
		public static event Action Resetting;

		public static void Reset()
		{
			foreach (GameObject g in objects.Where(o => o.transform.m_Parent == null).Concat(prefabs).ToArray()) Kill(g);
			lock (posted) posted.Clear();
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); pending.Clear(); prefabs.Clear(); scenes.Clear();
			scene = "";
			deferring = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Clear();
			Application.Reset();
			AndroidJavaClass.Calls.Clear();
			Handheld.Movies.Clear();
			Audio.AudioMixerSnapshot.Current = null;
			Social.Active = new Social.Local();
			Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Resetting?.Invoke();
		}

		// Scene loading: every object not kept by DontDestroyOnLoad goes, then the builder runs with Awake deferred.
		internal static void LoadScene(string name)
		{
			Action build;
			if (!scenes.TryGetValue(name, out build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded: it is not registered"); return; }
			foreach (GameObject g in objects.Where(o => o.transform.m_Parent == null && o.m_Scene != DDOL).ToArray()) Kill(g);
			scene = name;
			deferring++;
			try { build(); }
			finally { deferring--; }
			if (deferring > 0) return;
			MonoBehaviour[] p = pending.OrderBy(m => { var a = m.GetType().GetCustomAttribute<DefaultExecutionOrder>(true); return a == null ? 0 : a.order; }).ThenBy(m => m.m_Seq).ToArray();
			pending.Clear();
			foreach (MonoBehaviour m in p) Sync(m);
		}

		static bool Live(MonoBehaviour m) { return !m.m_Destroyed && !m.m_GO.m_Asset; }

		internal static void Register(GameObject g)
		{
			g.m_Scene = scene;
			objects.Add(g);
			foreach (Component c in g.m_Comps)
				if (c is MonoBehaviour)
				{
					((MonoBehaviour)c).m_Seq = ++seq;
					behaviours.Add((MonoBehaviour)c);
				}
			foreach (Transform t in g.transform.m_Ch) Register(t.m_GO);
		}

		internal static void Added(Component c)
		{
			var m = c as MonoBehaviour;
			if (m == null || c.m_GO.m_Asset) return;
			m.m_Seq = ++seq;
			behaviours.Add(m);
			Sync(m);
		}

		// Brings one behaviour's Awake/OnEnable/OnDisable state in line with its object's activity.
		internal static void Sync(MonoBehaviour m)
		{
			GameObject g = m.m_GO;
			if (m.m_Destroyed || g.m_Asset) return;
			bool act = g.activeInHierarchy;
			if (act && !m.m_Awoken)
			{
				if (deferring > 0) { if (!pending.Contains(m)) pending.Add(m); return; }
				m.m_Awoken = true;
				Call(m, "Awake", null);
				act = !m.m_Destroyed && g.activeInHierarchy;
			}
			if (!m.m_Awoken) return;
			bool en = act && m.m_Enabled;
			if (en != m.m_OnEnabled)
			{
				m.m_OnEnabled = en;
				Call(m, en ? "OnEnable" : "OnDisable", null);
			}
			if (!g.activeInHierarchy) m.StopAllCoroutines();
		}

		internal static void SyncTree(GameObject g)
		{
			foreach (Component c in g.m_Comps.ToArray()) if (c is MonoBehaviour) Sync((MonoBehaviour)c);
			foreach (Transform t in g.transform.m_Ch.ToArray()) SyncTree(t.m_GO);
		}

		internal static void Reparent(Transform t, Transform p, bool stays)
		{
			if (t.m_Parent == p) return;
			GameObject g = t.m_GO;
			string sc = g.Root.m_Scene;
			Vector3 w = t.World();
			if (t.m_Parent != null) t.m_Parent.m_Ch.Remove(t);
			t.m_Parent = p;
			if (p != null) p.m_Ch.Add(t); else g.m_Scene = sc;
			if (stays)
			{
				Vector3 pw = p == null ? new Vector3() : p.World();
				t.localPosition = new Vector3(w.x - pw.x, w.y - pw.y, w.z - pw.z);
			}
			if (p != null && p.m_GO.m_Asset && !g.m_Asset) MakeAsset(g);
			SyncTree(g);
		}

		static void MakeAsset(GameObject g)
		{
			g.m_Asset = true;
			objects.Remove(g);
			foreach (Component c in g.m_Comps) if (c is MonoBehaviour) behaviours.Remove((MonoBehaviour)c);
			foreach (Transform t in g.transform.m_Ch) MakeAsset(t.m_GO);
		}

		// The most-derived declaration of a message, whatever its access, with 0 or 1 parameter.
		static MethodInfo Method(Type t, string name)
		{
			MethodInfo mi;
			if (methods.TryGetValue((t, name), out mi)) return mi;
			const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type b = t; mi == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
				mi = b.GetMethods(f).FirstOrDefault(x => x.Name == name && x.GetParameters().Length < 2 && !x.IsGenericMethodDefinition);
			return methods[(t, name)] = mi;
		}

		// Exceptions are logged, as the engine does, and the loop goes on.
		internal static object Call(MonoBehaviour m, string name, object arg)
		{
			MethodInfo mi = Method(m.GetType(), name);
			if (mi == null) return null;
			try { return mi.Invoke(m, mi.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); return null; }
		}

		internal static Coroutine Run(MonoBehaviour m, IEnumerator e, string name)
		{
			if (e == null) return null;
			if (m.m_Destroyed || m.m_GO.m_Asset || !m.m_GO.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + m.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_Owner = m, m_Name = name };
			c.m_Stack.Push(e);
			m.m_Routines.Add(c);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		internal static void Destroy(Object o) { if ((object)o != null && !toDestroy.Contains(o)) toDestroy.Add(o); }

		static void DestroyNow(Object o)
		{
			var c = o as Component;
			if (o is GameObject) Kill((GameObject)o);
			else if (c != null && !(c is Transform) && !c.m_Destroyed)
			{
				if (c is MonoBehaviour && !c.m_GO.m_Asset) End((MonoBehaviour)c);
				c.m_GO.m_Comps.Remove(c);
				c.m_Destroyed = true;
			}
			else if (c == null) o.m_Destroyed = true;
		}

		static void Kill(GameObject g)
		{
			if (g.m_Destroyed) return;
			Transform p = g.transform.m_Parent;
			KillTree(g);
			if (p != null) p.m_Ch.Remove(g.transform);
		}

		static void KillTree(GameObject g)
		{
			if (!g.m_Asset) foreach (Component c in g.m_Comps.ToArray()) if (c is MonoBehaviour) End((MonoBehaviour)c);
			foreach (Transform t in g.transform.m_Ch.ToArray()) KillTree(t.m_GO);
			g.m_Destroyed = true;
			foreach (Component c in g.m_Comps) c.m_Destroyed = true;
			objects.Remove(g);
		}

		static void End(MonoBehaviour m)
		{
			if (m.m_OnEnabled) { m.m_OnEnabled = false; Call(m, "OnDisable", null); }
			m.StopAllCoroutines();
			if (m.m_Awoken) Call(m, "OnDestroy", null);
			behaviours.Remove(m);
			invokes.RemoveAll(i => i.m == m);
		}

		// Instantiate: clones the hierarchy, copies serialized fields, points references inside it at the clones, then activates.
		internal static Object Clone(Object original, Transform parent)
		{
			var go = original as GameObject;
			var comp = original as Component;
			// Any other object becomes a shallow memberwise copy that keeps the original's name.
			// Unity names its copy with "(Clone)" appended.
			if (go == null && comp == null) return original.Copy();
			GameObject src = go ?? comp.m_GO;
			var map = new Dictionary<Object, Object>();
			GameObject g = CloneTree(src, map);
			foreach (var kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields((Component)kv.Key, (Component)kv.Value, map);
			g.m_Name = src.m_Name + "(Clone)";
			if (parent != null) { g.transform.m_Parent = parent; parent.m_Ch.Add(g.transform); }
			if (parent != null && parent.m_GO.m_Asset) MakeAsset(g);
			else { Register(g); SyncTree(g); }
			return go != null ? g : map[comp];
		}

		static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
		{
			Transform t = s.transform;
			Transform nt = t is RectTransform ? new RectTransform { sizeDelta = ((RectTransform)t).sizeDelta } : new Transform();
			nt.localPosition = t.localPosition;
			var g = new GameObject(s.m_Name, nt) { m_Active = s.m_Active, tag = s.tag };
			map[s] = g;
			map[t] = nt;
			foreach (Component c in s.m_Comps.Skip(1))
			{
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_GO = g;
				g.m_Comps.Add(n);
				map[c] = n;
			}
			foreach (Transform ch in t.m_Ch)
			{
				Transform ct = CloneTree(ch.m_GO, map).transform;
				ct.m_Parent = nt;
				nt.m_Ch.Add(ct);
			}
			return g;
		}

		// Public and [SerializeField] fields of types the engine serializes (engine components: all their fields).
		static void CopyFields(Component a, Component b, Dictionary<Object, Object> map)
		{
			if (a is Behaviour) ((Behaviour)b).m_Enabled = ((Behaviour)a).m_Enabled;
			for (Type t = a.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				bool eng = t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (eng || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Ser(f.FieldType))
						f.SetValue(b, CopyValue(f.GetValue(a), map));
			}
		}

		static bool Ser(Type t)
		{
			if (t.IsArray) return Ser(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Ser(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEvent).IsAssignableFrom(t)) return true;
			return (t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine")
				&& !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");
		}

		// Collections are copied as new ones; events start without runtime listeners; other objects are shared.
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object r;
			if (v is Object) return map.TryGetValue((Object)v, out r) ? r : v;
			if (v is Events.UnityEvent) return Activator.CreateInstance(v.GetType());
			var a = v as Array;
			if (a != null)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			var l = v as IList;
			// Instances of [Serializable] classes are passed over as the same reference, so
			// original and clone share one object. Unity serializes such fields by value, giving
			// the clone its own copy.
			if (l == null) return v;
			var nl = (IList)Activator.CreateInstance(v.GetType());
			foreach (object e in l) nl.Add(CopyValue(e, map));
			return nl;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(string n) { name = n; }
		public string name { get; }

		public GameObject[] GetRootGameObjects()
		{
			string n = name;
			return EngineHost.objects.Where(g => g.transform.m_Parent == null && g.m_Scene == n).ToArray();
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(EngineHost.scene); }
		/// <summary>
		/// The load happens at once, inside this call. Unity's LoadScene finishes on the next
		/// frame, so code after the call there still runs against the old scene.
		/// </summary>
		public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }

		// Loads on the next frame.
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation();
			EngineHost.Post(() => { EngineHost.LoadScene(sceneName); op.isDone = true; });
			return op;
		}
	}
}
