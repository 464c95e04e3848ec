using UnityEngine;
using System.Collections.Generic;

public class EnumParser{
	public static Dictionary<string, System.Object> EnumDB = new Dictionary<string, System.Object>();

	public static System.Object ConvertToEnum(System.Type enumType, string key){
		// The cache key is the type name plus the lower-cased key, so keys differing only in case
		// share one entry, and the parse ignores case to match. An unknown name makes Enum.Parse
		// throw and nothing is cached.
		string dbKey = enumType.Name + "." + key.ToLower();

		if(EnumDB.ContainsKey(dbKey)){
			return EnumDB[dbKey];
		}

		EnumDB[dbKey] = System.Enum.Parse(enumType, key, true);

		return EnumDB[dbKey];
	}
}
