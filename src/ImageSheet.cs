/*
 * Loads sprite sheets from Resources folders at startup and indexes each sprite by name in public
 * dictionaries, reached through the static instance so UI code can fetch images by string key.
 * Awake hands over the singleton, keeps the object alive across scene loads, loads the sprite
 * arrays, then fills one dictionary per folder group.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class ImageSheet : MonoBehaviour
{
	public static ImageSheet instance;
	Sprite[] avatar;
	Sprite[] game;
	Sprite[] extra;
	Sprite[] frame;
	Sprite[] button;
	Sprite[] layout;
	Sprite[] cards;
	Sprite[] slot;
	Sprite[] other;
	Sprite[] icon;
	Sprite[] slotItem;
	Sprite[] efx;
	Sprite[] card;
	Sprite[] minigame;
	public Dictionary<string,Sprite> cardsDics;
	public Dictionary<string,Sprite> extraDics;
	public Dictionary<string,Sprite> avaDics;
	public Dictionary<string,Sprite> gameDics;
	public Dictionary<string,Sprite> buttonDics;
	public Dictionary<string,Sprite> slotDics;
	public Dictionary<string,Sprite> otherDics;
	public Dictionary<string,Sprite> iconDics;
	public Dictionary<string,Sprite> cardDics;
	public Dictionary<string,Sprite> miniDics;
	private void Awake()
	{
		// A newer ImageSheet wins: the previous instance's whole GameObject is destroyed before
		// this one registers itself.
		if (instance != null)
			Destroy(instance.gameObject);
		instance = this;
		DontDestroyOnLoad(this.gameObject);
		avatar = Resources.LoadAll<Sprite>("Avatar");
		game = Resources.LoadAll<Sprite>("Icon_v2");
		button = Resources.LoadAll<Sprite>("Button");
		// slot reads the same Icon_v2 folder as game, so gameDics and slotDics receive the same
		// sprites from it; slotDics later also takes the Slot folder's sprites.
		slot = Resources.LoadAll<Sprite>("Icon_v2");
		other = Resources.LoadAll<Sprite>("Other");
		icon = Resources.LoadAll<Sprite>("Icon");
		slotItem = Resources.LoadAll<Sprite>("Slot");
		efx = Resources.LoadAll<Sprite>("efx");
		card = Resources.LoadAll<Sprite>("Images_v2/card");
		minigame = Resources.LoadAll<Sprite>("Minigame");
		avaDics = new Dictionary<string, Sprite>();
		extraDics = new Dictionary<string, Sprite>();
		gameDics = new Dictionary<string, Sprite>();
		buttonDics = new Dictionary<string, Sprite>();
		slotDics = new Dictionary<string, Sprite>();
		otherDics = new Dictionary<string, Sprite>();
		iconDics = new Dictionary<string, Sprite>();
		cardDics = new Dictionary<string, Sprite>();
		miniDics = new Dictionary<string, Sprite>();
		// Sprite names must be unique within each target dictionary, because Add throws
		// ArgumentException on a duplicate key and Awake stops at that point, leaving later
		// dictionaries unfilled.
		foreach (Sprite item in avatar)
		{
			avaDics.Add(item.name,item);
		}
		foreach (Sprite item in game)
		{
			gameDics.Add(item.name, item);
		}
		foreach (Sprite item in button)
		{
			buttonDics.Add(item.name, item);
		}
		foreach (Sprite item in slot)
		{
			slotDics.Add(item.name, item);
		}
		foreach (Sprite item in other)
		{
			otherDics.Add(item.name, item);
		}
		foreach (Sprite item in icon)
		{
			iconDics.Add(item.name, item);
		}
		foreach (Sprite item in slotItem)
		{
			slotDics.Add(item.name, item);
		}
		// Sprites from the efx folder are the ones that fill extraDics.
		foreach (Sprite item in efx)
		{
			extraDics.Add(item.name,item);
		}
		foreach (Sprite item in card)
		{
			cardDics.Add(item.name,item);
		}
		
		foreach (Sprite item in minigame)
		{
			miniDics.Add(item.name, item);			
		}
    }

}
