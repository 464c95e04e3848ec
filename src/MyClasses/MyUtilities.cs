using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace MyClasses
{
	/// <summary>
	/// Scene-object lookup by name and file hashing.
	/// </summary>
	public static class MyUtilities
	{
		/// <summary>
		/// The first descendant of root (depth first, inactive ones included) with this name, or null.
		/// </summary>
		public static GameObject FindObject(GameObject root, string name)
		{
			return FindChildObject(root, name);
		}

		public static GameObject FindChildObject(GameObject parent, string name)
		{
			if (parent == null)
			{
				return null;
			}

			foreach (Transform child in parent.transform)
			{
				if (child.name == name)
				{
					return child.gameObject;
				}

				GameObject found = FindChildObject(child.gameObject, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// An active scene object with this name, or null.
		/// </summary>
		public static GameObject FindRootObject(string name)
		{
			return GameObject.Find(name);
		}

		/// <summary>
		/// MD5 of the file's bytes as lower-case hex.
		/// </summary>
		public static string HashMD5Hex(string filePath)
		{
			using (MD5 md5 = MD5.Create())
			{
				return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(filePath))).Replace("-", "").ToLowerInvariant();
			}
		}
	}
}
