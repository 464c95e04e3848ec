/*
 * Keeps a button mapping for each game-controller device and remembers which device is current.
 * Entries are created on demand. Naming a device that has no entry builds one from a mapping
 * bundled in Resources, or from fixed fallbacks, and appends it to the list. The whole state
 * round-trips through SaveJSON and LoadJSON as MiniJSON-style dictionaries and lists. The current
 * controller is re-resolved by name whenever the cached one no longer matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using InControl;
using MyClasses;

public class ControllerConfig
{
	/// <summary>
	/// Starts with no entries; the first read of CurrentController adds a default entry for
	/// "non-device".
	/// </summary>
	public ControllerConfig()
	{
		mCurrentControllerName = "non-device";
		mListController = new List<GameController>();
	}

	public string FILE_PATH
	{
		get
		{
			return Application.persistentDataPath + "/controller.txt"; 
		}
	}
	
	/// <summary>
	/// Gets the current controller.
	/// </summary>
	/// <value>The current controller.</value>
	public GameController CurrentController
	{
		get
		{
			// The cache is checked by name, so a name change made by SetController or LoadJSON is
			// picked up here. SetController first adds a default entry when none exists, which
			// guarantees that GetController finds one.
			if (mCurrentController == null
				|| mCurrentController.Name != mCurrentControllerName) {
				SetController(mCurrentControllerName);
				mCurrentController = GetController(mCurrentControllerName);
			}
			
			return mCurrentController;
		}
	}
	
	public static ControllerConfig Instance
	{
		get
		{
			if (mInstance == null) {
				// Taken from AccountManager and cached; creating a ControllerConfig directly does
				// not set this.
				mInstance = AccountManager.Instance.ControllerConfigManager;
			}
			
			return mInstance;
		}
	}
	
	/// <summary>
	/// Sets the controller.
	/// </summary>
	/// <param name="deviceName">Device name.</param>
	public void SetController(string deviceName)
	{
		MyLogger.Log("Control", "SetController() " + deviceName);
		// Adds an entry only when no entry has this name, so existing mappings are kept and names
		// stay unique through this path. The cached current controller is refreshed later by
		// CurrentController.
		if (GetController(deviceName) == null) {
			mListController.Add(_GetControllerDefaultSetting(deviceName));
		}
		mCurrentControllerName = deviceName;
	}
	
	/// <summary>
	/// Gets the controller.
	/// </summary>
	/// <returns>The controller.</returns>
	/// <param name="deviceName">Name device.</param>
	public GameController GetController(string deviceName)
	{
		// Linear scan; returns the first entry with the exact name, or null.
		for (int i = 0, length = mListController.Count; i < length; i++) {
			if (mListController[i].Name == deviceName) {
				return mListController[i];
			}
		}
		return null;
	}
	
	private GameController _GetControllerDefaultSetting(string deviceName)
	{
		GameController gameController = new GameController(deviceName);
		
		// The mapping file is read once. If it cannot be loaded, the field stays null and the load
		// is tried again on the next call.
		if (mControllerData == null) {
			TextAsset textAsset = Resources.Load("Configs/controller_mapping") as TextAsset;
			if (textAsset != null) {
                mControllerData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(textAsset.text);
			}
			
			if (mControllerData != null) {
				//Try get controller data for Android, because it currently oke.
				mControllerData = (Dictionary<string, object>)mControllerData["Android"];
			}
		}
		
		// A device listed in the mapping gets its buttons from there; any other device gets one of
		// the fixed sets below.
		if (mControllerData != null && mControllerData.ContainsKey(deviceName)) {
            Dictionary<string, object> map = (Dictionary<string, object>)mControllerData[deviceName];
			gameController.LoadJSON(map);
		}
		else {
			if (deviceName.Equals("Unknown Device")) {
				gameController.A = InputControlType.Button13;
				gameController.B = InputControlType.Button1;
				gameController.C = InputControlType.Button0;
				gameController.Start = InputControlType.Button2;
			}
			else {
				gameController.A = InputControlType.Action1;
				gameController.B = InputControlType.Action2;
				gameController.C = InputControlType.Action3;
				gameController.Start = InputControlType.Action4;
			}
		}

		return gameController;
	}

    public Dictionary<string, object> SaveJSON()
	{		
		if (mRawData == null) {
            mRawData = new Dictionary<string, object>();
		}
		
		// The same dictionary is reused and cleared on each call, so a result from an earlier call
		// is overwritten.
		mRawData.Clear();
		mRawData["CurrentControllerName"] = mCurrentControllerName;
		
        List<object> listControllerRawData = new List<object>();
		for (int i = 0, length = mListController.Count; i < length; i++) {
			listControllerRawData.Add(mListController[i].SaveJSON());
		}
		mRawData["ListController"] = listControllerRawData;
		
		return mRawData;
	}
	
	public void LoadJSON(Dictionary<string, object> data)
	{
		if (data == null) {
			return;
		}
		
		// A missing key leaves the current name unchanged. If the saved name is "non-device" and
		// that entry is dropped below, the next read of CurrentController adds a fresh default for
		// it.
		if (data.ContainsKey("CurrentControllerName")) {
			mCurrentControllerName = data["CurrentControllerName"].ToString();
		}
		
		if (data.ContainsKey("ListController")) {
			List<object> listControllerRawData = (List<object>)data["ListController"];
			
			int count = listControllerRawData.Count;
			// With two or more saved entries, the last one named "non-device", if any, is dropped.
			// A single entry is always kept.
			int indexNonDevice = -1;
			// Clearing first keeps list indexes equal to i, which the name check below relies on.
			mListController.Clear();
			for (int i = 0; i < count; i++) {
				mListController.Add(new GameController((Dictionary<string, object>)listControllerRawData[i]));
				if (mListController[i].Name == "non-device") {
					indexNonDevice = i;
				}
			}
			
			if (count >= 2 && indexNonDevice >= 0) {
				mListController.RemoveAt(indexNonDevice);
			}
		}
	}
	//------------------------------------------
	//--------------Properties Or Fields--------
	//------------------------------------------
	public class GameController
	{
		public GameController(string name)
		{
			Name = name;
		}
		
        public GameController(Dictionary<string, object> jsonData)
		{
			// Fields absent from the data keep their defaults: buttons at enum value 0 and Name
			// null.
			LoadJSON(jsonData);
		}
		
		public string Name
		{
			get; set;
		}

		public InputControlType A
		{
			get; set;
		}
		public InputControlType B
		{
			get; set;
		}
		public InputControlType C
		{
			get; set;
		}
		public InputControlType Start
		{
			get; set;
		}
		public bool IsReverseY
		{
			get; set;
		}
		
		public Dictionary<string, object> SaveJSON()
		{
            // A null or empty Name is written as an empty string. Buttons are written as their
            // enum ints, and IsReverseY is written under the key "InvertY".
            Dictionary<string, object> jsonData = new Dictionary<string, object>(){
				{"Name", string.IsNullOrEmpty(Name) ? string.Empty : Name},
				{"A", (int)A},
				{"B", (int)B},
				{"C", (int)C},
				{"Start", (int)Start},
				{"InvertY", IsReverseY}
			};

			return jsonData;
		}

        public void LoadJSON(Dictionary<string, object> jsonData)
		{
			if (jsonData.ContainsKey("Name")) {
				Name = jsonData["Name"].ToString();
			}
			
			if (jsonData.ContainsKey("A")) {
				// Values go through ToString and int.Parse, so both numeric and text values load;
				// an unparsable value throws.
				A = (InputControlType)int.Parse(jsonData["A"].ToString());
			}
			
			if (jsonData.ContainsKey("B")) {
				B = (InputControlType)int.Parse(jsonData["B"].ToString());
			}
			
			if (jsonData.ContainsKey("C")) {
				C = (InputControlType)int.Parse(jsonData["C"].ToString());
			}
			
			if (jsonData.ContainsKey("Start")) {
				Start = (InputControlType)int.Parse(jsonData["Start"].ToString());
			}

			if (jsonData.ContainsKey("InvertY")) {
				IsReverseY = bool.Parse(jsonData["InvertY"].ToString());
			} else {
				IsReverseY = false;
			}
			
			MyLogger.Log("Control", "LoadJSON() Name=" + Name
			             + " - A=" + A + "(" + (int)A + ")"
			             + " - B=" + B + "(" + (int)B + ")"
			             + " - C=" + C + "(" + (int)C + ")"
			             + " - Start=" + Start + "(" + (int)Start + ")"
			             + " - ReserveY=" + IsReverseY
			             );
		}
	}
	//------------------------------------------
	//--------------Private Data----------------
	//------------------------------------------
	private static ControllerConfig mInstance = null;
	
	private string mCurrentControllerName;
	private List<GameController> mListController = new List<GameController>();
	
    private Dictionary<string, object> mRawData;
    private Dictionary<string, object> mControllerData;
	
	private GameController mCurrentController;
}
