// Stand-in for Unity UI (UnityEngine.UI), UnityEngine.Events and the pointer interfaces of UnityEngine.EventSystems: components holding their state.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> m_Calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_Calls.Add(call); }
		public void RemoveAllListeners() { m_Calls.Clear(); }
		public void Invoke() { foreach (UnityAction c in m_Calls.ToArray()) c(); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	// UI objects carry a RectTransform.
	[RequireComponent(typeof(RectTransform))]
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		// No renderer: the fade is not modelled.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public bool preserveAspect { get; set; }
	}

	public class RawImage : MaskableGraphic { public Texture texture { get; set; } }
	public class Text : MaskableGraphic { public virtual string text { get; set; } = ""; }
	public class Selectable : UIBehaviour { public bool interactable { get; set; } = true; }

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		/// <summary>
		/// The stub Button handles no pointer clicks, so nothing here calls Invoke on its own,
		/// unlike Unity's Button, which invokes onClick when it is clicked.
		/// </summary>
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	/// <summary>
	/// In this stub isOn is a plain property: setting it fires no onValueChanged and no toggle
	/// group turns the others off, unlike Unity's Toggle.
	/// </summary>
	public class Toggle : Selectable { public bool isOn { get; set; } }
	public class Slider : Selectable { }

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
		public TouchScreenKeyboardType keyboardType { get; set; }
	}

	// A plain list of vertices.
	public class VertexHelper
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		public int currentVertCount { get { return m_Verts.Count; } }
		public void AddVert(UIVertex v) { m_Verts.Add(v); }
		public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(m_Verts); }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = m_Verts[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { m_Verts[i] = vertex; }
	}

	public abstract class BaseMeshEffect : UIBehaviour
	{
		public abstract void ModifyMesh(VertexHelper vh);
	}

	// No mesh is drawn, so the shadow adds no vertices.
	public class Shadow : BaseMeshEffect { public override void ModifyMesh(VertexHelper vh) { } }
	public class Outline : Shadow { }
}
