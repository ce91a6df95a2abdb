using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The card games' manager: joins the room's events to GameUIController and keeps the cards in the local
/// hand and on the board, keyed by CardData.ToString(). A card is card = rank (1 ace, 2..10, 11 jack,
/// 12 queen, 13 king) and face = suit (1 spades, 2 clubs, 3 diamonds, 4 hearts). The board is the
/// table's child named "board"; the cards other players were left with at the end lie on their seats.
/// </summary>
public abstract class CardGameManager : GameManager
{
    public GameObject cardPrefab;
    public float cardSpace = 50f;

    public Dictionary<string, Card> cardsOnHand = new Dictionary<string, Card>();
    public Dictionary<string, Card> cardsOnBoard = new Dictionary<string, Card>();

    protected bool isMyTurn;
    Transform boardTransform;

    public override void Start()
    {
        foreach (Transform child in GameUIController.Instance.transform)
        {
            if (child.name == "board")
                boardTransform = child;
        }
        // UpdateUIPlayers reads the room's chip type, so the cached room goes first.
        GameUIController.SetRoomData(Global._G.currentRoom.room);
        base.Start();
        SetButtons();
    }

    void OnDestroy()
    {
        if (TemplateWarpClient._wc != null)
            RemoveListener();
    }

    public override void AddListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo += _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnJoinRoom += _wc_OnJoinRoom;
        TemplateWarpClient._wc.OnLeaveRoom += _wc_OnLeaveRoom;
        TemplateWarpClient._wc.OnKickUser += _wc_OnKickUser;
        TemplateWarpClient._wc.OnReady += _wc_OnReady;
        TemplateWarpClient._wc.OnUnready += _wc_OnUnready;
        TemplateWarpClient._wc.OnPassOwner += _wc_OnPassOwner;
        TemplateWarpClient._wc.OnStartMatch += _wc_OnStartMatch;
        TemplateWarpClient._wc.OnSetTurn += _wc_OnSetTurn;
        TemplateWarpClient._wc.OnSubmitTurn += _wc_OnSubmitTurn;
        TemplateWarpClient._wc.OnPassTurn += _wc_OnPassTurn;
        TemplateWarpClient._wc.OnSubmitFailed += _wc_OnSubmitFailed;
        TemplateWarpClient._wc.OnEndMatch += _wc_OnEndMatch;
        TemplateWarpClient._wc.OnWhiteWin += _wc_OnWhiteWin;
        TemplateWarpClient._wc.OnChipChanged += _wc_OnChipChanged;
        TemplateWarpClient._wc.OnChat += _wc_OnChat;
    }

    public override void RemoveListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo -= _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnJoinRoom -= _wc_OnJoinRoom;
        TemplateWarpClient._wc.OnLeaveRoom -= _wc_OnLeaveRoom;
        TemplateWarpClient._wc.OnKickUser -= _wc_OnKickUser;
        TemplateWarpClient._wc.OnReady -= _wc_OnReady;
        TemplateWarpClient._wc.OnUnready -= _wc_OnUnready;
        TemplateWarpClient._wc.OnPassOwner -= _wc_OnPassOwner;
        TemplateWarpClient._wc.OnStartMatch -= _wc_OnStartMatch;
        TemplateWarpClient._wc.OnSetTurn -= _wc_OnSetTurn;
        TemplateWarpClient._wc.OnSubmitTurn -= _wc_OnSubmitTurn;
        TemplateWarpClient._wc.OnPassTurn -= _wc_OnPassTurn;
        TemplateWarpClient._wc.OnSubmitFailed -= _wc_OnSubmitFailed;
        TemplateWarpClient._wc.OnEndMatch -= _wc_OnEndMatch;
        TemplateWarpClient._wc.OnWhiteWin -= _wc_OnWhiteWin;
        TemplateWarpClient._wc.OnChipChanged -= _wc_OnChipChanged;
        TemplateWarpClient._wc.OnChat -= _wc_OnChat;
    }

    public override void OnGotoScene(string sceneName)
    {
        isQuit = true;
        RemoveListener();
        SceneManager.LoadScene(sceneName);
    }

    public List<CardData> GetSubmitCards()
    {
        return cardsOnHand.Values.Where(c => c.isSelected).Select(c => c.cardData).ToList();
    }

    public void ClearCards()
    {
        ClearBoard();
        foreach (Card card in cardsOnHand.Values)
        {
            if (card != null)
                Destroy(card.gameObject);
        }
        cardsOnHand.Clear();
    }

    public void ClearBoard()
    {
        foreach (Card card in cardsOnBoard.Values)
        {
            if (card != null)
                Destroy(card.gameObject);
        }
        cardsOnBoard.Clear();
    }

    /// <summary>
    /// Lines the hand up from the lowest card to the highest (3 lowest, 2 highest, then by suit),
    /// keeping the picked ones raised.
    /// </summary>
    public virtual void ReorderCardOnHand()
    {
        Lay(Sorted(cardsOnHand.Values.Select(c => c.cardData).ToList()));
    }

    /// <summary>
    /// Lines the hand up in this order, keeping the picked ones raised.
    /// </summary>
    protected void Lay(List<CardData> order)
    {
        List<Card> hand = order.Select(c => cardsOnHand[c.ToString()]).ToList();
        for (int i = 0; i < hand.Count; i++)
        {
            hand[i].transform.SetAsLastSibling();
            hand[i].transform.localPosition = new Vector3((i - (hand.Count - 1) / 2f) * cardSpace, hand[i].transform.localPosition.y, 0f);
        }
    }

    protected virtual int Rank(CardData card)
    {
        return (card.card + 10) % 13;
    }

    protected List<CardData> Sorted(List<CardData> cards)
    {
        return cards.OrderBy(Rank).ThenBy(c => c.face).ToList();
    }

    /// <summary>
    /// A play the server refused, or whose answer never came: the cards stay in the hand, put back down.
    /// </summary>
    public void _wc_OnSubmitFailed()
    {
        foreach (Card card in cardsOnHand.Values)
        {
            card.SetSelected(false);
        }
    }

    protected Gamer_Script Seat(int userId)
    {
        Gamer_Script seat;
        GameUIController.GetPlayersOnBoard().TryGetValue(userId, out seat);
        return seat;
    }

    protected Card CreateCard(CardData cardData, Transform parent, int userId)
    {
        GameObject cardObject = GameUIController.CreateCard(cardPrefab, cardData, parent.position);
        cardObject.name = cardData.ToString();
        cardObject.transform.SetParent(parent);
        Card card = cardObject.GetComponent<Card>();
        card.userId = userId;
        return card;
    }

    protected void ShowHand(List<CardData> cards)
    {
        foreach (CardData cardData in cards)
        {
            cardsOnHand[cardData.ToString()] = CreateCard(cardData, GameUIController.Instance.cardOnHandTransform, Global._G.user.id);
        }
        ReorderCardOnHand();
    }

    /// <summary>
    /// Waiting for a match, the owner has Start and the others Ready or Unready; in a match, the player
    /// whose turn it is has Submit, and Pass unless they lead a fresh round.
    /// </summary>
    protected void SetButtons()
    {
        if (GameUIController.GetRoomData().started)
            GameUIController.SetAllButtons(false, PlayButtons().ToArray());
        else
            GameUIController.SetAllButtons(false, Global._G.user.owner ? "start_btn" : Global._G.user.isReady ? "unready_btn" : "ready_btn");
    }

    protected virtual List<string> PlayButtons()
    {
        List<string> shown = new List<string>();
        if (isMyTurn)
        {
            shown.Add("submit_btn");
            if (cardsOnBoard.Any())
                shown.Add("pass_btn");
        }
        return shown;
    }

    void ShowUsers(Room room)
    {
        Global._G.currentRoom = room;
        GameUIController.SetRoomData(room.room);
        GameUIController.SetUsers(room.users);
        foreach (UserData user in room.users)
        {
            if (user.isReady && !user.owner && !room.room.started && Seat(user.id) != null)
                Seat(user.id).SetEffect("Sẵn sàng", false, true);
        }
        SetButtons();
    }

    void RemoveUser(int userId)
    {
        if (userId == Global._G.user.id)
        {
            OnGotoScene("list_game");
            return;
        }
        if (Global._G.currentRoom.users.RemoveAll(u => u.id == userId) > 0)
            ShowUsers(Global._G.currentRoom);
    }

    void SetReady(int userId, bool ready)
    {
        Gamer_Script seat = Seat(userId);
        if (seat != null)
        {
            seat.playerUI.Data.isReady = ready;
            seat.SetReady(ready || seat.playerUI.Data.owner);
            seat.SetEffect(ready ? "Sẵn sàng" : string.Empty, false, true);
        }
        SetButtons();
    }

    /// <summary>
    /// The turn user's timer ring runs; a turn coming back to the player whose cards lie on the board
    /// means everyone else passed, so the round starts fresh.
    /// </summary>
    void SetTurn(TurnData data)
    {
        if (FreshRound(data.userId))
            ClearBoard();
        foreach (KeyValuePair<int, Gamer_Script> player in GameUIController.GetPlayersOnBoard())
        {
            player.Value.SetTurn(player.Key == data.userId, data.time);
        }
        isMyTurn = data.userId == Global._G.user.id;
        SetButtons();
    }

    protected virtual bool FreshRound(int userId)
    {
        return cardsOnBoard.Values.Any(c => c.userId == userId);
    }

    protected virtual void _wc_OnGetRoomInfo(int requestType, int resultCode, byte[] payLoad)
    {
        if (resultCode != (int)ResultCode.SUCCESS)
            return;
        Room room = ZenMessagePack.DeserializeObject<Room>(payLoad);
        ShowUsers(room);
        if (room.room.started)
        {
            // A match under way also carries the player's hand and whose turn it is.
            TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoad);
            ClearCards();
            ShowHand(turn.cards);
            SetTurn(turn);
        }
    }

    void _wc_OnJoinRoom(Room data)
    {
        ShowUsers(data);
    }

    void _wc_OnLeaveRoom(int userId, int resultCode)
    {
        RemoveUser(userId);
    }

    void _wc_OnKickUser(int userId)
    {
        if (userId == Global._G.user.id)
            UIHelper.Toast("Bạn đã bị mời ra khỏi phòng");
        RemoveUser(userId);
    }

    void _wc_OnReady(TurnData data)
    {
        SetReady(data.userId, true);
    }

    void _wc_OnUnready(TurnData data)
    {
        SetReady(data.userId, false);
    }

    void _wc_OnPassOwner(TurnData data)
    {
        foreach (KeyValuePair<int, Gamer_Script> player in GameUIController.GetPlayersOnBoard())
        {
            player.Value.playerUI.Data.owner = player.Key == data.userId;
            player.Value.SetOwner(player.Key == data.userId);
        }
        SetButtons();
    }

    /// <summary>
    /// START_MATCH carries the player's own hand (cards); every other player holds as many.
    /// </summary>
    protected virtual void _wc_OnStartMatch(byte[] payLoad)
    {
        TurnData data = ZenMessagePack.DeserializeObject<TurnData>(payLoad);
        GameUIController.GetRoomData().started = true;
        ClearCards();
        GameUIController.Instance.ResetBoard();
        foreach (KeyValuePair<int, Gamer_Script> player in GameUIController.GetPlayersOnBoard())
        {
            player.Value.SetReady(true);
            if (player.Key != Global._G.user.id)
                player.Value.SetRemainCard(data.cards.Count);
        }
        ShowHand(data.cards);
        SetButtons();
    }

    protected virtual void _wc_OnSetTurn(TurnData data)
    {
        SetTurn(data);
    }

    /// <summary>
    /// The play replaces the board: the player's own cards leave the hand, another player's count falls.
    /// </summary>
    protected virtual void _wc_OnSubmitTurn(TurnData data)
    {
        ClearBoard();
        List<CardData> cards = Sorted(data.cards);
        for (int i = 0; i < cards.Count; i++)
        {
            ToBoard(cards[i], boardTransform, data.userId).transform.localPosition = new Vector3((i - (cards.Count - 1) / 2f) * cardSpace, 0f, 0f);
        }
        if (data.userId == Global._G.user.id)
            ReorderCardOnHand();
        else if (Seat(data.userId) != null)
            Seat(data.userId).SetRemainCard(data.remainCardCount);
    }

    /// <summary>
    /// The card goes from the player's own hand to that place on the table (another player's is made there).
    /// </summary>
    protected Card ToBoard(CardData cardData, Transform parent, int userId)
    {
        string key = cardData.ToString();
        Card card;
        if (cardsOnHand.TryGetValue(key, out card))
        {
            cardsOnHand.Remove(key);
            card.isSelected = false;
            card.transform.SetParent(parent, false);
        }
        else
            card = CreateCard(cardData, parent, userId);
        card.userId = userId;
        cardsOnBoard[key] = card;
        return card;
    }

    void _wc_OnPassTurn(TurnData data)
    {
        if (Seat(data.userId) != null)
            Seat(data.userId).SetStatus("Bỏ lượt");
    }

    /// <summary>
    /// END_MATCH carries the winner and each player's result: the cards left show on the other seats, with
    /// win or lose and the chip change; the balances follow in CHIP_CHANGE. Everyone is to ready again.
    /// </summary>
    protected virtual void _wc_OnEndMatch(byte[] payLoad)
    {
        TurnData data = ZenMessagePack.DeserializeObject<TurnData>(payLoad);
        GameUIController.GetRoomData().started = false;
        isMyTurn = false;
        foreach (ResultData result in data.results)
        {
            Gamer_Script seat = Seat(result.userId);
            if (seat == null)
                continue;
            bool win = Won(data, result);
            seat.SetTurn(false);
            seat.SetRemainCard(0);
            seat.SetEffect(win ? "Thắng" : "Thua", true, win);
            seat.SetChipChange(result.chipChange, null, GameUIController.GetRoomData().chipType);
            seat.playerUI.Data.isReady = false;
            seat.SetReady(seat.playerUI.Data.owner);
            if (result.userId != Global._G.user.id)
                ShowOnSeat(result.userId, result.cards);
            if (!win)
                GameUIController.CreateCoinRainEfx(data.winnerId, result.userId, 0.3f, 10);
        }
        SetButtons();
    }

    protected virtual bool Won(TurnData data, ResultData result)
    {
        return result.userId == data.winnerId;
    }

    /// <summary>
    /// Lays another player's cards face up on their seat, once.
    /// </summary>
    protected void ShowOnSeat(int userId, List<CardData> cards)
    {
        List<CardData> sorted = Sorted(cards);
        for (int i = 0; i < sorted.Count; i++)
        {
            if (cardsOnBoard.ContainsKey(sorted[i].ToString()))
                continue;
            Card card = CreateCard(sorted[i], Seat(userId).transform, userId);
            card.transform.localPosition = new Vector3(i * cardSpace / 2, 0f, 0f);
            cardsOnBoard[sorted[i].ToString()] = card;
        }
    }

    void _wc_OnWhiteWin(TurnData data)
    {
        if (Seat(data.userId) != null)
            Seat(data.userId).SetStatus("Tới trắng");
    }

    void _wc_OnChipChanged(List<UserData> users)
    {
        foreach (UserData user in users)
        {
            Gamer_Script seat = Seat(user.id);
            if (seat == null)
                continue;
            seat.playerUI.Data.gold = user.gold;
            seat.playerUI.Data.koin = user.koin;
            seat.SetCoin(GameUIController.GetRoomData().chipType == 1 ? user.gold : user.koin);
        }
    }

    void _wc_OnChat(RootChatData data)
    {
        GameUIController.SetChat(data);
    }
}
