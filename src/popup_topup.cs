/*
 * Runs a tabbed top-up popup where the player can redeem a prepaid card, browse dealers, transfer
 * gold to another account, or convert gold into chips. Awake registers reply handlers on the
 * shared TemplateWarpClient, builds the card selector and requests the card price table. Every
 * registered reply is queued and then run from Update, which also recomputes the transfer and
 * exchange previews while the player types. tabHandle fetches each tab's configuration on first
 * use. The flags, rates and minimums that configuration fills drive the preview math and the
 * confirm-then-send flows in OnTransfer and OnExchange.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Runtime.InteropServices;

public class popup_topup : MonoBehaviour
{
    [DllImport("__Internal")]
   private static extern void openWindow(string url);


    /// <summary>
    /// Static, so the queue is shared by every instance of this component. Server replies land here
    /// as closures and are drained in Update, which means each handler runs inside the frame loop,
    /// where Unity objects may be touched.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();
    public GameObject tabCard;
    public GameObject tabAgency;
    public GameObject tabExchange;
    public GameObject tabTransfer;
    public GameObject tabTAP;

    public GameObject dealerGroup;
    public GameObject contentCard;
    public GameObject contentKoin;
    public GameObject contentDealer;
    public GameObject cellDealer;

    public PopUpBehaviourScript pm;
    public Button title;

    public Button btnTopup;
    public Button btnExchange;
    public Button btnTransfer;

    public Button cellCard;
    public Text cardName;
    public Text cellKoinExchange;
    public Text labelContent;
    public Text labelChip;
    public Text labelExchange;
    public Text labelDisplayName;
    public Text labelConvertGold;
    public Text currentGold;
    public Text currentGoldExchange;
    public Text alertDealer;

    public InputField tfSerial;
    public InputField tfCode;
    public InputField tfID;
    public InputField tfValue;
    public InputField tfReason;
    public InputField tfValueExchange;

    /// <summary>
    /// These three arrays are parallel: the same index gives the icon key suffix, the label shown
    /// on the button and the provider code sent with a card top-up. They must keep equal lengths,
    /// because initCard and cardHandle loop over listCardImage.Length and index the other two with
    /// it.
    /// </summary>
    private string[] listCardImage = new string[] { "viettel", "mobi", "vina", "vcoin", "zing", "vcard" };
    private string[] listCardName = new string[] { "Thẻ Viettel", "Thẻ Mobiphone", "Thẻ Vinaphone", "Thẻ Vcoin", "Thẻ Zing", "Thẻ Vcard"};
    private string[] listTelco = new string[] { "VT", "MOBI", "VINA", "VTC", "ZING", "VCARD" };

    private GameObject[] listTabGroup;
    private Button[] listCard;
    private GameObject[] listDealer;
    /// <summary>
    /// Provider code of the selected card, set by initCard to the first entry and changed by
    /// cardHandle. OnTopup sends it as the provider.
    /// </summary>
    private string telCoCode;

    /// <summary>
    /// Each flag turns true when its configuration reply arrives. tabHandle requests configuration
    /// again only while its flag is false, and Update computes a preview only once the matching
    /// flag is true.
    /// </summary>
    private bool exchangeLoadDone = false;
    private bool transferLoadDone = false;
    private bool dealerConfigDone = false;
    /// <summary>
    /// Defaults used until the transfer or exchange configuration replaces them. With rateTransfer
    /// at 1, the transfer preview yields 0.
    /// </summary>
    private double rateTransfer = 1;
    private double rateGoldChip = 100;
    private int minimumExchange = 1000;
    private int minimumTransfer = 0;
    /// <summary>
    /// Zero means no confirmed receiver, and OnTransfer does nothing in that state.
    /// </summary>
    private int transferUserId = 0;

    private InputField currentSelect = null;
    private List<InputField> listInput;

    /// <summary>
    /// These hold the most recent preview values computed in Update. OnExchange, OnTransfer and the
    /// verify methods send or display them, so a request uses whatever the field contained the last
    /// time it was focused.
    /// </summary>
    private int exchangeGold;
    private long exchangeChip;
    private int inputGold;
    private int transferGold;

    private void Awake()
    {
        // Handlers are registered before the price-table request below, so its reply has somewhere
        // to go.
        addListener();
        initCard();

        btnTopup.onClick.AddListener(() =>
        {
            OnTopup();
        });

        btnExchange.onClick.AddListener(() =>
        {
            OnExchange();
        });

        btnTransfer.onClick.AddListener(() =>
        {
            OnTransfer();
        });

        listInput = new List<InputField>();
        listInput.Add(tfCode);
        listInput.Add(tfSerial);
        listInput.Add(tfID);
        listInput.Add(tfValue);
        listInput.Add(tfReason);
        listInput.Add(tfValueExchange);

        // The reply arrives in onGetKoinExchangeDone, which fills the price table under
        // contentKoin.
        TemplateWarpRequestBuilder.getKoinExchange();
    }
    
    private void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            // Dequeuing until empty runs replies that arrived between frames in arrival order, all
            // within this frame.
            ExecuteOnMainThread.Dequeue().Invoke();
        }

        // The preview logic runs only on frames where some key is held. When the field named in a
        // branch is not focused, that branch's else clears its label, so typing in any other field
        // blanks the preview text.
        if (Input.anyKey)
        {
            // A lookup is sent on every frame a key is held while the ID field has focus. The
            // reply in onGetUserInfoDone sets the receiver name and transferUserId.
            if(tfID.text.Trim().Length >= 1 && tfID.isFocused)
            {
                TemplateWarpRequestBuilder.getUserInfo(new userRequest()
                {
                    userId = int.Parse(tfID.text.Trim())
                });
            }

            if (tfValue.text.Trim().Length > 0 && tfValue.isFocused && transferLoadDone)
            {
                // Amounts above the player's gold are clamped to the current balance before
                // parsing.
                if(decimal.Parse(tfValue.text) > Global._G.user.gold)
                {
                    tfValue.text = Global._G.user.gold.ToString();
                }

                inputGold = int.Parse(tfValue.text);
                // With a transfer config rate of 0.75, rateTransfer is 0.25, so typing 1000 gives
                // floor(1000 × 0.75) = 750 shown as received. inputGold, the gross 1000, is what
                // onVerifyTransfer sends.
                transferGold = Convert.ToInt32(Math.Floor(inputGold * (1 - rateTransfer)));
                string convertGold = Ultility.CoinToStringNoMark(transferGold);
                labelConvertGold.text = "Nhận " + convertGold + " " + Global._G.goldName;

            }
            else
            {
                labelConvertGold.text = string.Empty;
            }

            if (tfValueExchange.text.Trim().Length > 0 && tfValueExchange.isFocused && exchangeLoadDone)
            {
                if (decimal.Parse(tfValueExchange.text) > Global._G.user.gold)
                {
                    tfValueExchange.text = Global._G.user.gold.ToString();
                }

                exchangeGold = int.Parse(tfValueExchange.text);
                // The gold amount is multiplied by the configured rate. For example, 50 gold at a
                // rate of 100 gives 5000 chips.
                exchangeChip = Convert.ToInt64((exchangeGold * rateGoldChip));
                labelChip.text = Ultility.CoinToStringNoMark(exchangeChip);
            }
            else
            {
                labelChip.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// Each handler is assigned with =, not added, so this popup replaces whatever handler the
    /// shared client held for that reply. Only one receiver exists per reply at a time.
    /// </summary>
    void addListener()
    {
        TemplateWarpClient._wc.onGetKoinExchangeDone = (int status, RootTopup data) => { ExecuteOnMainThread.Enqueue(() => { onGetKoinExchangeDone(status, data); }); };
        TemplateWarpClient._wc.onCardTopupDone = (int status) => { ExecuteOnMainThread.Enqueue(() => { onCardTopupDone(status); }); };
        TemplateWarpClient._wc.onGetConfigDone = (int status, RootConfig data) => { ExecuteOnMainThread.Enqueue(() => { onGetConfigDone(status, data); }); };
        TemplateWarpClient._wc.onGetUserInfoDone = (int status, RootUserInfo data) => { ExecuteOnMainThread.Enqueue(() => { onGetUserInfoDone(status, data); }); };
        TemplateWarpClient._wc.onTransferGoldDone = (int status, UserData data) => { ExecuteOnMainThread.Enqueue(() => { onTransferGoldDone(status, data); }); };
        TemplateWarpClient._wc.onConvertGoldToCoinDone = (int status, UserData data) => { ExecuteOnMainThread.Enqueue(() => { onConvertGoldToCoinDone(status, data); }); };
        TemplateWarpClient._wc.onGetDealerConfigureDone = (int status, JSONObject data) => { ExecuteOnMainThread.Enqueue(() => { onGetDealerConfigureDone(status, data); }); };
        TemplateWarpClient._wc.onIAPTopupDone = (int status) => { ExecuteOnMainThread.Enqueue(() => { onIAPTopupDone(status); }); };
        TemplateWarpClient._wc.onCardProviderConfigDone = (int status, RootCardProvider data) => { ExecuteOnMainThread.Enqueue(() => { onCardProviderConfigDone(status, data); }); };
    }
    /// <summary>
    /// Nulling the shared client's handlers stops later replies from reaching this popup after it
    /// has been left behind.
    /// </summary>
    void removeListener()
    {
        TemplateWarpClient._wc.onGetKoinExchangeDone = null;
        TemplateWarpClient._wc.onCardTopupDone = null;
        TemplateWarpClient._wc.onGetConfigDone = null;
        TemplateWarpClient._wc.onGetUserInfoDone = null;
        TemplateWarpClient._wc.onTransferGoldDone = null;
        TemplateWarpClient._wc.onConvertGoldToCoinDone = null;
        TemplateWarpClient._wc.onGetDealerConfigureDone = null;
        TemplateWarpClient._wc.onIAPTopupDone = null;
        TemplateWarpClient._wc.onCardProviderConfigDone = null;
    }

    #region callback
    void onGetKoinExchangeDone(int resultCode, RootTopup data)
    {
        // data.value is read before resultCode is checked.
        List<ValueTopup> values = data.value;
        
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            for (int i = 0; i < values.Count; i++)
            {
                // Only entries whose type is "card" are listed. Each one adds two Text cells in
                // sequence, the money amount with a VNĐ suffix and then the gold it buys. Rows are
                // appended on each reply without clearing earlier ones.
                if (values[i].type == "card")
                {
                    string iapFor = Ultility.CoinToStringNoMark((int)values[i].money) + " VNĐ";
                    string koinGet = Ultility.CoinToStringNoMark(values[i].gold) + " " + Global._G.goldName;

                    Text cell1 = Instantiate(cellKoinExchange);
                    cell1.text = iapFor;
                    cell1.transform.SetParent(this.contentKoin.transform, false);

                    Text cell2 = Instantiate(cellKoinExchange);
                    cell2.text = koinGet;
                    cell2.transform.SetParent(this.contentKoin.transform, false);
                }
            }
        }
    }

    /// <summary>
    /// This reports only whether the card request was accepted; the toast tells the player that
    /// processing has started or that sending failed.
    /// </summary>
    void onCardTopupDone(int resultCode)
    {
        string status = string.Empty;
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            status = "Đang tiến hành giao dịch, vui lòng chờ trong giây lát";
        }
        else
        {
            status = "Yêu cầu gửi không thành công, vui lòng thử lại";
        }
        
        UIHelper.Toast(status);
    }

    void onGetConfigDone(int resultCode, RootConfig _data)
    {
        DataConfig data = _data.data;
        // The reply's type field, not resultCode, selects which configuration is being loaded.
        if (_data.type == (int)ConfigType.TRANSFER_GOLD)
        {
            transferLoadDone = true;
            // A zero min keeps the current minimumTransfer.
            if (data.min != 0)
            {
                minimumTransfer = data.min;
            }
            if (data.rate != 0)
            {
                // This stores the fee fraction, not the payout fraction. Update uses 1 -
                // rateTransfer as the share the receiver gets. For example, with data.rate 0.5 the
                // fee is 0.5, the label shows 50%, and sending 1000 yields 500. A rate of 0 keeps
                // the default of 1, which means the receiver gets nothing.
                rateTransfer = 1 - data.rate;
            }
            string content = string.Empty;
            content += "- Giá trị giao dịch tối thiếu " + Ultility.CoinToStringNoMark(minimumTransfer) + " " + Global._G.goldName;
            // The fee percentage is floor(rateTransfer × 100). For example, a rate of 0.25 shows
            // 25%.
            content += " với phí giao dịch " + (Math.Floor((rateTransfer * 100))) + "% giá trị chuyển khoản \n";
            content += "- Không giới hạn giá trị tối đa và số lần giao dịch trong ngày\n";
            content += "- ID nhận là ID của tài khoản được nhận (tra cứu trong phần thông tin người chơi)\n";
            content += "- Các giao dịch chuyển nhầm tài khoản được tính hợp lệ và không được hoàn trả\n";
            labelContent.text = content;
        }
        else if (_data.type == (int)ConfigType.RATE_GOLD_KOIN)
        {
            exchangeLoadDone = true;
            rateGoldChip = data.rate;
            minimumExchange = data.min;
            labelExchange.text = "(Tỷ lệ: 1" + Global._G.goldName + " = " + Ultility.CoinToStringNoMark((int)rateGoldChip) + Global._G.chipName + ")";
        }
    }

    void onGetUserInfoDone(int resultCode, RootUserInfo data)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            labelDisplayName.text = "Tên tài khoản: ";

            // Names longer than 13 characters are cut to their first 11 plus "..". A 15-character
            // name shows 11 characters, while names of 12 or 13 characters are shown whole.
            if (data.user.displayName.Length > 13)
            {
                labelDisplayName.text += data.user.displayName.Substring(0, 11) + "..";
            }
            else
            {
                labelDisplayName.text += data.user.displayName;
            }

            // The receiver ID is the account the server confirmed; a failed lookup clears it.
            transferUserId = data.user.id;
        }
        else
        {
            labelDisplayName.text = "Tài khoản không tồn tại";
            transferUserId = 0;
        }
        
    }

    void onTransferGoldDone(int resultCode, UserData data)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            // The balance comes from the server's reply and overwrites the local value. Both
            // balance labels and the list_game header, when that instance exists, are refreshed to
            // match.
            Global._G.user.gold = data.gold;
            currentGold.text = Ultility.CoinToStringNoMark(Global._G.user.gold);
            currentGoldExchange.text = Ultility.CoinToStringNoMark(Global._G.user.gold);

            string content = "Chuyển " + Global._G.goldName + " thành công. Bạn hiện có " + Ultility.CoinToStringNoMark(Global._G.user.gold) + " " + Global._G.goldName;
            UIHelper.ShowPopup("Chuyển " + Global._G.goldName, content);

            if(list_game.instance != null)
            {
                list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
            }
        }
        else
        {
            string status;
            // A few specific server result codes get their own toast messages, and any other
            // failure falls through to a generic retry message.
            if (resultCode == 33)
            {
                status = "Không thể giao dịch iCash trong bàn chơi.";
            }
            else if (resultCode == 34)
            {
                status = "Số iCash giao dịch nhỏ hơn quy định. ";
            }
            else if (resultCode == 35)
            {
                status = "Số iCash giao dịch lớn hơn quy định.";
            }
            else if (resultCode == 19)
            {
                status = "Không tìm thấy người chơi.";
            }
            else
            {
                status = "Giao dịch iCash thất bại. Vui lòng thử lại.";
            }
            UIHelper.Toast(status);
        }

    }

    void onConvertGoldToCoinDone(int resultCode, UserData data)
    {
        string status;
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            // On success, both gold and koin are taken from the reply and pushed to this popup's
            // labels and, if present, to list_game.
            Global._G.user.gold = data.gold;
            Global._G.user.koin = data.koin;
            currentGold.text = Ultility.CoinToStringNoMark(Global._G.user.gold);
            currentGoldExchange.text = Ultility.CoinToStringNoMark(Global._G.user.gold);

            status = "Đổi " + Global._G.chipName + " thành công. Bạn hiện có " + Ultility.CoinToStringNoMark(Global._G.user.gold) + " " + Global._G.goldName;
            status += " và " + Ultility.CoinToStringNoMark(Global._G.user.koin) + " " + Global._G.chipName;
            UIHelper.ShowPopup("Đổi " + Global._G.chipName, status);

            if (list_game.instance != null)
            {
                list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
                list_game.instance.koin.text = Ultility.FormatNumber(Global._G.user.koin);
            }
        }
        else
        {
            status = "Đổi" + Global._G.chipName + " thất bại, vui lòng thử lại";
            UIHelper.Toast(status);
        }
    }

    void onGetDealerConfigureDone(int resultCode, JSONObject _data)
    {
        // Rows from a previous reply are removed first. The content height is divided by the old
        // row count, which undoes the multiplication made when the rows were added. For example, a
        // height of 300 with 3 rows returns to 100.
        if (listDealer != null && listDealer.Length > 0)
        {
            RectTransform rowRectTransform = contentDealer.GetComponent(typeof(RectTransform)) as RectTransform;
            rowRectTransform.sizeDelta = new Vector2(rowRectTransform.sizeDelta.x, rowRectTransform.sizeDelta.y / listDealer.Length);
            foreach (Transform child in contentDealer.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
            listDealer = null;
        }

        // The payload's "data" field is re-parsed into its own JSONObject before resultCode is
        // checked.
        JSONObject config = new JSONObject(_data["data"].ToString());

        if (resultCode == (int)ResultCode.SUCCESS)
        {
            dealerConfigDone = true;
            JSONObject dealerList = new JSONObject(config["agency"].ToString());
            int dealer_count = 0;
            if(dealerList != null)
            {
                // The agency entries are counted by indexing from 0 until an index returns null.
                while(true)
                {
                    if(dealerList[dealer_count] != null)
                    {
                        dealer_count++;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // A missing list, zero entries, or a "locked" value of true hides the dealer group and
            // shows the alert text instead.
            if (dealerList == null || dealer_count <= 0 || config["locked"].ToString() == "true")
            {
                alertDealer.text = "Chức năng đang tạm khóa";
                dealerGroup.SetActive(false);
                return;
            }
            else
            {
                alertDealer.text = string.Empty;
                dealerGroup.SetActive(true);
                RectTransform rowRectTransform = contentDealer.GetComponent(typeof(RectTransform)) as RectTransform;
                // The content height grows by the row count. For example, a base height of 100
                // with 3 dealers becomes 300, which the clearing step above later divides back
                // down.
                rowRectTransform.sizeDelta = new Vector2(rowRectTransform.sizeDelta.x, rowRectTransform.sizeDelta.y * dealer_count);
                listDealer = new GameObject[dealer_count];
                for (int i = 0; i < dealer_count; i++)
                {
                    listDealer[i] = Instantiate(cellDealer);
                    listDealer[i].transform.SetParent(this.contentDealer.transform, false);
                    // The cellDealer prefab is expected to hold at least four Text children
                    // (number, name, tel, address, in that order) and two Buttons (pick, link).
                    Text[] dealerText = listDealer[i].GetComponentsInChildren<Text>();
                    Button[] dealerBtn = listDealer[i].GetComponentsInChildren<Button>();
                    // currAgent is declared inside the loop, so each button's closure keeps its
                    // own agent.
                    JSONObject currAgent = new JSONObject(dealerList[i].ToString());
                    dealerText[0].text = (i + 1).ToString();
                    // Trimming '"' strips the quotes that ToString leaves around JSON string
                    // values.
                    dealerText[1].text = currAgent["name"].ToString().Trim(new char[]{'"'});
                    dealerText[2].text = currAgent["tel"].ToString().Trim(new char[]{'"'});
                    dealerText[3].text = currAgent["add"].ToString().Trim(new char[]{'"'});

                    // Picking a dealer fills the receiver ID with that dealer's userId and starts
                    // the same lookup Update would send. It then switches the view to index 2,
                    // where tabHandle loads the transfer configuration.
                    dealerBtn[0].onClick.AddListener(() =>
                    {
                        tfID.text = currAgent["userId"].ToString().Trim(new char[]{'"'});
                        TemplateWarpRequestBuilder.getUserInfo(new userRequest()
                        {
                            userId = int.Parse(tfID.text.Trim())
                        });
                        tabHandle(2);
                        pm.CheckTabsIsOff(2);
                    });

                    // The second button's melderia_button_web component receives the agent's "fb"
                    // field as its url.
                    dealerBtn[1].GetComponent<melderia_button_web>().url = currAgent["fb"].ToString().Trim(new char[]{'"'});
                }
            }
        }
    }

    void onIAPTopupDone(int resultCode)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
        }
        else
        {
            // Only a failure produces visible feedback here: a toast with the hotline. The second
            // argument, -130, is passed through to UIHelper.Toast.
            UIHelper.Toast("Có lỗi xảy ra trong quá trình nạp " + Global._G.chipName + ", vui lòng liên hệ " + Global._G.hotline + " để được hỗ trợ. Chân thành xin lỗi!!!", -130);
        }
    }
    void onCardProviderConfigDone(int resultCode, RootCardProvider data)
    {
        if (resultCode == (int)ResultCode.SUCCESS)
        {
            
        }
    }

    #endregion

    void OnGotoScene(string _sceneName)
    {
        // Listeners are removed after LoadScene is called; the scene switch completes later, so
        // this code still runs.
        SceneManager.LoadScene(_sceneName);
        removeListener();
    }

    #region tab handle
    /// <summary>
    /// Index 0 triggers nothing. Indices 1 to 3 request dealer, transfer or exchange configuration
    /// until the matching flag is set. Those flags are set only when a reply arrives, so switching
    /// tabs again before the reply sends another request.
    /// </summary>
    public void tabHandle(int index)
    {
        if(index == 0)
        {
            
        }
        else if(index == 1)
        {
            // Dealer configuration comes from a coroutine on the client, not from
            // TemplateWarpRequestBuilder. Its reply is handled in onGetDealerConfigureDone.
            if (!dealerConfigDone)
                StartCoroutine(TemplateWarpClient._wc.getDealerConfigure());
        }
        else if(index == 2)
        {
            if(!transferLoadDone)
            {
                // The balance label is filled at the same moment the configuration is requested,
                // so the player sees it before the reply.
                currentGold.text = Ultility.CoinToStringNoMark(Global._G.user.gold);
                TemplateWarpRequestBuilder.getConfig(new configRequest()
                {
                    type = (int)ConfigType.TRANSFER_GOLD
                });
            }
        }
        else if(index == 3)
        {
            if(!exchangeLoadDone)
            {
                currentGoldExchange.text = Ultility.CoinToStringNoMark(Global._G.user.gold);
                TemplateWarpRequestBuilder.getConfig(new configRequest()
                {
                    type = (int)ConfigType.RATE_GOLD_KOIN
                });
            }
        }
    }

    #endregion

    /// <summary>
    /// Builds one button per entry in the parallel card arrays under contentCard. The content
    /// height is multiplied by the card count, so six cards make the area six base heights tall.
    /// </summary>
    private void initCard()
    {
        listCard = new Button[listCardImage.Length];

        RectTransform rowRectTransform = contentCard.GetComponent(typeof(RectTransform)) as RectTransform;
        rowRectTransform.sizeDelta = new Vector2(rowRectTransform.sizeDelta.x, rowRectTransform.sizeDelta.y * listCardImage.Length);

        for (int i = 0; i < listCardImage.Length; i++)
        {
            // This per-iteration copy gives each click closure its own index; without it, every
            // closure would share the loop variable and see its final value.
            int index = i;
            listCard[index] = Instantiate(cellCard);
            listCard[index].onClick.AddListener(() => { cardHandle(index); });
            listCard[index].transform.SetParent(this.contentCard.transform, false);

            if (!string.IsNullOrEmpty(listCardImage[index]))
            {
                // The second Image found in the button's children (index 1) is the icon. An empty
                // key makes that icon fully transparent instead of looking up a sprite.
                listCard[index].GetComponentsInChildren<Image>()[1].sprite = ImageSheet.instance.iconDics["card_icon_" + listCardImage[index]];
            }
            else
            {
                listCard[index].GetComponentsInChildren<Image>()[1].color = new Color(0, 0, 0, 0);
            }
            listCard[index].GetComponentInChildren<Text>().text = listCardName[index];
            

            // The first card starts selected, so telCoCode is set even if the player never clicks
            // a card.
            if (i == 0)
            {
                listCard[i].image.sprite = ImageSheet.instance.buttonDics["card_select"];
                cardName.text = listCardName[i];
                telCoCode = listTelco[i];
            }
            else
            {
                listCard[i].image.sprite = ImageSheet.instance.buttonDics["card_normal"];
            }
        }
    }

    /// <summary>
    /// Swaps sprites so that only the clicked card shows "card_select", and updates cardName and
    /// telCoCode for the next OnTopup.
    /// </summary>
    private void cardHandle(int index)
    {
        for (int i = 0; i < listCardImage.Length; i++)
        {

            if (i == index)
            {
                listCard[i].image.sprite = ImageSheet.instance.buttonDics["card_select"];
                cardName.text = listCardName[i];
                telCoCode = listTelco[i];
            }
            else
            {
                listCard[i].image.sprite = ImageSheet.instance.buttonDics["card_normal"];
            }
        }
    }

    private void OnTopup()
    {
        // Both the code and the serial must be non-empty. The provider comes from the card
        // currently selected.
        if (string.IsNullOrEmpty(tfCode.text) || string.IsNullOrEmpty(tfSerial.text))
        {
            UIHelper.Toast("Bạn cần nhập mã thẻ và số seri ");
        }
        else
        {
            TemplateWarpRequestBuilder.cardTopup(new topupRequest()
            {
                pin = tfCode.text,
                serial = tfSerial.text,
                provider = telCoCode,
            });
        }
    }

    private void OnExchange()
    {
        // Zero, the value before any preview is computed, returns with no message. Amounts under
        // minimumExchange get a toast. Anything else opens a confirm popup whose accept action
        // sends exchangeGold.
        if(exchangeGold == 0)
        {
            return;
        }
        if(exchangeGold < minimumExchange)
        {
            string status = "Bạn cần đổi tối thiểu " + Ultility.CoinToStringNoMark(minimumExchange) + " " + Global._G.goldName;
            UIHelper.Toast(status);
        }
        else
        {
            string content = "Bạn có muốn đổi " + Ultility.CoinToStringNoMark(exchangeChip) + " " + Global._G.chipName + " bằng ";
            content += Ultility.CoinToStringNoMark(exchangeGold) + " " + Global._G.goldName + "?";
            UIHelper.ShowPopup("Đổi " + Global._G.chipName, content, "Hủy bỏ", null, "Đổi", () => { onVerifyExchange(); });
        }
    }

    public void onVerifyExchange()
    {

        TemplateWarpRequestBuilder.convertGoldToCoin(new transferRequest()
        {
            amount = exchangeGold
        });
    }

    public void OnTransfer()
    {
        // Nothing happens until a receiver has been confirmed and the preview has produced a
        // non-zero received amount. The popup shows transferGold as the amount received and
        // inputGold as the amount paid.
        if(transferUserId == 0 || transferGold == 0)
        {
            return;
        }
        string content = "Bạn có muốn chuyển " + Ultility.CoinToStringNoMark(transferGold) + " " + Global._G.goldName + " cho tài khoản có ID là ";
        content += transferUserId + " với giá " + Ultility.CoinToStringNoMark(inputGold) + " " + Global._G.goldName + "?";
        
        // Cancel puts selection back on the transfer button, and accept calls onVerifyTransfer.
        UIHelper.ShowPopup("Chuyển " + Global._G.goldName, content, "Hủy bỏ", () => { btnTransfer.Select(); }, "Chuyển " + Global._G.goldName, () => { onVerifyTransfer(); });
    }

    public void onVerifyTransfer()
    {
        // The gross amount typed (inputGold) is sent, not the post-fee transferGold, along with
        // the reason text.
        TemplateWarpRequestBuilder.transferGold(new transferRequest()
        {
            amount = inputGold,
            userId = transferUserId,
            message = tfReason.text,
        });
    }

    public void OnShow()
    {
        // When either global condition holds, only tab 4 is shown, with cell size 1. Otherwise
        // tabs 0 to 3 are shown with cell size 4, and the popup opens on tab 0.
        if(Global._G.underReview || Global._G.location != "VN") //review
        {

            pm.tabs[0].gameObject.SetActive(false);
            pm.tabs[1].gameObject.SetActive(false);
            pm.tabs[2].gameObject.SetActive(false);
            pm.tabs[3].gameObject.SetActive(false);
            pm.tabs[4].gameObject.SetActive(true);
            pm.SetCellSize(1);

            pm.Show(4);
        }
        else
        {
            pm.tabs[0].gameObject.SetActive(true);
            pm.tabs[1].gameObject.SetActive(true);
            pm.tabs[2].gameObject.SetActive(true);
            pm.tabs[3].gameObject.SetActive(true);
            pm.tabs[4].gameObject.SetActive(false);
            pm.SetCellSize(4);

            pm.Show(0);
        }
        

    }
}
