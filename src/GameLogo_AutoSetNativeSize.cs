/*
 * Sizes the attached Image to its sprite's pixel size, shrunk to 80% when the width-to-height
 * ratio is at most 1.3339844; for example, 1024x768 gives 1.333 and a scale of 0.8.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameLogo_AutoSetNativeSize : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Image image = GetComponent<Image>();

		if(image!=null)
		{
			image.preserveAspect = true;

			float scale = 1.0f;

			float aspect = (Screen.width * 1.0f) / Screen.height ;


			if(aspect<=1.3339844f)
			{
				scale = 0.8f;
			}
			image.rectTransform.sizeDelta = new Vector2(image.sprite.rect.width * scale, image.sprite.rect.height * scale);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
