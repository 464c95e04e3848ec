/*
 * Plain serializable data holders with public fields, shaped to match JSON payloads for purchases,
 * tokens, cloud saves, game cells, force-update checks, prices and the user name. They carry no
 * logic. Field names must equal the JSON keys, including the leading underscore in _id.
 * ResultMessage<T> wraps any of them with a status, a code and a message, and the collection
 * classes wrap their arrays inside an object field.
 */
using UnityEngine;

namespace CaldeZa
{
	[System.Serializable]
	public class IOSRestorePurchaseItemData
	{
		public string id;
		public string sku;
		public int quantity;
	}	
	
	[System.Serializable]
	public class PaymentItemDTO
	{
		public bool isActivated;
		public int currencyId;
		public string itemSku;
		public int price;
		public int typeId;
	}
	
	[System.Serializable]
	public class TokenResult
	{
		public string accessToken;
		public string refreshToken;
		/// <summary>
		/// Kept as raw text; nothing here parses it into a date.
		/// </summary>
		public string expireDate;
	}
	
	[System.Serializable]
	public class CloudCellCollection
	{
		/// <summary>
		/// The array sits under the key "datas", so a response must hold its items under that exact
		/// key to fill it.
		/// </summary>
		public CloudCellDataResult[] datas;
	}
	
	[System.Serializable]
	public class CloudCellDataResult
	{
		public string _id;
		public string gameDataId;
		public string datePlayUpdate;
		public string fileUrl;
		public string checkSum;
		public int hoursNumber;
		public string platformOS;
		public string status;
		public bool flagSaveAmazonS3;
	}
	
	[System.Serializable]
	public class CloudCellUploadResult
	{
		public string datePlayUpdate;
		public string fileUrl;
		public string cellName;
		public string id;
	}
	
	[System.Serializable]
	public class CloudControllerConfigResult
	{
		public string _id;
		public string gameDataId;
		public string userId;
		public string status;
		public string fileUrl;
	}
	
	[System.Serializable]
	public class CloudControllerConfigUploadResult
	{
		public string _id;
		public string gameDataId;
		public string userId;
		public string fileUrl;
		public string status;
	}
	
	[System.Serializable]
	public class CloudGameDataCollection
	{
		public CloudGameDataResult[] datas;
	}
	
	[System.Serializable]
	public class CloudGameDataResult
	{
		public string _id;
		public string gameId;
		public string userId;
		public string status;
	}
	
	[System.Serializable]
	public class ForceUpdateResponse
	{
		public bool supported;
		public string downloadUrl;
		public int version;
	}
	
	[System.Serializable]
	public class GameCellDTO
	{
		public string checksum;
		public string dateCreate;
		public string dateUpdate;
		public string gameCellId;
		public int hoursNumber;
		public string platformOS;
		public string status;
	}
	[System.Serializable]
	public class GameCellDownloadDTO
	{
		public string gameCellId;
		public string dateUpdate;
		public string checksum;
		public string url;
	}	
	
	[System.Serializable]
	public class GameCellDownloadDTOCollection
	{
		/// <summary>
		/// Unlike the other collections, this one reads its array from the key "data", not "datas".
		/// </summary>
		public GameCellDownloadDTO[] data;
	}
	
	[System.Serializable]
	public class PremiumPrice
	{
		/// <summary>
		/// Price is text here, while PaymentItemDTO holds an int price.
		/// </summary>
		public string price;
		public string currencyCode;
	}
	
	[System.Serializable]
	public class Me
	{
		public string username;
	}
	
	[System.Serializable]
	public class ResultMessage<T>
	{
		public int status;
		public int code;
		public string message;
		/// <summary>
		/// Typed payload; its type is fixed by the T the caller deserializes with.
		/// </summary>
		public T data;
	}
}
