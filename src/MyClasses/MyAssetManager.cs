using UnityEngine;

namespace MyClasses
{
	/// <summary>
	/// Shared UI assets made on first use.
	/// </summary>
	public static class MyAssetManager
	{
		private static Material mGrayScale;

		/// <summary>
		/// The grey-out material for UI images.
		/// </summary>
		public static Material Get2DGrayScale()
		{
			if (mGrayScale == null)
			{
				mGrayScale = new Material(Shader.Find("UI/Default"));
				mGrayScale.name = "2DGrayScale";
			}
			return mGrayScale;
		}
	}
}
