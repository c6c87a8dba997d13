/*
 * Runs one solitaire table as a scene singleton. Pointer callbacks feed a state machine held in
 * curState: a press in None grabs a card or stack into movingCard, a drag moves it, and a release
 * either taps the anchor under the pointer or drops the stack on the first anchor that accepts it.
 * Rules is created anew for each game and is asked for legality, auto-collect and scoring, while
 * moves are appended to moveHistory for undo to walk back. Score, move count and clock live here
 * and are drawn by updateUI, with two coroutines beside them, one draining points and one showing
 * an idle hint. saveGame and loadSave persist the table through LocalDB as JSON, handleMsg opens
 * the dialog each MsgFacade message names, and Update closes the last one on Escape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;
using LitJson;

public class Game : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, MsgMediator
{
    /// <summary>
    /// Set in Awake to the Game that woke last; getCard reaches the card prefab through it, so
    /// cards can be created before any other reference is wired.
    /// </summary>
    public static Game instance;
    public static bool cardTweenMove;

    /// <summary>
    /// Only None lets a press grab a card or a button in onClick act. OnPointerUp also treats
    /// GrabCard, and a DragCard that barely moved, as a tap. gameComplete and Complete leave the
    /// table in Win.
    /// </summary>
    public enum GameState
    {
        None,
        DealCard,
        GrabCard,
        DragCard,
        CardAutoMove,
        AutoCollect,
        MovePrompt,
        Win
    }
    /// <summary>
    /// The mode is persisted as its int through LocalDB.updateGameMode and updateRuleGameMode, so
    /// reordering these values changes what an existing save loads as. None means no game is
    /// running, and saveGame then deletes the stored table instead of writing it.
    /// </summary>
    public enum GameMode
    {
        Random,
        VegasMode,
        Winning,
        Daily,
        None
    }

    private Transform trans;
    private GameState curState;
    private GameMode mode = GameMode.None;

    /// <summary>
    /// startMovePos and movingPos are in movingCard's local space. mouseDownPos is in the grabbed
    /// anchor's local space, and OnDrag offsets the stack by movingPos minus mouseDownPos.
    /// </summary>
    private Vector2 startMovePos;
    private Vector2 mouseDownPos;
    private Vector2 movedPos;
    private Vector2 movingPos;
    private Camera uiCam;
    /// <summary>
    /// Undo pops from the end of this list, CalScore reads its last two entries, and loadSave
    /// replaces the whole list with the deserialized one rather than filling it.
    /// </summary>
    private List<MoveStep> moveHistory = new List<MoveStep>();
    /// <summary>
    /// Scratch buffer that holds the cards popped during one undo; it is cleared at the end of
    /// every undo so the next one indexes from 0.
    /// </summary>
    private List<Card> undoStorage = new List<Card>();
    private CardAnchor[] cardAnchors;
    private CardAnchor eventAnchor;
    private Card topCard;

    private bool timerStarted;
    private float gameTime;
    private int moveCount;
    private int gameScore;
    /// <summary>
    /// Seven-entry high-score table with a matching time string per slot. init loads it from
    /// LocalDB, and checkNewRecord keeps it in descending score order and writes it back.
    /// </summary>
    private int[] rankScore = new int[7];
    private string[] rankTime = new string[7];
    /// <summary>
    /// Slot of the last win in the rank table; 7 means the score did not place, which is what
    /// IsNewRecord tests.
    /// </summary>
    private int rankIdx;
    /// <summary>
    /// Working fields shared by saveGame and the pointer handlers in place of locals, including the
    /// loop counters i and j; each use overwrites them before reading.
    /// </summary>
    private AnchorData[] dataArr;
    private AnchorData data;
    private CardAnchor anchor;
    private CardAnchor preAnchor;
    private List<Card> cardList;
    private Card card;
    private int cardCount;
    private int i;
    private int j;
    private List<int> cardValues;
    private List<int> cardSuits;

    private string jsonDataStr;
    /// <summary>
    /// Becomes true only when the third of the three victory leaderboard replies arrives;
    /// GetVictoryLoaded exposes it.
    /// </summary>
    private bool victoryLoaded = false;
    private DailyOfMonthData dailyData;
    private bool anyCardMoving = true;
    private Coroutine reduceScoreTimer;
    private Coroutine autoPromptTimer;
    private int touchcount;
    /// <summary>
    /// Set when a press lands on a face-up card that cannot be lifted; the next press then skips
    /// the anchor's IsMoving check in grabCard.
    /// </summary>
    private bool isfromAnchor;

    /// <summary>
    /// Snapshot of one anchor for LitJson. cardValues and cardSuits are parallel lists in the
    /// anchor's card order, and anchorHiddenCount counts the face-down cards from index 0 upward,
    /// matching the cardIdx &gt;= getHiddenCount test in grabCard.
    /// </summary>
    public class AnchorData
    {
        public int anchorCardCount;
        public int anchorHiddenCount;
        public List<int> cardValues = new List<int>();
        public List<int> cardSuits = new List<int>();
    }

    public Canvas canvas;
    public Image bgTheme;
    public DailogDlg autoCollectDlg;
    public Text timerText;
    public Text scoreText;
    public Text moveStepText;
    public BottomPanel bottomPanel;

    public AllCleared allDlg;
    public WinDlg winDlg;
    public GameOptionDlg gameOptionDlg;
    public SettingDlg settingDlg;
    public HelpDlg helpDlg;
    public StatisticsDlg statisticsDlg;
    public HighScoreDlg highScoreDlg;
    public NewRecordDlg newRecordDlg;
    public DailyDlg dailyDlg;
    public TrophyRoomDlg trophyroom;
    public DailyQuitDlg dailyQuitDlg;
    public DailyOptionDlg dailyOptionDlg;
    public DailyVictoryDlg dailyVictoryDlg;
    public RankListDlg rankListDlg;
    public NoValidMoveDlg noValidDlg;
    public InputNameDlg inputNameDlg;
    public GetNewCardDlg getNewCardDlg;
    public QuitDlg quitDlg;
    public EvaluateDlg evaluateDlg;
    /// <summary>
    /// Last dialog message handled. Escape reads and clears it, so one press closes the dialog that
    /// was opened last, and the next press, finding None, falls through to save and exit.
    /// </summary>
    MsgDefine.MsgID curMsgId;
    MsgDefine.MsgID msgId;

    private bool win = false;
    public Rules.RuleType ruleType;
    public Rules rules;
    public Card cardPrefab;

    public MoveCard movingCard;
    public Transform dealPosTrans;
    public SmartMovePrompt smartPrompt;
    public Transform solitairePanel;

    public CardAnchor[] solitaireCardAnchors;
    public CardAnchor animatorAnchor;

    /// <summary>
    /// Active skin, chosen in Awake from the ids stored in LocalDB and replaced by changeCardBack,
    /// changeCardFace and changeTheme. Each id indexes the matching sprite and colour arrays below.
    /// </summary>
    [HideInInspector] public Sprite cardBackSprite;
    [HideInInspector] public Sprite cardFaceSprite;
    [HideInInspector] public Sprite clubSprite, diamondSprite, spadeSprite, heartSprite;
    [HideInInspector] public Sprite themeSprite;
    [HideInInspector] public Color black, red;

    public Card[] cards;
    public Card[] movingCards;

    public Transform cardsParent;

    public Sprite[] cardBackSprites;
    public Sprite[] cardFaceSprites;
    public Sprite[] clubSprites; public Sprite[] diamondSprites; public Sprite[] spadeSprites; public Sprite[] heartSprites;
    public Sprite[] themeSprites;
    public Color[] blackColors;
    public Color[] redColors;

    /// <summary>
    /// Fills anchors 2 to 5 with a full Ace-to-King run, one suit per anchor (suit i goes to anchor
    /// i + 2), so the finishing animations can be tried without playing a game. It creates 52 new
    /// cards.
    /// </summary>
    public void TestAnimationInit()
    {
        for (int i = 0; i < 4; i++)
        {
            var anchor = cardAnchors[i + 2];
            for (int j = Card.ACE; j <= Card.KING; j++)
            {
                var card = getCard();
                card.init(j, i);
                anchor.addCard(card);
            }
        }
    }

    /// <summary>
    /// Resolves the skin, picks the anchor set for the rule type and registers for messages. It
    /// must run before Start, because StartGame and everything after index cardAnchors.
    /// </summary>
    void Awake()
    {
        instance = this;
        trans = transform;
        uiCam = trans.root.GetComponent<Canvas>().worldCamera;
        cardBackSprite = cardBackSprites[LocalDB.getCardBackId()];
        cardFaceSprite = cardFaceSprites[LocalDB.getCardFaceId()];
        clubSprite = clubSprites[LocalDB.getCardFaceId()];
        diamondSprite = diamondSprites[LocalDB.getCardFaceId()];
        spadeSprite = spadeSprites[LocalDB.getCardFaceId()];
        heartSprite = heartSprites[LocalDB.getCardFaceId()];
        black = blackColors[LocalDB.getCardFaceId()];
        red = redColors[LocalDB.getCardFaceId()];
        themeSprite = themeSprites[LocalDB.getThemeId()];
        bgTheme.sprite = themeSprite;

        // Only the Solitaire case assigns cardAnchors; every later method indexes that array.
        switch (ruleType)
        {
            case Rules.RuleType.Solitaire:
                cardAnchors = solitaireCardAnchors;
                break;
            case Rules.RuleType.Spider:
                break;
            case Rules.RuleType.FreeCell:
                break;
        }

        // Registering as mediator is what routes MsgFacade messages into handleMsg, including the
        // input-name request sent just below.
        MsgFacade.registorMediator(this);

        if (!PlayerPrefs.HasKey("HasName"))
        {
            MsgFacade.sendMsg(MsgDefine.MsgID.ShowInputNameDlg, null);
        }
    }

    /// <summary>
    /// Static, so it outlives this component. The first deal of a session skips the ad and every
    /// later deal shows it.
    /// </summary>
    static bool firstStart = true;
    /// <summary>
    /// init fills the rank table first. On a new day the Daily button is simulated with a throwaway
    /// GameObject whose name is all onClick reads; this works because curState starts at None.
    /// </summary>
    void Start()
    {
        init();

        RiseSdk.Instance.ShowBanner(4);
        if (DailyPush.isANewDay())
        {
            onClick(new GameObject("Daily"));
        }
        else
        {
            StartGame();
        }
    }
    public void StartGame()
    {
        DelayInvoke.delayDo(() =>
        {
            AudioPlayer.instance.playMusic(Global.GameMusic.create_role.ToString());
        }, 1f);
        // A saved table resumes with its clock stopped; the first tap calls startGameTimer again.
        if (loadSave())
        {
            timerStarted = false;
            updateUI();
            restartCheckAutoPromptTimer();
            DelayInvoke.delayDo(() =>
            {
                // CardAnchor.cardScoreIdx is put back to 0 a second after the table appears, the
                // same reset startNewGame does after five seconds.
                CardAnchor.cardScoreIdx = 0;
            }, 1f);
        }
        else
        {
            // The stored flags pick the mode: all-winning on with Vegas off gives Winning; Vegas
            // on gives VegasMode whether or not all-winning is set; both off gives Random.
            startNewGame((LocalDB.allwinning && !LocalDB.solitaireRuleVegas) ? GameMode.Winning : (LocalDB.solitaireRuleVegas ? GameMode.VegasMode : GameMode.Random));
        }
    }

    void Update()
    {
        // curMsgId is cleared before the switch, so a dialog whose close does not send a new
        // message leaves Escape set to quit on the next press.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            msgId = curMsgId;
            curMsgId = MsgDefine.MsgID.None;
            switch (msgId)
            {
            case MsgDefine.MsgID.ShowGameOptionDlg:
                gameOptionDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowInputNameDlg:
                inputNameDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowQuitDlg:
                quitDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowHelpDlg:
                helpDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowHighScoreDlg:
                highScoreDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowNewRecordDlg:
                // Closed by its own button it has already dealt the next game.
                if (newRecordDlg.gameObject.activeSelf)
                    newRecordDlg.onClose();
                break;
            case MsgDefine.MsgID.ShowSettingDlg:
                settingDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowStatisticsDlg:
                statisticsDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowWinDlg:
                if (winDlg.gameObject.activeSelf)
                    winDlg.onClose();
                break;
            case MsgDefine.MsgID.ShowDailyDlg:
                dailyDlg.OnClose();
                break;
            case MsgDefine.MsgID.ShowTrophyRoomDlg:
                trophyroom.hide(null);
                break;
            case MsgDefine.MsgID.ShowDailyQuitDlg:
                dailyQuitDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowDailyOptionDlg:
                dailyOptionDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowDailyWinDlg:
                dailyVictoryDlg.OnClose();
                break;
            case MsgDefine.MsgID.ShowNoValidDlg:
                noValidDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowRankListDlg:
                rankListDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowGetNewCardDlg:
                getNewCardDlg.hide(null);
                break;
            case MsgDefine.MsgID.ShowEvaluateDlg:
                evaluateDlg.hide(null);
                break;
            case MsgDefine.MsgID.LoadingRanking:
                dailyDlg.LoadingClose();
                break;
            // With no dialog open, Escape saves the table before the exit call, so the game
            // resumes through loadSave next time.
            default:
                saveGame();
                RiseSdk.Instance.CloseBanner();
                RiseSdk.Instance.OnExit();
                break;
            }
        }

        // Runs every frame; updateTimer adds time only while timerStarted is set.
        updateTimer();
    }

    /// <summary>
    /// Presses are ignored unless the table is idle, which blocks grabs during dealing, undo,
    /// auto-collect and the win animation.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (curState == GameState.None)
        {
            grabCard(eventData);
        }
    }

    GameObject eventObj;

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.pointerEnter != null)
        {
            // && binds tighter than ||, so the distance test applies only to DragCard. A drag
            // ending 8 units from its start gives 64, under 100, and counts as a tap; 12 units
            // gives 144 and is treated as a drop.
            if (curState == GameState.None ||
                (curState == GameState.GrabCard) ||
                curState == GameState.DragCard && (movingPos - startMovePos).sqrMagnitude < 100.0f)
            {
                eventObj = eventData.pointerEnter;
                card = eventObj.GetComponent<Card>();
                anchor = null;

                if (card != null)
                {
                    anchor = card.getAnchor();
                }
                else
                {
                    anchor = eventObj.GetComponent<CardAnchor>();
                }
                // When the pointer ended on neither a card nor an anchor, the anchor the held
                // stack came from receives the tap.
                if (anchor == null)
                {
                    anchor = movingCard.getCardAnchor();
                }
                if (anchor != null)
                {
                    startGameTimer();
                    movingCard.hideEffect();
                    smartPrompt.ResetMovePrompt();
                    // A dragged stack is first put back on its anchor with unPack so that tapCard
                    // sees the anchor whole.
                    if (curState == GameState.DragCard)
                    {
                        movingCard.unPack();
                    }
                    if (anchor.tapCard())
                    {
                        // Taps on the deal pile and other taps move the smart prompt's note count
                        // differently: deal taps add to it and all others reset it.
                        if (anchor.anchorType == CardAnchor.AnchorType.DealFrom)
                        {
                            smartPrompt.AddNote();
                        }
                        else
                        {
                            smartPrompt.ResetNote();
                        }
                        smartPrompt.SetCanNote();
                        AudioPlayer.instance.playSound(Global.GameSound.flingcard1.ToString());
                        // A tap that ends the game leaves it won.
                        if (curState != GameState.Win)
                            changeState(GameState.None);
                        return;
                    }
                    else
                    {
                        movingCard.shakeCard();
                        AudioPlayer.instance.playSound(Global.GameSound.error.ToString());
                        changeState(GameState.None);
                        return;
                    }
                }
            }
            else if (curState == GameState.DragCard)
            {
                // Drop branch: anchors are tried in array order and the first one other than the
                // source that accepts the stack gets it, so when two anchors could both take it
                // the lower index wins.
                preAnchor = movingCard.getCardAnchor();
                if (preAnchor != null)
                {
                    int count = cardAnchors.Length;
                    CardAnchor other = null;

                    movingCard.hideEffect();
                    for (int i = 0; i < count; ++i)
                    {
                        other = cardAnchors[i];
                        if (other != preAnchor && other.canDropCard())
                        {
                            changeState(GameState.None);
                            AudioPlayer.instance.playSound(Global.GameSound.flingcard1.ToString());
                            other.addMovingCard();
                            smartPrompt.ResetNote();
                            smartPrompt.SetCanNote();
                            return;
                        }
                    }
                }
            }
        }
        // Reached when nothing took the cards, including a release with no object under the
        // pointer; any held card returns to its anchor and input reopens.
        if (movingCard.getCardCount() > 0)
        {
            movingCard.release();
            changeState(GameState.None);
        }
    }

    private void grabCard(PointerEventData eventData)
    {
        if (eventData.pointerEnter != null && curState == GameState.None)
        {
            eventObj = eventData.pointerEnter;
            card = eventObj.GetComponent<Card>();
            if (card != null)
            {
                startGameTimer();
                eventAnchor = card.getAnchor();
                // A grab needs an empty movingCard and an anchor that is not animating, unless the
                // previous press set isfromAnchor.
                if (eventAnchor != null && (isfromAnchor || !eventAnchor.IsMoving) && movingCard.getCardCount() <= 0)
                {
                    int cardIdx = eventAnchor.getCardIdx(card);
                    // Cards below the hidden count are face down and cannot be grabbed.
                    if (cardIdx >= eventAnchor.getHiddenCount())
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(eventAnchor.getRTrans(), eventData.position, uiCam, out mouseDownPos);
                        topCard = eventAnchor.getTopCard();
                        // The top card is lifted alone. A card deeper in the pile lifts everything
                        // from it upward, but only if canMovable allows that run; otherwise
                        // isfromAnchor is set and nothing is grabbed.
                        if (topCard == card)
                        {
                            changeState(GameState.GrabCard);
                            movingCard.setAnchor(eventAnchor);
                            movingCard.addCard(card);
                            movingCard.setEffectPos();
                            isfromAnchor = false;
                        }
                        else
                        {
                            if (eventAnchor.canMovable(cardIdx))
                            {
                                changeState(GameState.GrabCard);
                                movingCard.initFromAnchor(eventAnchor, cardIdx);
                                movingCard.setEffectPos();
                                isfromAnchor = false;
                            }
                            else
                            {
                                isfromAnchor = true;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only a grab that succeeded turns into a drag; startMovePos is the reference OnPointerUp
    /// compares movingPos with to tell a short drag from a real one.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (curState == GameState.GrabCard)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(movingCard.getRTrans(), eventData.position, uiCam, out startMovePos);
            movingCard.begainMove();
            changeState(GameState.DragCard);
        }
    }

    /// <summary>
    /// movingPos is stored as well as used here because OnPointerUp reads its last value when the
    /// pointer is released.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (curState == GameState.DragCard)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle(movingCard.getRTrans(), eventData.position, uiCam, out movingPos);
            movedPos = movingPos - mouseDownPos;
            movingCard.movePos(movedPos);
        }
    }

    /// <summary>
    /// Copies all seven rank slots from LocalDB into the arrays checkNewRecord updates.
    /// </summary>
    private void init()
    {
        for (int i = 0; i < 7; ++i)
        {
            rankScore[i] = LocalDB.getRankScore(i);
            rankTime[i] = LocalDB.getRankTime(i);
        }
    }

    /// <summary>
    /// Buttons are dispatched by their GameObject name, so renaming a button in the scene silently
    /// disables it. Nothing runs unless the table is idle.
    /// </summary>
    public void onClick(GameObject btnObj)
    {
        if (curState != GameState.None)
        {
            return;
        }
        switch (btnObj.name)
        {
            case "Hint":
                AudioPlayer.instance.playSound(Global.GameSound.button.ToString());
                {
                    anyCardMoving = false;
                    // Hints are allowed only when none of the cards is moving.
                    for (int i = 0; i < cards.Length; i++)
                    {
                        anyCardMoving = anyCardMoving || cards[i].IsMoving;
                    }
                    if (!anyCardMoving)
                    {
                        // Restarting the idle timer here stops an automatic hint from firing right
                        // after the one the player asked for.
                        restartCheckAutoPromptTimer();
                        smartPrompt.showSmartMovePrompt();
                    }
                }
                break;
            case "Undo":
                undo();
                stopCheckAutoPromptTimer();
                // The short delay lets the undone cards settle before the auto-collect offer is
                // checked again.
                DelayInvoke.delayDo(() =>
                {
                    updateAutoCollectDlg();
                }, 0.06f);
                break;
            case "AutoCollect":
                AudioPlayer.instance.playSound(Global.GameSound.button.ToString());
                // Auto-collect runs only when the rules allow it; the offer dialog is hidden
                // either way, and the idle hint is stopped while cards fly.
                if (rules.canAutoCollect())
                {
                    changeState(GameState.AutoCollect);
                    hideAutoCollectDlg();
                    stopCheckAutoPromptTimer();
                    rules.autoCollect();
                }
                else
                {
                    hideAutoCollectDlg();
                }
                break;
            case "Game":
                AudioPlayer.instance.playSound(Global.GameSound.button.ToString());
                // A daily game gets its own option dialog; other modes pass true to the normal
                // one.
                if (mode == GameMode.Daily)
                {
                    MsgFacade.sendMsg(MsgDefine.MsgID.ShowDailyOptionDlg, null);
                }
                else
                {
                    MsgFacade.sendMsg(MsgDefine.MsgID.ShowGameOptionDlg, true);
                }
                break;
            case "Setting":
                AudioPlayer.instance.playSound(Global.GameSound.button.ToString());
                MsgFacade.sendMsg(MsgDefine.MsgID.ShowSettingDlg, null);
                break;
            case "Daily":
                AudioPlayer.instance.playSound(Global.GameSound.button.ToString());
                MsgFacade.sendMsg(MsgDefine.MsgID.ShowDailyDlg, 2);
                break;
            case "ShowBottom":
                {
                    bottomPanel.updateState();
                }
                break;
            default:
                break;
        }
    }


    public Rules getRules()
    {
        return rules;
    }

    public MoveCard getMovingCard()
    {
        return movingCard;
    }

    public List<MoveStep> getMoveHistory()
    {
        return moveHistory;
    }

    public void changeState(GameState newState)
    {
        curState = newState;
    }

    public GameState getCurState()
    {
        return curState;
    }

    /// <summary>
    /// Empties the move history and every anchor, last anchor first.
    /// </summary>
    public void clearAnchors()
    {
        moveHistory.Clear();
        undoStorage.Clear();
        for (int i = cardAnchors.Length - 1; i >= 0; --i)
        {
            cardAnchors[i].clearCards();
        }
    }

    /// <summary>
    /// Reverses the last recorded step. Whatever happens, the held stack is released and the prompt
    /// reset first. The state is CardAutoMove until a delayed reset, so taps and buttons are
    /// ignored while cards travel back.
    /// </summary>
    public void undo()
    {
        movingCard.release();
        smartPrompt.ResetMovePrompt();
        if (moveHistory.Count > 0)
        {
            AudioPlayer.instance.playSound(Global.GameSound.undo.ToString());
            smartPrompt.ReduceNote();
            changeState(GameState.CardAutoMove);
            MoveStep moveStep = moveHistory[moveHistory.Count - 1];
            moveHistory.RemoveAt(moveHistory.Count - 1);
            CardAnchor fromAnchor = cardAnchors[moveStep.fromAnchorIdx];
            CardAnchor toAnchor = cardAnchors[moveStep.toAnchorIdx];
            // Cards are popped top first. With A, B, C on the destination (C on top) and a count
            // of 3, undoStorage holds C, B, A.
            for (int i = 0; i < moveStep.moveCount; ++i)
            {
                undoStorage.Add(toAnchor.popCard());
            }
            // For an inverted step they go back in popped order, C then B then A, reversing the
            // run; otherwise the loop walks backwards and adds A, B, C, keeping the original
            // order.
            if (Global.intToBool(moveStep.invert))
            {
                for (int i = 0; i < moveStep.moveCount; ++i)
                {
                    Card card = undoStorage[i];
                    fromAnchor.addCard(card);
                }
            }
            else
            {
                for (int i = moveStep.moveCount - 1; i >= 0; --i)
                {
                    Card card = undoStorage[i];
                    fromAnchor.addCard(card);
                }
            }
            // A step that revealed a card on its source raises the hidden count by one, turning
            // that card face down again.
            if (Global.intToBool(moveStep.unhide))
            {
                fromAnchor.setHiddenCount(fromAnchor.getHiddenCount() + 1, true, true);
            }
            if (Global.intToBool(moveStep.addDeal))
            {
                rules.addDealCount();
            }
            undoStorage.Clear();
            // The step's recorded score is subtracted, clamped at zero outside Vegas, the same as
            // the drain timer.
            reduceScore(moveStep.score);

            // The idle state returns after 0.006 s per card, so undoing 3 cards reopens input
            // after 0.018 s.
            DelayInvoke.delayDo(() =>
            {
                changeState(GameState.None);
            }, 0.006f * moveStep.moveCount);

            updateMoveCount(-1);
        }
    }

    /// <summary>
    /// Each recorded step also counts as one move; undo takes it back through updateMoveCount(-1).
    /// </summary>
    public void pushHistory(MoveStep step)
    {
        moveHistory.Add(step);
        updateMoveCount(1);
    }

    /// <summary>
    /// Returns -1 for an anchor not in cardAnchors; resetAnchorSibling(CardAnchor) indexes with
    /// that result directly.
    /// </summary>
    public int getAnchorIdx(CardAnchor anchor)
    {
        for (int i = cardAnchors.Length - 1; i >= 0; --i)
        {
            if (anchor == cardAnchors[i])
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Deals a fresh game in the given mode. The state is DealCard until something sets it back to
    /// None, so input stays closed during the deal.
    /// </summary>
    public void startNewGame(GameMode mode, string id = "")
    {
        Time.timeScale = 1f;
        win = false;
        setGameMode(mode);
        LocalDB.updateGameMode((int)mode);
        changeState(GameState.DealCard);
        moveHistory.Clear();
        undoStorage.Clear();
        clearAnchors();
        hideAutoCollectDlg();
        smartPrompt.ResetMovePrompt();
        restartCheckAutoPromptTimer();
        ruleType = Rules.RuleType.Solitaire;
        // Rules must exist before resetUI, which reads isVegasMode to choose the starting score
        // and its display.
        rules = Rules.createRules(ruleType, null, mode, id);
        resetUI();
        // Anchor 0 shows the deals left, so it is refreshed only after the new rules exist.
        cardAnchors[0].updateDealsLeft();
        LocalDB.updatePlayCount(1, LocalDB.solitaireDeal3);
        AudioPlayer.instance.playSound(Global.GameSound.shuffle1.ToString());
        // One second after the shuffle sound: the first deal of the session skips the ad, later
        // deals show it, then the new-deal sound plays.
        DelayInvoke.delayDo(() =>
        {
            if (firstStart)
            {
                firstStart = false;
            }
            else
            {
                RiseSdk.Instance.ShowAd("passlevel");
            }
            AudioPlayer.instance.playSound(Global.GameSound.newdeal.ToString());
        }, 1f);

        DelayInvoke.delayDo(() =>
        {
            CardAnchor.cardScoreIdx = 0;
        }, 5f);
    }

    /// <summary>
    /// Replays the current deal: anchors reset and the existing rules object restarts, while the
    /// mode and the rules instance are kept, unlike startNewGame.
    /// </summary>
    public void restartGame()
    {
        Time.timeScale = 1f;
        win = false;
        changeState(GameState.DealCard);
        moveHistory.Clear();
        undoStorage.Clear();
        movingCard.clear();
        hideAutoCollectDlg();
        for (int i = cardAnchors.Length - 1; i >= 0; --i)
        {
            cardAnchors[i].reset();
        }
        rules.resetart();
        resetUI();
        cardAnchors[0].updateDealsLeft();
        LocalDB.updatePlayCount(1, LocalDB.solitaireDeal3);
        AudioPlayer.instance.playSound(Global.GameSound.shuffle1.ToString());
        DelayInvoke.delayDo(() =>
        {
            if (firstStart)
            {
                firstStart = false;
            }
            else
            {
                RiseSdk.Instance.ShowAd("passlevel");
            }
            AudioPlayer.instance.playSound(Global.GameSound.newdeal.ToString());
        }, 1f);

        DelayInvoke.delayDo(() =>
        {
            CardAnchor.cardScoreIdx = 0;
        }, 5f);
    }

    public void saveGame()
    {
        // A won or never-started game leaves no save, so the next launch deals a new game instead
        // of resuming.
        if (win || mode == GameMode.None)
        {
            LocalDB.deleteAnchorData(ruleType);
            return;
        }
        Time.timeScale = 1f;
        int anchorCount = cardAnchors.Length;

        // The last anchor is left out of the snapshot. loadSave accepts a Solitaire save only with
        // 13 entries, so this count and that constant must agree.
        dataArr = new AnchorData[anchorCount - 1];
        for (i = 0; i < anchorCount - 1; ++i)
        {
            data = new AnchorData();
            dataArr[i] = data;
            anchor = cardAnchors[i];
            cardCount = anchor.getCardCount();
            data.anchorCardCount = cardCount;
            data.anchorHiddenCount = anchor.getHiddenCount();
            cardList = anchor.getAllCards();
            cardValues = data.cardValues;
            cardSuits = data.cardSuits;
            for (j = 0; j < cardCount; ++j)
            {
                card = cardList[j];
                cardValues.Add(card.getValue());
                cardSuits.Add(card.getSuit());
            }
        }
        jsonDataStr = JsonMapper.ToJson(dataArr);
        rules.saveGameStartData();
        LocalDB.updateLastGameType(ruleType);
        LocalDB.updateAnchorData(jsonDataStr, ruleType);
        LocalDB.updateRuleExtraData(rules.getExtraData(), ruleType);
        LocalDB.updateRuleGameMode((int)mode);
        LocalDB.updateLastRuleVegas(rules.isVegasMode());
        LocalDB.updateMoveHistoryData(JsonMapper.ToJson(moveHistory), ruleType);
        LocalDB.updateMoveCount(moveCount, ruleType);
        LocalDB.updateGameScore(gameScore, ruleType);
        // The clock is stored as whole milliseconds: 75.4 s becomes 75400, and loadSave divides by
        // 1000 to get it back.
        LocalDB.updateGameTime((int)(gameTime * 1000f), ruleType);
        LocalDB.save();
    }

    /// <summary>
    /// Returns false, leaving the table untouched, when the last saved game was another rule type,
    /// no table data is stored, or a Solitaire save does not have 13 anchors.
    /// </summary>
    private bool loadSave()
    {
        Time.timeScale = 1f;
        if (LocalDB.lastGameType != ruleType)
        {
            return false;
        }
        string archorData = LocalDB.getAnchorData(ruleType);
        if (archorData == null || archorData.Length < 1)
        {
            return false;
        }
        var data = JsonMapper.ToObject<AnchorData[]>(archorData);
        int anchorCount = data.Length;
        if (ruleType == Rules.RuleType.Solitaire && anchorCount != 13)
        {
            return false;
        }
        ruleType = Rules.RuleType.Solitaire;

        setGameMode((GameMode)LocalDB.getRuleGameMode());
        // The rules rebuild the table from the snapshot in the saved mode; the Vegas flag is then
        // applied on its own.
        rules = Rules.createRules(ruleType, data, mode);
        cardAnchors[0].updateDealsLeft();
        rules.setVegasMode(LocalDB.getLastRuleVegas());

        archorData = LocalDB.getMoveHistoryData(ruleType);
        // The saved history replaces the list instance, so undo after a resume walks back moves
        // made before the save.
        moveHistory = JsonMapper.ToObject<List<MoveStep>>(archorData);
        moveCount = LocalDB.getMoveCount(ruleType);
        gameScore = LocalDB.getGameScore(ruleType);
        gameTime = LocalDB.getGameTime(ruleType) / 1000f;
        return true;
    }


    public bool isWin()
    {
        return rules.isWin();
    }



    /// <summary>
    /// Returns a fresh copy of the card prefab; the caller must init it and add it to an anchor.
    /// </summary>
    public Card getCard()
    {
        return Instantiate(instance.cardPrefab);
    }




    /// <summary>
    /// Shows the auto-collect offer when the current rules allow it and hides it otherwise,
    /// including before any rules exist.
    /// </summary>
    public void updateAutoCollectDlg()
    {
        if (rules != null)
        {
            if (rules.canAutoCollect())
                autoCollectDlg.show(null);
            else
                hideAutoCollectDlg();
        }
        else
            hideAutoCollectDlg();
    }

    public void hideAutoCollectDlg()
    {
        autoCollectDlg.hide(null);
    }

    /// <summary>
    /// Records a win. History is cleared before the time bonus goes through updateScore, so
    /// CalScore sees an empty list and passes the bonus unchanged; the bonus is applied before
    /// checkNewRecord so it counts toward the rank table.
    /// </summary>
    public void gameComplete()
    {
        win = true;
        updateMoveCount(0);
        moveHistory.Clear();
        undoStorage.Clear();
        changeState(GameState.Win);
        updateScore(rules.getTimeScore((int)gameTime));
        stopCheckAutoPromptTimer();
        stopReduceScoreTimer();
        checkNewRecord();
        // With the save deleted and win set, a later saveGame also deletes rather than storing a
        // finished table.
        LocalDB.deleteAnchorData(ruleType);
        timerStarted = false;
        if (mode == GameMode.Daily)
        {
            int day = LocalDB.getInDailyDay();
            dailyData = Global.dailydata[LocalDB.getCurDailyData()];

            int rankday = 0;
            if (dailyData.year == 2017)
            {
                rankday = 153 + new DateTime(dailyData.year, dailyData.month, LocalDB.getInDailyDay()).DayOfYear;
            }
            else
            {
                rankday = new DateTime(dailyData.year, dailyData.month, LocalDB.getInDailyDay()).DayOfYear - 214 + 1;
            }

            // A day counts toward crowns and cups only on its first win: crown 2 if it was won on
            // today's date, crown 1 otherwise. A count of 6 gives cup 0, 7 to 13 cup 1, 14 to 27
            // cup 2 and 28 or more cup 3.
            if (dailyData.crowns[day - 1] == 0)
            {
                if (day == DateTime.Today.Day)
                {
                    dailyData.crowns[day - 1] = 2;
                }
                else
                    dailyData.crowns[day - 1] = 1;
                dailyData.count++;

                if (dailyData.count < 7)
                    dailyData.cup = 0;
                else if (dailyData.count < 14)
                    dailyData.cup = 1;
                else if (dailyData.count < 28)
                    dailyData.cup = 2;
                else
                    dailyData.cup = 3;

                LocalDB.updateDailyTotalCount(1);
                // The first-game board is sent only on that first win; score, moves and time are
                // sent on every daily win, with the time truncated to whole seconds.
                IvyCloud.Instance.SubmitScore(Global.RANK_DATA_FIRSTGAME_NAME + rankday, gameScore, "[]", null);
            }
            IvyCloud.Instance.SubmitScore(Global.RANK_DATA_HIGHSCORE_NAME + rankday, gameScore, "[]", null);
            IvyCloud.Instance.SubmitScore(Global.RANK_DATA_FEWESTMOVES_NAME + rankday, moveCount, "[]", null);
            IvyCloud.Instance.SubmitScore(Global.RANK_DATA_SHORTTIME_NAME + rankday, (long)gameTime, "[]", null);
            Global.SaveDailyOfMonthData();
            MsgFacade.sendMsg(MsgDefine.MsgID.LoadingVictory, null);
        }
        LocalDB.updateGameMode(0);
        // The int Random.Range excludes its upper bound, so one of the enum values 0, 1 or 2 is
        // chosen.
        CreateAnimation((AnimatorCtrl.Type)UnityEngine.Random.Range(0, 3));
    }
    /// <summary>
    /// Win path with a caller-chosen animation. Unlike gameComplete it adds no time bonus, does not
    /// set win, keeps the save and sends nothing to the daily boards.
    /// </summary>
    public void Complete(int type, int subType)
    {
        moveHistory.Clear();
        undoStorage.Clear();
        changeState(GameState.Win);
        stopCheckAutoPromptTimer();
        stopReduceScoreTimer();
        checkNewRecord();

        Time.timeScale = 1f;
        CreateAnimation((AnimatorCtrl.Type)type, subType);
    }

    /// <summary>
    /// Passed to every animation as its finish callback: it stops the harp sound and shows the
    /// all-cleared dialog.
    /// </summary>
    public void OnCompleteEnd()
    {
        AudioPlayer.instance.stopSound(Global.GameSound.harp_flourish_1.ToString());
        allDlg.show();
    }
    public bool IsNewRecord()
    {
        return rankIdx < 7;
    }
    /// <summary>
    /// Picks a random variant for the chosen animation over 52 cards; Range(0, 4) and Range(0, 2)
    /// give four circle and two four-circle variants.
    /// </summary>
    void CreateAnimation(AnimatorCtrl.Type type)
    {
        switch (type)
        {
            case AnimatorCtrl.Type.Circle:
                AnimatorCtrl.Instance.Create(AnimatorCtrl.Type.Circle, animatorAnchor, solitaireCardAnchors, OnCompleteEnd, (CircleAnimator.Type)UnityEngine.Random.Range(0, 4), 52, AnimationTester._instance.center);
                break;
            case AnimatorCtrl.Type.FourCircle:
                AnimatorCtrl.Instance.Create(AnimatorCtrl.Type.FourCircle, animatorAnchor, solitaireCardAnchors, OnCompleteEnd, (FourCircleAnimator.Type)UnityEngine.Random.Range(0, 2), 52, AnimationTester._instance.centers);
                break;
            case AnimatorCtrl.Type.ArchimedeanSpiralAnimator:
                AnimatorCtrl.Instance.Create(AnimatorCtrl.Type.ArchimedeanSpiralAnimator, animatorAnchor, solitaireCardAnchors, OnCompleteEnd, 52);
                break;
        }
    }

    void CreateAnimation(AnimatorCtrl.Type type, int subType)
    {
        switch (type)
        {
            case AnimatorCtrl.Type.Circle:
                AnimatorCtrl.Instance.Create(AnimatorCtrl.Type.Circle, animatorAnchor, solitaireCardAnchors, OnCompleteEnd, (CircleAnimator.Type)subType, 52, AnimationTester._instance.center);
                break;
            case AnimatorCtrl.Type.FourCircle:
                AnimatorCtrl.Instance.Create(AnimatorCtrl.Type.FourCircle, animatorAnchor, solitaireCardAnchors, OnCompleteEnd, (FourCircleAnimator.Type)subType, 52, AnimationTester._instance.centers);
                break;
            case AnimatorCtrl.Type.ArchimedeanSpiralAnimator:
                AnimatorCtrl.Instance.Create(AnimatorCtrl.Type.ArchimedeanSpiralAnimator, animatorAnchor, solitaireCardAnchors, OnCompleteEnd, 52);
                break;
        }
    }

    /// <summary>
    /// resetAllCardsSibling is called on the anchor, looked up by index or by reference through
    /// getAnchorIdx.
    /// </summary>
    public void resetAnchorSibling(int anchorIdx)
    {
        cardAnchors[anchorIdx].resetAllCardsSibling();
    }

    public void resetAnchorSibling(CardAnchor anchor)
    {
        int anchorIdx = getAnchorIdx(anchor);
        cardAnchors[anchorIdx].resetAllCardsSibling();
    }

    /// <summary>
    /// Called after the rules are set, since it reads their Vegas flag and restarts the idle hint.
    /// </summary>
    public void resetUI()
    {
        // The last game's score timer stops with its clock; the next tap starts both again.
        stopReduceScoreTimer();
        timerStarted = false;
        timerText.text = "00:00";
        gameTime = 0.0f;
        moveCount = 0;
        if (rules.isVegasMode())
        {
            // A Vegas game starts 52 in debt, and its balance keeps its sign.
            gameScore = -52;
        }
        else
        {
            gameScore = 0;
        }
        updateUI();
        restartCheckAutoPromptTimer();
    }

    /// <summary>
    /// Every tap restarts the idle hint. Only the first tap of a game starts the clock and the
    /// score drain, because timerStarted stays set until resetUI, gameComplete or a load clears it.
    /// </summary>
    private void startGameTimer()
    {
        restartCheckAutoPromptTimer();
        if (timerStarted)
        {
            return;
        }
        timerStarted = true;
        restartReduceScoreTimer();
    }

    /// <summary>
    /// The clock text is rebuilt only when XUtils reports that the millisecond time has moved on
    /// enough to change it.
    /// </summary>
    private void updateTimer()
    {
        if (timerStarted)
        {
            gameTime += Time.deltaTime;
            if (XUtils.Tools.CanUpdateTime((int)(gameTime * 1000)))
            {
                timerText.text = XUtils.Tools.convertToMinuteTime();
            }
        }
    }

    /// <summary>
    /// The count never goes below 0, so an undo on a fresh count leaves 0. Passing 0 just refreshes
    /// the text.
    /// </summary>
    public void updateMoveCount(int addMove)
    {
        moveCount += addMove;
        if (moveCount < 0)
        {
            moveCount = 0;
        }
        moveStepText.text = moveCount.ToString();
    }
    /// <summary>
    /// Cancels the gain of a move that undoes the one before it: after a move from anchor 5 to 7, a
    /// move from 7 back to 5 returns 0 instead of add.
    /// </summary>
    public int CalScore(int add)
    {
        if (moveHistory != null)
        {
            if (moveHistory.Count > 1 &&
                moveHistory[moveHistory.Count - 1].fromAnchorIdx == moveHistory[moveHistory.Count - 2].toAnchorIdx
                && moveHistory[moveHistory.Count - 2].fromAnchorIdx == moveHistory[moveHistory.Count - 1].toAnchorIdx)
                return 0;
        }
        return add;
    }
    public void updateScore(int addScore)
    {
        // The gain passes through CalScore first; outside Vegas the total is clamped at zero
        // whether the change was positive or negative.
        gameScore += CalScore(addScore);
        if (gameScore < 0 && !rules.isVegasMode())
        {
            gameScore = 0;
        }
        updateUI();
    }

    public void reduceScore(int reduceScore)
    {
        // reduceScore subtracts its argument, so the timer's call with 2 takes 2 points off every
        // 10 seconds while the score is not in Vegas mode.
        gameScore -= reduceScore;
        if (gameScore < 0 && !rules.isVegasMode())
        {
            gameScore = 0;
        }
        updateUI();
    }

    /// <summary>
    /// In Vegas mode a fresh game shows "$-52", since the sign comes from the number itself.
    /// </summary>
    public void updateUI()
    {
        moveStepText.text = moveCount.ToString();
        XUtils.Tools.initTimeNumber((int)(gameTime * 1000));
        timerText.text = XUtils.Tools.convertToMinuteTime();
        if (rules.isVegasMode())
        {
            scoreText.text = "$" + gameScore.ToString();
        }
        else
        {
            scoreText.text = gameScore.ToString();
        }
    }

    /// <summary>
    /// Stopping first keeps a single drain coroutine running; two would take points twice as fast.
    /// </summary>
    private void restartReduceScoreTimer()
    {
        stopReduceScoreTimer();
        startReduceScoreTimer();
    }

    private void stopReduceScoreTimer()
    {
        if (reduceScoreTimer != null)
        {
            StopCoroutine(reduceScoreTimer);
            reduceScoreTimer = null;
        }
    }

    /// <summary>
    /// Vegas games never drain points, because no coroutine is started.
    /// </summary>
    private void startReduceScoreTimer()
    {
        if (rules.isVegasMode())
        {
            return;
        }
        reduceScoreTimer = StartCoroutine(reduceScore());
    }

    /// <summary>
    /// Each run takes its points after 10 s and then re-arms itself, so the drain repeats until
    /// stopReduceScoreTimer; the int overload of the same name does the subtraction.
    /// </summary>
    private IEnumerator reduceScore()
    {
        yield return new WaitForSeconds(10f);
        reduceScore(2);
        startReduceScoreTimer();
    }

    /// <summary>
    /// Waits 20 s, shows the hint only if the table is idle, and re-arms either way, so the hint
    /// can repeat every 20 s.
    /// </summary>
    private IEnumerator checkAutoPrompt()
    {
        yield return new WaitForSeconds(20f);
        if (curState == GameState.None)
        {
            smartPrompt.showAutoPrompt();
        }
        startCheckAutoPromptTimer();
    }

    /// <summary>
    /// With auto prompt turned off no coroutine starts, and the stop below then has nothing to
    /// cancel.
    /// </summary>
    private void startCheckAutoPromptTimer()
    {
        if (!LocalDB.getAutoPrompt())
        {
            return;
        }
        autoPromptTimer = StartCoroutine(checkAutoPrompt());
    }

    /// <summary>
    /// The on-screen hint is stopped only when a timer was running.
    /// </summary>
    public void stopCheckAutoPromptTimer()
    {
        if (autoPromptTimer != null)
        {
            StopCoroutine(autoPromptTimer);
            autoPromptTimer = null;
            smartPrompt.stopAutoPrompt();
        }
    }

    public void restartCheckAutoPromptTimer()
    {
        stopCheckAutoPromptTimer();
        startCheckAutoPromptTimer();
    }
    /// <summary>
    /// Stores the message first, so Escape can close whatever handleMsg opened last.
    /// </summary>
    public void handleMsg(MsgDefine.MsgID msgId, object body, Action action)
    {
        curMsgId = msgId;
        switch (msgId)
        {
            case MsgDefine.MsgID.ShowGameOptionDlg:
                gameOptionDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowHelpDlg:
                helpDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowHighScoreDlg:
                highScoreDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowSettingDlg:
                settingDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowStatisticsDlg:
                statisticsDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowWinDlg:
                winDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowNewRecordDlg:
                newRecordDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowDailyDlg:
                dailyDlg.show(body, action);
                break;
            case MsgDefine.MsgID.HideDailyDlg:
                dailyDlg.hide(action);
                break;
            case MsgDefine.MsgID.ShowTrophyRoomDlg:
                trophyroom.show(body, action);
                break;
            case MsgDefine.MsgID.ShowDailyQuitDlg:
                dailyQuitDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowDailyOptionDlg:
                dailyOptionDlg.show(body, action);
                break;
            case MsgDefine.MsgID.HideDailyOptionDlg:
                dailyOptionDlg.hide(action);
                break;
            // Requests the top entry of the three daily boards for the won day; each reply fills
            // the victory dialog and raises the count, and victoryLoaded becomes true on the
            // third.
            case MsgDefine.MsgID.LoadingVictory:
                {
                    dailyData = null;
                    dailyData = Global.dailydata[LocalDB.getCurDailyData()];
                    victoryLoaded = false;
                    if (dailyData == null)
                        return;
                    int day = 0;
                    if (dailyData.year == 2017)
                    {
                        day = 153 + new DateTime(dailyData.year, dailyData.month, LocalDB.getInDailyDay()).DayOfYear;
                    }
                    else
                    {
                        day = new DateTime(dailyData.year, dailyData.month, LocalDB.getInDailyDay()).DayOfYear - 214 + 1;
                    }
                    var replyCount = 0;
                    Action<string> highscoreAction = (string json) =>
                    {
                        dailyVictoryDlg.SetBestScoreInfo(json);
                        replyCount++;
                        victoryLoaded = replyCount == 3;
                    };
                    Action<string> bestMove = (string json) =>
                    {
                        dailyVictoryDlg.SetBestMoveInfo(json);
                        replyCount++;
                        victoryLoaded = replyCount == 3;
                    };
                    Action<string> bestTime = (string json) =>
                    {
                        dailyVictoryDlg.SetBestTimeInfo(json);
                        replyCount++;
                        victoryLoaded = replyCount == 3;
                    };
                    IvyCloud.Instance.RequestCloudLeaderBoardsData(Global.RANK_DATA_HIGHSCORE_NAME + day, 0, 1, false, highscoreAction);
                    IvyCloud.Instance.RequestCloudLeaderBoardsData(Global.RANK_DATA_FEWESTMOVES_NAME + day, 0, 1, true, bestMove);
                    IvyCloud.Instance.RequestCloudLeaderBoardsData(Global.RANK_DATA_SHORTTIME_NAME + day, 0, 1, true, bestTime);
                }
                break;
            case MsgDefine.MsgID.ShowDailyWinDlg:
                dailyVictoryDlg.show(body, action);
                dailyDlg.show(0, action);
                break;
            case MsgDefine.MsgID.HideDailyWinDlg:
                dailyVictoryDlg.hide(dailyDlg.ClickNearestDay);
                break;
            // Requests four daily boards for the ranking list; HideLoading receives true only when
            // the fourth reply arrives, in whatever order they come.
            case MsgDefine.MsgID.LoadingRanking:
                {
                    dailyDlg.OnLoading();
                    dailyData = null;
                    dailyData = Global.dailydata[LocalDB.getCurDailyData()];
                    if (dailyData == null)
                        return;
                    int day = 0;
                    if (dailyData.year == 2017)
                    {
                        day = 153 + new DateTime(dailyData.year, dailyData.month, LocalDB.getInDailyDay()).DayOfYear;
                    }
                    else
                    {
                        day = new DateTime(dailyData.year, dailyData.month, LocalDB.getInDailyDay()).DayOfYear - 214 + 1;
                    }
                    var replyCount = 0;
                    Action<string> highscoreAction = (string json) =>
                    {
                        rankListDlg.SetHighScoreRankInfo(json);
                        replyCount++;
                        dailyDlg.HideLoading(replyCount == 4);
                    };
                    Action<string> fewestTime = (string json) =>
                    {
                        rankListDlg.SetFewestTimeRankInfo(json);
                        replyCount++;
                        dailyDlg.HideLoading(replyCount == 4);
                    };
                    Action<string> firstGame = (string json) =>
                    {
                        rankListDlg.SetFirstGameRankInfo(json);
                        replyCount++;
                        dailyDlg.HideLoading(replyCount == 4);
                    };
                    Action<string> fewestMove = (string json) =>
                    {
                        rankListDlg.SetFewestMovesRankInfo(json);
                        replyCount++;
                        dailyDlg.HideLoading(replyCount == 4);
                    };
                    IvyCloud.Instance.RequestCloudLeaderBoardsData(Global.RANK_DATA_HIGHSCORE_NAME + day, 0, 20, false, highscoreAction);
                    IvyCloud.Instance.RequestCloudLeaderBoardsData(Global.RANK_DATA_SHORTTIME_NAME + day, 0, 1, true, fewestTime);
                    IvyCloud.Instance.RequestCloudLeaderBoardsData(Global.RANK_DATA_FIRSTGAME_NAME + day, 0, 20, false, firstGame);
                    IvyCloud.Instance.RequestCloudLeaderBoardsData(Global.RANK_DATA_FEWESTMOVES_NAME + day, 0, 20, true, fewestMove);
                }
                break;
            case MsgDefine.MsgID.ShowRankListDlg:
                rankListDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowNoValidDlg:
                noValidDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowInputNameDlg:
                inputNameDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowGetNewCardDlg:
                getNewCardDlg.show(body, action);
                LocalDB.setHasShare();
                break;
            case MsgDefine.MsgID.ShowQuitDlg:
                quitDlg.show(body, action);
                break;
            case MsgDefine.MsgID.ShowEvaluateDlg:
                evaluateDlg.show(body, action);
                break;
            default:
                break;
        }
    }
    public bool GetVictoryLoaded()
    {
        return victoryLoaded;
    }
    public int getGameScore()
    {
        return gameScore;
    }

    public int getMoveCount()
    {
        return moveCount;
    }

    public float getGameTime()
    {
        return gameTime;
    }

    public int getRankIdx()
    {
        return rankIdx;
    }

    /// <summary>
    /// Both branches persist the flag and then have the current rules reread it, so deal-three
    /// changes take effect in the running game.
    /// </summary>
    public void updateDeal3(bool deal3)
    {
        if (deal3)
        {
            LocalDB.updateSolitaireDeal3(true);
            rules.updateDeal3();
            updateAutoCollectDlg();
        }
        else
        {
            LocalDB.updateSolitaireDeal3(false);
            rules.updateDeal3();
            updateAutoCollectDlg();
        }
    }

    /// <summary>
    /// Only persists the flag; the running rules keep their Vegas setting.
    /// </summary>
    public void updateRuleVegas(bool vegas)
    {
        LocalDB.updateSolitaireRuleVegas(vegas);
    }

    public int[] getRankScore()
    {
        return rankScore;
    }

    public string[] getRankTime()
    {
        return rankTime;
    }

    public GameMode getGameMode()
    {
        return mode;
    }

    /// <summary>
    /// The bottom panel is told as well, so it reflects the mode each time it changes.
    /// </summary>
    public void setGameMode(GameMode mode)
    {
        this.mode = mode;
        bottomPanel.ShowMode(mode);
    }

    /// <summary>
    /// The new score goes into the first slot it strictly beats. With slots 500, 400, 300, 0, 0, 0,
    /// 0 a score of 350 lands at index 2, slots 2 to 5 shift down one, and the old slot 6 is
    /// dropped. A score equal to a slot does not go above it.
    /// </summary>
    private void checkNewRecord()
    {
        rankIdx = 7;
        for (int i = 0; i < 7; ++i)
        {
            if (gameScore > rankScore[i])
            {
                rankIdx = i;
                break;
            }
        }
        if (rankIdx < 7)
        {
            for (int i = 6; i > rankIdx; --i)
            {
                rankScore[i] = rankScore[i - 1];
                rankTime[i] = rankTime[i - 1];
            }
            rankScore[rankIdx] = gameScore;
            rankTime[rankIdx] = DateTime.Now.ToString();
            for (int i = 0; i < 7; ++i)
            {
                LocalDB.updateRankScore(rankScore[i], i);
                LocalDB.updateRankTime(rankTime[i], i);
            }
        }
        // Win count, fastest time, fewest moves and high score are kept apart for deal-one and
        // deal-three play.
        LocalDB.updateGameWinCount(1, LocalDB.solitaireDeal3);
        if ((int)gameTime < LocalDB.getFastestWinTime(LocalDB.solitaireDeal3))
        {
            LocalDB.updateFastestWinTime((int)gameTime, LocalDB.solitaireDeal3);
        }
        if (moveCount < LocalDB.getFewestMove(LocalDB.solitaireDeal3))
        {
            LocalDB.updateFewestMove(moveCount, LocalDB.solitaireDeal3);
        }
        if (gameScore > LocalDB.getHighScore(LocalDB.solitaireDeal3))
        {
            LocalDB.updateHighScore(gameScore, LocalDB.solitaireDeal3);
        }
    }

    /// <summary>
    /// The live deck and the prompt are reskinned at once, and the id is stored for the next Awake.
    /// </summary>
    public void changeCardBack(int id)
    {
        cardBackSprite = cardBackSprites[id];
        rules.deck.ChangeCardBack(cardBackSprite);
        smartPrompt.changeCardBack(cardBackSprite);
        LocalDB.updateCardBackId(id);
    }

    /// <summary>
    /// All face parts share one id, so the face sprite, the four suit sprites and the two colours
    /// always come from the same set.
    /// </summary>
    public void changeCardFace(int id)
    {
        cardFaceSprite = cardFaceSprites[id];
        clubSprite = clubSprites[id];
        diamondSprite = diamondSprites[id];
        spadeSprite = spadeSprites[id];
        heartSprite = heartSprites[id];
        black = blackColors[id];
        red = redColors[id];
        rules.deck.ChangeCardFace(cardFaceSprite, clubSprite, diamondSprite, spadeSprite, heartSprite, black, red);
        smartPrompt.changeCardFace(cardFaceSprite, clubSprite, diamondSprite, spadeSprite, heartSprite, black, red);
        LocalDB.updateCardFaceId(id);
    }

    public void changeTheme(int id)
    {
        themeSprite = themeSprites[id];
        bgTheme.sprite = themeSprite;
        LocalDB.updateThemeId(id);
    }

    /// <summary>
    /// When no language list is loaded, only the id is stored and the current language stays.
    /// </summary>
    public void changeLanguage(int id)
    {
        if (Localization.knownLanguages != null)
            Localization.Language = Localization.knownLanguages[id];
        LocalDB.updateLanguageId(id);
    }
}
