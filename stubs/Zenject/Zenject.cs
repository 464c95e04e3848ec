// Stand-in for Zenject (dependency injection): [Inject] by reflection, shared prefab instances, scene context.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
	/// <summary>
	/// In this stub only fields and properties can take [Inject]; Zenject's attribute also marks
	/// methods, constructors and parameters.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class InjectAttribute : Attribute { }

	public class DiContainer
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		// One clone per prefab, kept across scene loads.
		static readonly Dictionary<GameObject, GameObject> prefabInstances = new Dictionary<GameObject, GameObject>();
		readonly Dictionary<Type, Func<object>> bindings = new Dictionary<Type, Func<object>>();

		public DiContainer() { bindings[typeof(DiContainer)] = () => this; }

		public ConcreteIdBinderGeneric<TContract> Bind<TContract>() { return new ConcreteIdBinderGeneric<TContract>(this); }

		internal void Add(Type contract, Func<object> get) { bindings[contract] = get; }

		public TContract Resolve<TContract>() { return (TContract)Resolve(typeof(TContract)); }

		// null when unbound.
		public object Resolve(Type contract)
		{
			Func<object> get;
			// An unbound contract resolves to null here, unlike Zenject, which throws when it
			// cannot resolve a contract.
			return bindings.TryGetValue(contract, out get) ? get() : null;
		}

		// Fills [Inject] instance fields and properties, whatever their access, base classes included.
		public void Inject(object obj)
		{
			for (Type t = obj.GetType(); t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(All))
				{
					object v = f.IsDefined(typeof(InjectAttribute), false) ? Resolve(f.FieldType) : null;
					if (v != null) f.SetValue(obj, v);
				}
				foreach (PropertyInfo p in t.GetProperties(All))
				{
					object v = p.IsDefined(typeof(InjectAttribute), false) && p.GetSetMethod(true) != null ? Resolve(p.PropertyType) : null;
					if (v != null) p.SetValue(obj, v);
				}
			}
		}

		public void InjectGameObject(GameObject gameObject)
		{
			foreach (MonoBehaviour m in gameObject.GetComponentsInChildren<MonoBehaviour>(true)) Inject(m);
		}

		// The clone is injected before its Awake and returned active.
		public GameObject InstantiatePrefab(GameObject prefab, Transform parent)
		{
			GameObject clone = Clone(prefab, parent);
			InjectGameObject(clone);
			clone.SetActive(true);
			return clone;
		}

		static GameObject Clone(GameObject prefab, Transform parent)
		{
			bool active = prefab.activeSelf;
			prefab.SetActive(false);
			GameObject clone = parent == null ? Object.Instantiate(prefab) : Object.Instantiate(prefab, parent);
			prefab.SetActive(active);
			return clone;
		}

		internal object FromPrefab(GameObject prefab, Type concrete)
		{
			foreach (GameObject k in new List<GameObject>(prefabInstances.Keys)) if (k == null) prefabInstances.Remove(k);
			GameObject clone;
			if (!prefabInstances.TryGetValue(prefab, out clone) || clone == null)
			{
				// Cached before injection, so the clone's own [Inject] members resolve to it.
				prefabInstances[prefab] = clone = Clone(prefab, null);
				InjectGameObject(clone);
				Object.DontDestroyOnLoad(clone);
				clone.SetActive(true);
			}
			Component c = clone.GetComponent(concrete);
			return c == null ? null : c;
		}
	}

	public class FromBinderGeneric<TContract>
	{
		internal readonly DiContainer container;
		internal readonly Type contract;

		internal FromBinderGeneric(DiContainer c, Type contractType) { container = c; contract = contractType; }

		public ScopeBinder FromPrefab(GameObject prefab)
		{
			container.Add(contract, () => container.FromPrefab(prefab, typeof(TContract)));
			return new ScopeBinder();
		}
	}

	public class ConcreteIdBinderGeneric<TContract> : FromBinderGeneric<TContract>
	{
		internal ConcreteIdBinderGeneric(DiContainer c) : base(c, typeof(TContract)) { }

		public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract { return new FromBinderGeneric<TConcrete>(container, contract); }
	}

	// FromPrefab bindings are already one shared instance per prefab.
	public class ScopeBinder
	{
		public void AsSingle() { }
	}

	public abstract class MonoInstallerBase : MonoBehaviour
	{
		protected internal DiContainer Container { get; internal set; }

		public abstract void InstallBindings();
	}

	public abstract class MonoInstaller : MonoInstallerBase { }

	public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

	// Runs first in its scene: installs the bindings, then injects the scene's MonoBehaviours before their Awake.
	[DefaultExecutionOrder(-10000)]
	public class SceneContext : MonoBehaviour
	{
		public List<MonoInstaller> installers = new List<MonoInstaller>();

		void Awake()
		{
			var container = new DiContainer();
			foreach (MonoInstaller i in installers)
			{
				i.Container = container;
				i.InstallBindings();
			}
			var scene = new List<MonoBehaviour>();
			foreach (GameObject root in gameObject.scene.GetRootGameObjects()) scene.AddRange(root.GetComponentsInChildren<MonoBehaviour>(true));
			foreach (MonoBehaviour m in scene) container.Inject(m);
		}
	}
}
