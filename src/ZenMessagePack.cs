/*
 * Bridges JSON-style objects and MessagePack bytes: outgoing data is printed to a JSON string and
 * packed as a single MessagePack string, and incoming MessagePack is unpacked, turned into text by
 * ToString, then parsed as JSON. ZenDictionary builds outgoing objects through typed Add
 * overloads, and ZenMessagePack holds the static pack and unpack routines, which log failures and
 * return default or null.
 */
using System;
using System.IO;
using System.Text;
using MsgPack;
using MsgPack.Serialization;
using UnityEngine;

public class ZenDictionary : JSONObject
{
	public ZenDictionary() : base(JSONObject.Type.OBJECT)
	{
	}

	public MemoryStream ToStream()
	{
		return ZenMessagePack.SerializeObject(this.Print(false));
	}

	public void Add(string key, string value)
	{
		this.AddField(key, value);
	}

	public void Add(string key, int value)
	{
		this.AddField(key, value);
	}

	public void Add(string key, long value)
	{
		this.AddField(key, value);
	}

	/// <summary>
	/// Doubles are narrowed to float before storing, so digits past float precision are lost.
	/// </summary>
	public void Add(string key, double value)
	{
		this.Add(key, (float)value);
	}

	public void Add(string key, float value)
	{
		this.AddField(key, value);
	}

	public void Add(string key, bool value)
	{
		this.AddField(key, value);
	}

	/// <summary>
	/// The ints become a nested JSON array field; a null array throws inside foreach.
	/// </summary>
	public void Add(string key, int[] value)
	{
		JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
		foreach (int item in value)
		{
			array.Add(item);
		}
		this.AddField(key, array);
	}
}

public static class ZenMessagePack
{
	public static T DeserializeObject<T>(byte[] payLoadBytes, int payloadType = (int)WarpContentTypeCode.MESSAGE_PACK)
	{
		// JSON is UTF-8 text; any other type than JSON or MESSAGE_PACK returns default(T).
		if (payloadType == (int)WarpContentTypeCode.JSON)
		{
			// Unlike the MessagePack branch, this path has no try, so a parse error reaches the
			// caller.
			string json = Encoding.UTF8.GetString(payLoadBytes, 0, payLoadBytes.Length);
			return JsonUtility.FromJson<T>(json);
		}
		if (payloadType == (int)WarpContentTypeCode.MESSAGE_PACK)
		{
			try
			{
				// The ToString text of the unpacked object is parsed as JSON; any unpack or parse
				// exception is caught, logged, and falls through to default(T).
				MessagePackObject messagePackObject = Unpacking.UnpackObject(new MemoryStream(payLoadBytes));
				UIHelper.Log("--Payload: " + messagePackObject, false);
				string json = messagePackObject.ToString();
				return JsonUtility.FromJson<T>(json);
			}
			catch (Exception ex)
			{
				UIHelper.Log("---------------DeserializeObject (2 param): throw Ex: " + ex.Message, false);
			}
		}
		return default(T);
	}

	public static JSONObject DeserializeObject(byte[] payLoadBytes)
	{
		try
		{
			MessagePackObject messagePackObject = Unpacking.UnpackObject(new MemoryStream(payLoadBytes));
			UIHelper.Log("--Payload: " + messagePackObject, false);
			string text = messagePackObject.ToString();
			return new JSONObject(text, -2, false, false);
		}
		catch (Exception ex)
		{
			UIHelper.Log("---------------DeserializeObject (1 param): throw Ex: " + ex.Message, false);
		}
		return null;
	}

	public static MemoryStream SerializeObject<T>(T obj)
	{
		return ZenMessagePack.SerializeObject(JsonUtility.ToJson(obj));
	}

	/// <summary>
	/// The whole string is packed as one MessagePack string value; the returned stream's position
	/// is left at its end, so readers must rewind it or use ToArray.
	/// </summary>
	public static MemoryStream SerializeObject(string message)
	{
		MemoryStream memoryStream = new MemoryStream();
		MessagePackSerializer.Get<string>().Pack(memoryStream, message);
		return memoryStream;
	}

	private static SerializationContext context = new SerializationContext();
}
