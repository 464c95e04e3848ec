using System.Collections.Generic;
using UnityEngine;

namespace MyClasses
{
	/// <summary>
	/// English texts read once from Resources/Localization/English: one KEY=text a line, "\n" for a line break.
	/// A missing key comes back as itself.
	/// </summary>
	public static class MyLocalizationManager
	{
		const string FILE_PATH = "Localization/English";
		const string KEY_CREDITS = "_CREDITS";

		private static Dictionary<string, string> mTexts;

		public static string LoadKey(string key)
		{
			if (mTexts == null)
			{
				mTexts = new Dictionary<string, string>();
				TextAsset textAsset = Resources.Load<TextAsset>(FILE_PATH);
				if (textAsset != null)
				{
					foreach (string line in textAsset.text.Split('\n'))
					{
						int index = line.IndexOf('=');
						if (index > 0)
						{
							mTexts[line.Substring(0, index).Trim()] = line.Substring(index + 1).TrimEnd('\r').Replace("\\n", "\n");
						}
					}
				}
			}

			string text;
			return key != null && mTexts.TryGetValue(key, out text) ? text : key;
		}

		/// <summary>
		/// A format string: {0} publisher, {1} developer, {2} team, {3} QA.
		/// </summary>
		public static string GetCredits()
		{
			return LoadKey(KEY_CREDITS);
		}
	}
}
