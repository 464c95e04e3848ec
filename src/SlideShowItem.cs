/*
 * Forwards UI pointer events on a slideshow item to its itemClicked delegate and turns a held
 * touch into per-frame pressure reports. A pointer down maps the UI pointer id to a
 * pressure-helper touch id. While that id is set and pressure is supported, Update sends the
 * pressure divided by its maximum to onDeepTouch every frame. A pointer up reports the release
 * through onDeepTouchReleased and clears the id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public 	class SlideShowItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
	public enum PointerEvent
	{ 
		DOWN,	
		UP,
		ENTER,
		EXIT,
		CLICK,
        INFO
	}

	public delegate void OnItemClicked(SlideShowItem sender, PointerEvent evt, PointerEventData data);
	public delegate void OnDeepTouched(SlideShowItem sender, int pointerID, float ratio);
	public delegate void OnDeepTouchReleased(SlideShowItem sender, int pointerID);

	public OnItemClicked itemClicked;
	public OnDeepTouched onDeepTouch;
	public OnDeepTouchReleased onDeepTouchReleased;

	private bool isDeepTouchRaised = false;
	private const bool IGNORE_SAME_DEEP_TOUCH = false;
	/// <summary>
	/// -1 means no touch is tracked; pointer down sets it and pointer up clears it.
	/// </summary>
	private int current3DTouchID = -1; 
	//============================================
	//Mono
	
	void Update()
	{
		if(TouchPressureHelper.Instance.touchPressureSupported)
		{
			if(current3DTouchID >= 0)
			{
				// For example, a pressure of 3 out of a possible 6 reports 0.5.
				float normalizedPressure = TouchPressureHelper.Instance.getPressure(current3DTouchID)/TouchPressureHelper.Instance.getMaximumPossiblePressure(current3DTouchID);
				isDeepTouchRaised = true;
				if(onDeepTouch != null)
                	onDeepTouch(this, current3DTouchID, normalizedPressure);
			}
		}
	}

	private void OnPointerEvent(PointerEvent evt, PointerEventData data)
	{
        switch(evt)
        {
            case PointerEvent.DOWN:
			{
				this.isDeepTouchRaised = false;
				current3DTouchID = TouchPressureHelper.Instance.getTouchID(data.pointerId);
			}
			break;

			case PointerEvent.UP:
			if(this.onDeepTouchReleased != null)
				this.onDeepTouchReleased(this, this.current3DTouchID);
			current3DTouchID = -1;
			break;

			case PointerEvent.ENTER:
			break;

			case PointerEvent.CLICK:
			break;
        }

		// Every event, whether or not the switch handles it, also reaches itemClicked.
		if(this.itemClicked != null)
		{
			itemClicked(this, evt, data);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.DOWN, eventData);
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.UP, eventData);
	}
	
	public void OnPointerEnter(PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.ENTER, eventData);
	}
	
	public void OnPointerExit(PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.EXIT, eventData);
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		OnPointerEvent(PointerEvent.CLICK, eventData);
	}
}
