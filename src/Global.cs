/*
 * Holds client settings and session state in one lazily created instance reached through
 * Global._G; other code reads and writes its public fields directly. Device, platform and version
 * fields describe the client, the colour arrays hold RGB components in the 0 to 1 range, and the
 * room, lobby, user and headline fields track the current session.
 */
using System.Collections.Generic;
using UnityEngine;

public class Global
{
	private static Global _global;

	public int osType = 2;

	public string deviceId = string.Empty;

	/// <summary>
	/// model is read from SystemInfo when the singleton is first constructed.
	/// </summary>
	public string model = SystemInfo.deviceModel;

	public string platform = "Android";

	public string osVersion = "1.0.0";

	public string refCode = string.Empty;

	public string hotline = "N/A";

	public string clientVersion = string.Empty;

	public bool underReview = true;

	public string providerCode = "S287h";

	public string APPFBID = "YOUR_FACEBOOK_APP_ID";

	public string fanpage = "https://www.facebook.com/ExampleGamePage/";

	public string downloadURL = string.Empty;

	public string latest_version = string.Empty;

	public string location = "US";

	public bool forceDownload;

	public double[] backgroundColor = new double[]
	{
		1.0,
		1.0,
		1.0
	};

	public double[] accentColor = new double[]
	{
		1.0,
		1.0,
		1.0
	};

	public double[] warningColor = new double[]
	{
		1.0,
		1.0,
		1.0
	};

	public double[] accentHighlightColor = new double[]
	{
		1.0,
		1.0,
		1.0
	};

	public double[] menuColor = new double[]
	{
		1.0,
		1.0,
		1.0
	};

	public double[] mainTextColor = new double[]
	{
		0.9254901960784314,
		0.8431372549019608,
		0.5568627450980392
	};

	/// <summary>
	/// These two start as three zeros, black, unlike the other colour arrays.
	/// </summary>
	public double[] labelColor = new double[3];

	public double[] textFieldLabelColor = new double[3];

	public int normalTextFieldFontSize = 26;

	public int smallFontSize = 23;

	public int normalFontSize = 26;

	public int largeFontSize = 28;

	public Room currentRoom;

	public bool goChosser;

	public bool isDisplayOnce;

	public RootGame rootGame;

	public RootRoom rootRoom;

	public int gameId;

	public int lobbyId;

	public string lobbyName;

	public string gameName = "Tip Win";

	public string goldName = "iCash";

	public string chipName = "Xu";

	public UserData user = new UserData();

	public ConsecutiveDaysLogin consecutive_days_login;

	public DaysLogin days_login;

	public int currentSystemMessage;

	/// <summary>
	/// systemHeadline starts null, unlike piorityHeadline, so readers must check it before
	/// iterating.
	/// </summary>
	public List<SystemMessage> systemHeadline;

	public List<SystemMessage> piorityHeadline = new List<SystemMessage>();

	public bool firstLogin = true;

	public static Global _G
	{
		get
		{
			// Created on first access; later calls return the same object, since nothing here
			// resets _global.
			if (Global._global == null)
			{
				Global._global = new Global();
			}
			return Global._global;
		}
	}

	public RootLobby listLobby { get; set; }

	/// <summary>
	/// deviceId stays empty until this is called; it copies Unity's
	/// SystemInfo.deviceUniqueIdentifier.
	/// </summary>
	public void GetDeviceId()
	{
		this.deviceId = SystemInfo.deviceUniqueIdentifier;
	}
}
