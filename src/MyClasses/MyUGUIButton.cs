using UnityEngine;
using UnityEngine.UI;

namespace MyClasses
{
	/// <summary>
	/// A button that can be disabled and greyed out; sits beside the Button and its Image.
	/// </summary>
	public class MyUGUIButton : MonoBehaviour
	{
		public void SetEnable(bool isEnable)
		{
			GetComponent<Button>().interactable = isEnable;
		}

		/// <summary>
		/// A null material returns the Image to the default UI material.
		/// </summary>
		public void SetGray(bool isGray)
		{
			GetComponent<Image>().material = isGray ? MyAssetManager.Get2DGrayScale() : null;
		}
	}
}
