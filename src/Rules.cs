using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using Random = UnityEngine.Random;

/// <summary>
/// Klondike over Game's anchors (0 stock, 1 waste, 2-5 foundations, 6-12 columns): the deal,
/// scoring, stock passes, restart, auto collect and auto play. Only Solitaire is played.
/// </summary>
public class Rules
{
    public enum RuleType
    {
        Solitaire,
        Spider,
        FreeCell
    }

    // Shuffles AlphaGo may try before it settles for a deal it could not win.
    private const int WINNING_TRIES = 500;
    private const string START_DATA_KEY = "SolitaireStartData";

    public Deck deck;
    private CardAnchor[] anchors = Game.instance.solitaireCardAnchors;
    private Deck.CardData[] startData;
    private bool vegas;
    // Vegas passes used up by taking the waste back; undo gives them back.
    private int recycles;
    private bool won;
    // Static, so a new game's Rules can still stop the auto play an earlier one started.
    private static Coroutine autoPlay;

    /// <summary>
    /// Deals a new game, or with saved anchor data lays the piles out as they were saved.
    /// </summary>
    public static Rules createRules(RuleType type, Game.AnchorData[] data, Game.GameMode mode, string id = "")
    {
        Rules rules = new Rules();
        rules.deck = new Deck();
        rules.vegas = mode == Game.GameMode.VegasMode;
        // Moves must tween: only tweened moves call back when they land.
        Game.cardTweenMove = true;
        if (data == null)
        {
            rules.startData = newDeal(mode, id);
            rules.deal();
            return rules;
        }
        rules.startData = JsonMapper.ToObject<Deck.CardData[]>(PlayerPrefs.GetString(START_DATA_KEY));
        rules.recycles = int.Parse(LocalDB.getRuleExtraData(type));
        rules.deck.reset();
        for (int i = 0; i < data.Length; i++)
        {
            CardAnchor anchor = rules.anchors[i];
            anchor.setHiddenCount(data[i].anchorHiddenCount, true, false);
            for (int j = 0; j < data[i].anchorCardCount; j++)
            {
                anchor.addCard(rules.deck.getCard(data[i].cardValues[j], data[i].cardSuits[j]));
            }
        }
        return rules;
    }

    private static Deck.CardData[] newDeal(Game.GameMode mode, string id)
    {
        if (mode == Game.GameMode.Winning)
        {
            return AlphaGo.instance().getWinningSolitaire(1, WINNING_TRIES);
        }
        if (mode == Game.GameMode.Daily)
        {
            // A day's deal is made once and kept as a file, so the day always deals the same cards.
            string name = RuleType.Solitaire.ToString() + id + "True";
            if (!FileManager.isExistFile(Application.persistentDataPath, "Daily", name))
            {
                Deck.CardData[] winning = AlphaGo.instance().getWinningSolitaire(1, WINNING_TRIES);
                FileManager.CreateFile(Application.persistentDataPath, "Daily", name, JsonMapper.ToJson(winning));
            }
            return FileManager.GetDailyData(RuleType.Solitaire, id);
        }
        Deck.CardData[] cards = new Deck.CardData[52];
        for (int i = 0; i < 52; i++)
        {
            cards[i] = new Deck.CardData(i % 13 + 1, i / 13);
        }
        for (int i = 51; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            Deck.CardData temp = cards[i];
            cards[i] = cards[j];
            cards[j] = temp;
        }
        return cards;
    }

    /// <summary>
    /// Lays startData out as AlphaGo.dealCard does: popped from the end, row j over columns j..6
    /// with only each column's top card face up, the rest onto the stock.
    /// </summary>
    private void deal()
    {
        won = false;
        recycles = 0;
        deck.reset();
        int left = startData.Length;
        int landed = 0;
        // Input stays blocked in DealCard until every dealt card has landed.
        Action onLanded = () =>
        {
            if (++landed == startData.Length)
            {
                Game.instance.changeState(Game.GameState.None);
            }
        };
        for (int k = 0; k < 7; k++)
        {
            anchors[k + 6].setHiddenCount(k, true, false);
        }
        for (int j = 0; j < 7; j++)
        {
            for (int k = j; k < 7; k++)
            {
                Deck.CardData data = startData[--left];
                anchors[k + 6].addCard(deck.getCard(data.value, data.suit), onLanded, CardAnchor.cardScoreIdx++);
            }
        }
        while (left > 0)
        {
            Deck.CardData data = startData[--left];
            anchors[0].addCard(deck.getCard(data.value, data.suit), onLanded, CardAnchor.cardScoreIdx++);
        }
    }

    public void resetart()
    {
        deal();
    }

    public void saveGameStartData()
    {
        PlayerPrefs.SetString(START_DATA_KEY, JsonMapper.ToJson(startData));
    }

    public string getExtraData()
    {
        return recycles.ToString();
    }

    /// <summary>
    /// Scores a committed move, records it for undo, then checks auto collect and the win.
    /// </summary>
    public void bookMove(MoveStep step, CardAnchor from, CardAnchor to)
    {
        int add = 0;
        if (to.anchorType == CardAnchor.AnchorType.SeqSink)
        {
            // A card moved between two foundations scores nothing.
            add = from.anchorType == CardAnchor.AnchorType.SeqSink ? 0 : vegas ? 5 : 10;
        }
        else if (from.anchorType == CardAnchor.AnchorType.SeqSink)
        {
            add = vegas ? -5 : -15;
        }
        else if (to.anchorType == CardAnchor.AnchorType.DealFrom)
        {
            if (vegas)
            {
                recycles++;
                step.addDeal = 1;
                anchors[0].updateDealsLeft();
            }
            else
            {
                add = LocalDB.solitaireDeal3 ? -20 : -100;
            }
        }
        else if (!vegas && from.anchorType == CardAnchor.AnchorType.DealTo)
        {
            add = 5;
        }
        if (!vegas && step.unhide == 1)
        {
            add += 5;
        }
        Game game = Game.instance;
        // Pushed first: CalScore compares this step with the one before it.
        game.pushHistory(step);
        int before = game.getGameScore();
        if (add != 0)
        {
            game.updateScore(add);
        }
        // What the score really changed by (after CalScore and the clamp), so undo restores it.
        step.score = game.getGameScore() - before;
        // The offer to auto collect is not shown again while collecting, nor left open on the win.
        if (game.getCurState() != Game.GameState.AutoCollect)
        {
            game.updateAutoCollectDlg();
        }
        if (!won && isWin())
        {
            won = true;
            game.hideAutoCollectDlg();
            game.gameComplete();
        }
    }

    public bool isWin()
    {
        int count = 0;
        for (int i = 2; i < 6; i++)
        {
            count += anchors[i].getCardCount();
        }
        return count == 52;
    }

    public bool canAutoCollect()
    {
        if (isWin() || anchors[0].getCardCount() > 0 || anchors[1].getCardCount() > 0)
        {
            return false;
        }
        for (int i = 6; i < 13; i++)
        {
            if (anchors[i].getHiddenCount() > 0)
            {
                return false;
            }
        }
        return true;
    }

    public void autoCollect()
    {
        Game.instance.StartCoroutine(collect());
    }

    /// <summary>
    /// Sends the lowest card that fits a foundation there, one move at a time, until the win.
    /// </summary>
    private IEnumerator collect()
    {
        while (!isWin())
        {
            CardAnchor from = null;
            CardAnchor to = null;
            for (int i = 1; i < 13; i++)
            {
                Card card = anchors[i].getTopCard();
                if (card == null || anchors[i].anchorType == CardAnchor.AnchorType.SeqSink
                    || from != null && from.getTopCard().getValue() <= card.getValue())
                {
                    continue;
                }
                for (int k = 2; k < 6; k++)
                {
                    if (anchors[k].canBuildCard(card))
                    {
                        from = anchors[i];
                        to = anchors[k];
                        break;
                    }
                }
            }
            if (from == null)
            {
                yield break;
            }
            Game.instance.movingCard.initFromAnchor(from, from.getCardCount() - 1);
            to.addMovingCard();
            yield return new WaitForSeconds(0.05f);
        }
    }

    public void startAutoPlay(float interval)
    {
        autoPlay = Game.instance.StartCoroutine(play(interval));
    }

    public void stopAutoPlay()
    {
        if (autoPlay != null)
        {
            Game.instance.StopCoroutine(autoPlay);
            autoPlay = null;
        }
    }

    /// <summary>
    /// Makes the hint's move, else taps the stock, every interval seconds. It stops on the win,
    /// when the stock cannot deal, or when the stock's passes only repeat with no move between.
    /// </summary>
    private IEnumerator play(float interval)
    {
        Game game = Game.instance;
        // Waste orders met when the stock ran out since the last move. Deal-3 keeps each group's
        // order, so a pass can reorder the stock; only a repeated order means nothing new comes.
        HashSet<string> turns = new HashSet<string>();
        while (!isWin())
        {
            if (game.smartPrompt.findMove(out CardAnchor from, out int idx, out CardAnchor to))
            {
                game.movingCard.initFromAnchor(from, idx);
                to.addMovingCard();
                turns.Clear();
            }
            else if (anchors[0].getCardCount() == 0 && !turns.Add(wasteOrder()) || !anchors[0].tapCard())
            {
                break;
            }
            yield return new WaitForSeconds(interval);
        }
        autoPlay = null;
    }

    private string wasteOrder()
    {
        return string.Join(",", anchors[1].getAllCards().ConvertAll(card => card.getSuit() * 13 + card.getValue()));
    }

    public void addDealCount()
    {
        recycles--;
        anchors[0].updateDealsLeft();
    }

    /// <summary>
    /// Passes through the stock left in Vegas: one with deal-1, three with deal-3.
    /// </summary>
    public int getDealsLeft()
    {
        return Mathf.Max(0, (LocalDB.solitaireDeal3 ? 3 : 1) - recycles);
    }

    public bool canRecycle()
    {
        return !vegas || getDealsLeft() > 1;
    }

    public bool isVegasMode()
    {
        return vegas;
    }

    public void setVegasMode(bool vegasMode)
    {
        vegas = vegasMode;
        anchors[0].updateDealsLeft();
    }

    public void updateDeal3()
    {
        anchors[0].updateDealsLeft();
    }

    public int getTimeScore(int seconds)
    {
        return !vegas && seconds >= 30 ? 700000 / seconds : 0;
    }
}
