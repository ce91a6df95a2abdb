/*
 * Shows slot result sprites. Start fills each image from the current room's sprite sheet, and
 * SetData later replaces them with given sprites.
 */
using System;
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class LoopingListResult : MonoBehaviour {
	public Image[] resultImages;
	void Start() {
		int roomId = Global._G.currentRoom.room.id;
		for(int i = 0; i < resultImages.Length; ++i) {
			// Keys are one-based per image, so room 3 with two images reads "slot_3_1" and
			// "slot_3_2".
			var key = String.Format("slot_{0}_{1}", roomId, i + 1);
			resultImages[i].sprite = ImageSheet.instance.slotDics[key];
		}
	}
	/// <summary>
	/// Sprite i goes to image i, and images past the given count keep their sprite.
	/// </summary>
	public void SetData(params Sprite[] sprites) {
		for(int i = 0; i < sprites.Length; ++i) {
			resultImages[i].sprite = sprites[i];
		}
	}
}
