using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reels of the slot screen. Spin turns them and stops them left to right on the drawn faces, the
/// last one after spinTime; ShowLine lights the cells of a winning line, numbered reel * rows + row.
/// </summary>
public class SlotMachine : MonoBehaviour
{
    public LoopingListResult[] reels;
    public GameObject[] frames;
    public int faceCount = 7;
    public float spinTime = 2f;
    public float stepTime = 0.1f;

    public void Spin(List<int[]> faces)
    {
        for (int i = 0; i < reels.Length; i++)
        {
            StartCoroutine(Turn(reels[i], faces[i], spinTime * (i + 1) / reels.Length));
        }
    }

    private IEnumerator Turn(LoopingListResult reel, int[] faces, float time)
    {
        Image[] cells = reel.resultImages;
        for (float t = stepTime; t < time; t += stepTime)
        {
            // Each step moves the faces down a row and brings a random face in at the top.
            Sprite[] shown = new Sprite[cells.Length];
            shown[0] = Face(Random.Range(1, faceCount + 1));
            for (int row = 1; row < cells.Length; row++)
            {
                shown[row] = cells[row - 1].sprite;
            }
            reel.SetData(shown);
            yield return new WaitForSeconds(stepTime);
        }
        reel.SetData(faces.Select(Face).ToArray());
    }

    private Sprite Face(int face)
    {
        return ImageSheet.instance.slotDics[string.Format("slot_{0}_{1}", Global._G.currentRoom.room.id, face)];
    }

    public void ShowLine(List<int> matched, float delay)
    {
        DOVirtual.DelayedCall(delay, () =>
        {
            for (int i = 0; i < frames.Length; i++)
            {
                frames[i].SetActive(matched != null && matched.Contains(i));
            }
        }).SetId(SlotUIController.slotMachineDoTweenId);
    }
}
