using UnityEngine;
using MyClasses;
using System.IO;
using Phoenix.Machine.Genesis;
using System.Globalization;

public class GameSave
{
	public const bool DEBUG_MODE = false;
	public const int MAX_SLOT = 3;

	private PhoenixManager mPhoenixManager;
	
	//------------------------------------------
	//--------------Properties Or Fields--------
	//------------------------------------------
	
	/// <summary>
	/// Gets the root path of where the game save stored
	/// </summary>
	/// <value>The root path.</value>
	public string RootPath
	{
		get
		{
			if (mRootPath == null) {
				// The directory is created on first access so that the slot paths built from it
				// can be written to.
				mRootPath = Application.persistentDataPath + "/Save/";
				
				if (!Directory.Exists(mRootPath)) {
					// Create new directory
					Directory.CreateDirectory(mRootPath);
				}
			}
			
			return mRootPath;
		}
	}

	public string CurFilePath
	{
		get 
		{
			return mCurFilePath;
		}
	
		set
		{
			mCurFilePath = value;
		}
	}
	
	/// <summary>
	/// Gets the save count.
	/// </summary>
	/// <value>The save count.</value>
	public int CountSave
	{
		get
		{
			int count = 0;
			for (int i = 0; i < MAX_SLOT; i++) {
				if (IsExist(i)) {
					count++;
				}
			}
			
			return count;
		}
	}
	
	public static GameSave Instance
	{
		get
		{
			if (mInstance == null) {
				mInstance = AccountManager.Instance.GameSaveManager;
			}
				
			return mInstance;
		}
	}
	
	/// <summary>
	/// Determines whether the save slot is exist.
	/// </summary>
	/// <returns><c>true</c> if the save slot is exist; otherwise, <c>false</c>.</returns>
	/// <param name="slotIndex">Slot index.</param>
	public bool IsExist(int slotIndex)
	{
		string path = GetSlotPath(slotIndex);
		// A zero-byte file counts as an empty slot.
		return File.Exists(path) && SaveGameUtils.GetFileSize(path) > 0;
	}
	
	/// <summary>
	/// Gets the slot path.
	/// </summary>
	/// <returns>The slot path.</returns>
	/// <param name="slotIndex">Slot index.</param>
	public string GetSlotPath(int slotIndex)
	{
		// Indexes outside -1 to MAX_SLOT - 1 are clamped, so 5 maps to "2.sav" and -3 maps to
		// "-1.sav". Slot -1 has its own file, but CountSave never counts it.
		slotIndex = Mathf.Clamp(slotIndex, -1, MAX_SLOT - 1);
		return RootPath + slotIndex + ".sav";
	}
	
	/// <summary>
	/// Gets data check sum of slot
	/// </summary>
	public string GetSlotChecksum(int slotIndex)
	{
		if (IsExist(slotIndex)) {
			return MyUtilities.HashMD5Hex(GetSlotPath(slotIndex));
		}
		return string.Empty;
	}
	
	public void SetLastCloudSaveTimeOfSlot(int slotIndex, long unixTime)
	{
		PlayerPrefs.SetString(KEY_LAST_CLOUD_SAVE_TIME + slotIndex, unixTime.ToString());
	}
	
	public long GetLastCloudSaveTimeOfslot(int slotIndex)
	{
		string defaultTime = "0"; //default means not avaiable;
		
		string timeString = PlayerPrefs.GetString(KEY_LAST_CLOUD_SAVE_TIME + slotIndex, defaultTime);
		
		// The stored text "0" means no cloud time was recorded, and the slot file's last write
		// time is used instead. A recorded time of exactly 0 is treated the same way. Any other
		// text must parse as a long, or this throws.
		if (timeString == defaultTime)
		{
			PhoenixDebug.Log("PHX - COULD NOT GET LAST CLOUD SAVE TIME, GET DEFAULT");
			return MyTime.ConvertDateLocalTimeToUnixTime(File.GetLastWriteTime(GetSlotPath(slotIndex)).ToUniversalTime());
		}
		else
		{
			return long.Parse(timeString);
		}
	}

	public void SetSlotModifyTime(int slotIndex, string dateTime) {
		// Expects day/month/year with a 24-hour clock, parsed with the invariant culture; any
		// other layout throws FormatException.
		System.DateTime saveDateTime = System.DateTime.ParseExact(dateTime, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);;
		SetSlotModifyTime(slotIndex, MyClasses.MyTime.ConvertDateTimeToUnixTime(saveDateTime));
	}

	public void SetSlotModifyTime(int slotIndex, long unixTime) {		
		//The time stamp is synchronous between between local time and real time before on upload save. 
		//We can access this time on future if it hard to capture real time.
		PlayerPrefs.SetString ("Save_Savetime_" + slotIndex, unixTime.ToString ());

		// Listeners are notified on every write, even when the value is unchanged.
		if (OnSaveUpdateTimeChanged != null) 
		{
			OnSaveUpdateTimeChanged();
		}
	}

	/// <summary>
	/// Gets the modify time for slot
	/// </summary>
	/// <returns>The slot modify time.</returns>
	/// <param name="slotIndex">Slot index.</param>
	public long GetSlotModifyTime(int slotIndex) 
	{
		string defaultTime = "0"; //default means not avaible;
		
		string timeString = PlayerPrefs.GetString ("Save_Savetime_" + slotIndex, defaultTime);
		
		// Uses the same "0" fallback to the file's last write time as the cloud save time.
		if (timeString == defaultTime)
		{
			return MyClasses.MyTime.ConvertDateLocalTimeToUnixTime (File.GetLastWriteTime (GetSlotPath (slotIndex)).ToUniversalTime ());
		}
		else
		{
			return long.Parse(timeString);
		}
	}
	
	/// <summary>
	/// Sets the saveGame Playtime Amount
	/// </summary>
	public void SetSlotPlaytime(int slotIndex, int minute) 
	{
		// Play time is kept in minutes per slot; a slot that was never set reads as 0.
		PlayerPrefs.SetInt ("Save_Playtime_" + slotIndex, minute);
	}
	
	/// <summary>
	/// Gets the time that the amount of time played in the game.
	/// </summary>
	/// <returns>The time that the amount of time played in the game.</returns>
    public int GetSlotPlaytime(int slotIndex)
    {
        int value = PlayerPrefs.GetInt("Save_Playtime_" + slotIndex, 0);
        return value;
    }

	public bool Save(int slotIndex, SaveStateCompleted onSaveCompletedCallback)
	{
		slotIndex = Mathf.Clamp(slotIndex, -1, MAX_SLOT - 1);
		
		string path = GetSlotPath(slotIndex);
		
		// The PhoenixManager is looked up once and reused. The method always returns true;
		// completion is reported only through the callback.
		if (mPhoenixManager == null) {
			mPhoenixManager = GameObject.FindObjectOfType<PhoenixManager>();
		}
		
		mPhoenixManager.SaveGame(path, onSaveCompletedCallback);
		return true;	
	}
	
	/// <summary>
	/// Delete the file at the provided path.
	/// </summary>
	public void Delete(int slotIndex)
	{
		string path = GetSlotPath(slotIndex) ;
		
		if (File.Exists(path)) {
			File.Delete(path);
		}
	}
	
	/// <summary>
	/// Move FROM Slot, TO Slot
	/// </summary>
	/// <param name="fromIndex">From index.</param>
	/// <param name="toIndex">To index.</param>
	public void Move(int fromIndex, int toIndex)
	{
		string fromPath = GetSlotPath(fromIndex);
		string toPath = GetSlotPath(toIndex);

		// File.Move throws when the destination exists, so the target slot's file is deleted first
		// and its old save is lost.
		if (File.Exists(toPath)) {
			File.Delete(toPath);
		} 
		
		File.Move(fromPath, toPath);
	}
	
	/// <summary>
	/// Copy the specified fromIndex and toIndex.
	/// </summary>
	/// <param name="fromIndex">From index.</param>
	/// <param name="toIndex">To index.</param>
	public void Copy(int fromIndex, int toIndex)
	{
		string fromPath = GetSlotPath(fromIndex);
		string toPath = GetSlotPath(toIndex);

		// File.Copy without overwrite throws when the destination exists, which is why the target
		// is deleted first.
		if (File.Exists(toPath)) {
			File.Delete(toPath);
		} 
		
		File.Copy(fromPath, toPath);
	}

	//------------------------------------------
	//------------------Events------------------
	//------------------------------------------
	public System.Action OnSaveUpdateTimeChanged;

	
	//------------------------------------------
	//--------------Private Data----------------
	//------------------------------------------
	
	private static GameSave mInstance = null;
	private string mRootPath;
	private string mCurFilePath;

	private const string KEY_LAST_CLOUD_SAVE_TIME = "key_last_cloud_save_time_";
	
}
