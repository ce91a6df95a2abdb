/*
 * Manages the line-selection and spin controls of a slot screen. Two toggle lists, the main board
 * and the tab, are kept in step by index. The checked count times BetValue gives the total bet,
 * and UpdateUI rebuilds the 1-based line numbers that each spin request sends. Spin refuses when
 * no line is checked or while isSpining is set; otherwise it sends a trial or real spin with a
 * timeout callback that resets the spin button. The quick-select methods set the tab toggles and
 * then call UpdateStatusFromTabGame, which copies them to the main list. ButtonLine and
 * ToggleSubText are small helpers that play a sound and switch a label between two strings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Object = System.Object;

public class _SlotBehaviourScript: MonoBehaviour
{
    public class LineData
    {
        public int index;        
    }
    
    
    public List<int> listLineSelected;
    public List<Toggle> listButtonLine;
    public List<Toggle> listButtonLineOnTab;
    private int totalLine;
    private int totalBet;
    public Text TotalLineInButton;
    public Text TotalBetInButton;
    public Text LastWinInButton;
    public Text CountLineStatus;

    /// <summary>
    /// Per-line stake, read from the current room in Start; the total bet is checked lines times
    /// this value, so 20 lines at 100 gives 2000.
    /// </summary>
    public int BetValue;
    /// <summary>
    /// When positive, the spin label shows this free-spin count instead of the trial label.
    /// </summary>
    public int FreeValue;    

    public Button buttonSpin;
    public Text buttonSpinStatusLabel;

    public GameObject popUp;
    public Toggle buttonAuto;
    public Toggle buttonTrial;

    /// <summary>
    /// While this is set, Spin only shows a wait toast; the spin timeout callback clears it.
    /// </summary>
    public bool isSpining;

    void Start()
    {
        BetValue = Global._G.currentRoom.room.bet;
        LastWinInButton.text = "--";

        // Checks every tab toggle, and through UpdateStatusFromTabGame mirrors them to the main
        // list and computes totals.
        Select_Tat();

        UpdateUI();
    }


    void Update()
    {
      
    }
    

    public void Spin()
    {
        if (totalLine <= 0)
        {
            UIHelper.Toast( "Vui lòng chọn dòng cược...!", -130);
            popUp.GetComponent<PopUpBehaviourScript>().Show(1);
            return;
        }
        if (!isSpining)
        {
            if (buttonTrial.isOn) {
                if (buttonAuto.isOn)
                    UIHelper.Toast( "Đang ở chế độ quay thử và tự quay...", -130);
                else
                    UIHelper.Toast( "Đang ở chế độ quay thử...", -130);
            }
            // The callback runs on timeout; it puts the button animator back to Normal and clears
            // isSpining so the player can spin again.
            BuildWarpHelper.SLOT_Spin(buttonTrial.isOn ? 0 : 1, listLineSelected, () => // 0: Try, 1: Real bet
            {
                UIHelper.Log("Spin is timeout", true);

                buttonSpin.GetComponent<Animator>().SetTrigger("Normal");
                isSpining = false;
            });
        }
        else
        {
            UIHelper.Toast( "Vui lòng đợi...!", -130);
        }        
    }

    public void AutoSpin()
    {
        if (buttonAuto.isOn)
        {
            Spin();
        }

        // The Normal trigger is set whether or not auto mode is on.
        buttonSpin.GetComponent<Animator>().SetTrigger("Normal");
    }

    #region HighlightLine

    

    public void ShowLine(int line, float delay)
    {
        // Lines are matched by GameObject name, so toggles must be named ButtonLine_ plus the
        // 1-based line number; a line with no match is ignored.
        var buttonLine = listButtonLine.FirstOrDefault(x => x.name == "ButtonLine_" + line);
        // The highlight is delayed through DOTween and tagged with the slot machine id, so pending
        // calls sharing that id can be killed together.
        if (buttonLine != null)
            DOVirtual.DelayedCall(delay, () => { buttonLine.GetComponent<Animator>().SetTrigger("Highlighted"); }).SetId(SlotUIController.slotMachineDoTweenId);
    }

    #endregion

    public void UpdateStatusFromMainGame()
    {
        // Both status methods recount from their own list and then copy states by index up to the
        // shorter list, so extra toggles in a longer list are left unmirrored.
        totalLine = listButtonLine.Count(x => x.isOn == true);
        totalBet = totalLine * BetValue;

        for (var i = 0; i < listButtonLine.Count; i++){
            if (i < listButtonLineOnTab.Count){
                listButtonLineOnTab[i].isOn = listButtonLine[i].isOn;
}}
        
        UpdateUI();
    }

    public void UpdateStatusFromTabGame()
    {
        totalLine = listButtonLineOnTab.Count(x => x.isOn == true);
        totalBet = totalLine * BetValue;
        
        for (var i = 0; i < listButtonLineOnTab.Count; i++){
            if (i < listButtonLine.Count){
                listButtonLine[i].isOn = listButtonLineOnTab[i].isOn;
            }
        }
        
        UpdateUI();
    }

    public void UpdateUI()
    {        
        TotalLineInButton.text = totalLine + "";
        TotalBetInButton.text = LongConverter.ToK(totalBet);        

        // A new list is built on each call, but totalLine and totalBet are not recomputed here, so
        // callers must set them first.
        listLineSelected = new List<int>();
        foreach (var item in listButtonLine.Where(x => x.isOn == true).ToList())
        {
            var index = listButtonLine.IndexOf(item) + 1;
            this.listLineSelected.Add(index);
        }

        if (totalLine > 0)
            CountLineStatus.text = "Bạn đã chọn <b><color=#FFC800FF>" + totalLine + "</color></b> dòng, tổng cược là <b><color=#FFC800FF>" + LongConverter.ToK(totalBet) + "</color></b> " + "iCash";
        else
            CountLineStatus.text = "Vui lòng chọn dòng cược! Chúc bạn may mắn!";

        // Free spins take priority over the trial label; with neither, the label is empty.
        if (FreeValue > 0)
            buttonSpinStatusLabel.text = "MIỄN PHÍ X" + FreeValue;
        else if (buttonTrial.isOn)
            buttonSpinStatusLabel.text = "- THỬ -";
        else
            buttonSpinStatusLabel.text = string.Empty;
    }

    #region Select quickly with button
    public void Select_Tat()
    {
        for (var i = 0; i < listButtonLineOnTab.Count; i++)
        {
            listButtonLineOnTab[i].isOn = true;
        }
        
        UpdateStatusFromTabGame();
    }

    public void Select_Le()
    {
        for (var i = 0; i < listButtonLineOnTab.Count; i++)
        {
            if ((i) % 2 == 0)
                listButtonLineOnTab[i].isOn = true;
            else listButtonLineOnTab[i].isOn = false;
        }
        
        UpdateStatusFromTabGame();
    }

    public void Select_Chan()
    {
        for (var i = 0; i < listButtonLineOnTab.Count; i++)
        {
            if ((i) % 2 != 0)
                listButtonLineOnTab[i].isOn = true;
            else listButtonLineOnTab[i].isOn = false;
        }
        
        UpdateStatusFromTabGame();
    }

    public void Select_Bo()
    {
        for (var i = 0; i < listButtonLineOnTab.Count; i++)
        {
            listButtonLineOnTab[i].isOn = false;
        }
        
        UpdateStatusFromTabGame();
    }
    #endregion
}

public class ButtonLine : MonoBehaviour
{
    private AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void PlaySound()
    {
        // audioSource is cached in Start, so calling this before Start runs, or on an object
        // without an AudioSource, fails.
        audioSource.Play();
    }
}

public class ToggleSubText : MonoBehaviour
{
    public string IsOn;
    public string IsOff;

    private Toggle toggle;

    public Text toggleStatus;

    void Start()
    {
        toggle = GetComponent<Toggle>();
        // Matches the label to the toggle's starting state; later changes need ChangeStatus to be
        // called again, for example from the toggle's change event.
        ChangeStatus();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ChangeStatus()
    {
        if (toggle.isOn)
        {
            toggleStatus.text = IsOn;
        }
        else
        {
            toggleStatus.text = IsOff;
        }
    }
}
