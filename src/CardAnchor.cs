using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pile of the table. Cards are kept bottom to top and the first hiddenCount lie face down
/// (all of them on the stock); build and move rules mirror AlphaGo's model of a pile.
/// </summary>
public class CardAnchor : MonoBehaviour
{
    public enum AnchorType
    {
        SeqSink,
        DealFrom,
        DealTo,
        Generic
    }
    public enum SuitType
    {
        Any,
        Diff,
        RB,
        SameColor,
        SameSuit
    }
    public enum SeqType
    {
        Any,
        Asc,
        Dsc,
        Seq
    }
    public enum StartSeq
    {
        Any,
        King,
        Ace
    }
    public enum Type
    {
        Stack,
        Row
    }

    // Counts dealt cards; each deal tween gets its place in the deal as its delay.
    public static int cardScoreIdx;

    public AnchorType anchorType;
    public SuitType buildSuit, moveSuit;
    public SeqType buildSeq, moveSeq;
    public StartSeq startSeq;
    public Type layoutType;
    public Vector2 cardOffset;
    public int extraSiblingIdx;
    public Text dealsLeftText;

    private List<Card> cards = new List<Card>();
    private int hiddenCount;

    public bool IsMoving
    {
        get
        {
            return cards.Exists(card => card.IsMoving);
        }
    }

    public Transform getTrans()
    {
        return transform;
    }

    public RectTransform getRTrans()
    {
        return GetComponent<RectTransform>();
    }

    public List<Card> getAllCards()
    {
        return cards;
    }

    public int getCardCount()
    {
        return cards.Count;
    }

    public int getCardIdx(Card card)
    {
        return cards.IndexOf(card);
    }

    public Card getTopCard()
    {
        return cards.Count > 0 ? cards[cards.Count - 1] : null;
    }

    public int getHiddenCount()
    {
        return hiddenCount;
    }

    public void setHiddenCount(int count, bool updateCards, bool turn)
    {
        hiddenCount = count;
        if (updateCards)
        {
            for (int i = 0; i < cards.Count; i++)
            {
                cards[i].setHidden(i < count, turn);
            }
        }
    }

    public void addCard(Card card)
    {
        addCard(card, null, 0);
    }

    public void addCard(Card card, Action action, int delay)
    {
        int idx = cards.Count;
        cards.Add(card);
        if (anchorType == AnchorType.DealFrom)
        {
            hiddenCount = cards.Count;
        }
        card.setHidden(idx < hiddenCount, true);
        Vector2 pos = Vector2.zero;
        if (this == Game.instance.animatorAnchor)
        {
            pos = AnimatorCtrl.Instance.GetTransInfo(idx).localposition;
        }
        else if (layoutType == Type.Row)
        {
            pos = cardOffset * idx;
        }
        card.setPos(this, pos, idx, action, delay);
    }

    public Card popCard()
    {
        Card card = cards[cards.Count - 1];
        cards.RemoveAt(cards.Count - 1);
        hiddenCount = Mathf.Min(hiddenCount, cards.Count);
        return card;
    }

    public bool canMovable(int idx)
    {
        return idx >= getCanMovableMinIdx();
    }

    /// <summary>
    /// AlphaGoAnchor.getCanMovableMinIdx for real cards, its "Dsc means not ascending by one"
    /// included; of the waste only the top card moves.
    /// </summary>
    public int getCanMovableMinIdx()
    {
        int minIdx = Mathf.Max(cards.Count - 1, 0);
        for (int idx = cards.Count - 2; anchorType != AnchorType.DealTo && idx >= hiddenCount; idx--)
        {
            Card next = cards[idx + 1];
            Card pre = cards[idx];
            bool asc = next.getValue() == pre.getValue() + 1;
            bool same = next.getSuit() == pre.getSuit();
            bool rb = !same && Mathf.Abs(next.getSuit() - pre.getSuit()) % 2 != 0;
            bool seq = moveSeq == SeqType.Asc ? asc : moveSeq == SeqType.Dsc ? !asc
                : moveSeq != SeqType.Seq || asc || pre.getValue() == next.getValue() + 1;
            bool suit = moveSuit == SuitType.Diff ? !same : moveSuit == SuitType.RB ? rb
                : moveSuit == SuitType.SameColor ? !rb : moveSuit != SuitType.SameSuit || same;
            if (!seq || !suit)
            {
                break;
            }
            minIdx = idx;
        }
        return minIdx;
    }

    /// <summary>
    /// AlphaGoAnchor.canBuildCard for real cards: deal piles take nothing, an empty pile takes
    /// only what its start rule allows.
    /// </summary>
    public bool canBuildCard(Card card)
    {
        if (anchorType == AnchorType.DealFrom || anchorType == AnchorType.DealTo)
        {
            return false;
        }
        if (buildSeq == SeqType.Any)
        {
            return true;
        }
        Card top = getTopCard();
        if (top == null)
        {
            return startSeq == StartSeq.King ? card.getValue() == Card.KING : startSeq != StartSeq.Ace || card.getValue() == Card.ACE;
        }
        return follows(top, card);
    }

    private bool follows(Card top, Card card)
    {
        int value = card.getValue();
        int topValue = top.getValue();
        int suitDiff = Mathf.Abs(top.getSuit() - card.getSuit());
        bool seq = buildSeq == SeqType.Asc ? value - topValue == 1 : buildSeq == SeqType.Dsc ? topValue - value == 1
            : buildSeq != SeqType.Seq || Mathf.Abs(topValue - value) == 1;
        bool suit = buildSuit == SuitType.Diff ? suitDiff != 0 : buildSuit == SuitType.RB ? suitDiff % 2 != 0
            : buildSuit == SuitType.SameColor ? suitDiff % 2 == 0 : buildSuit != SuitType.SameSuit || suitDiff == 0;
        return seq && suit;
    }

    /// <summary>
    /// True when this pile takes the whole run: its first card by canBuildCard and each card
    /// after it on the one below by the build rule (so a column's run never fits a foundation).
    /// </summary>
    private bool takes(List<Card> run)
    {
        if (run.Count == 0 || this == Game.instance.animatorAnchor || !canBuildCard(run[0]))
        {
            return false;
        }
        for (int i = 1; i < run.Count; i++)
        {
            if (!follows(run[i - 1], run[i]))
            {
                return false;
            }
        }
        return true;
    }

    private static CardAnchor findTaker(List<Card> run, CardAnchor from, AnchorType type)
    {
        foreach (CardAnchor anchor in Game.instance.solitaireCardAnchors)
        {
            if (anchor != from && anchor.anchorType == type && anchor.takes(run))
            {
                return anchor;
            }
        }
        return null;
    }

    /// <summary>
    /// The stock deals onto the waste, or takes the waste back while passes are left; any other
    /// pile sends what MoveCard holds to a foundation, else to the first column that takes it.
    /// </summary>
    public bool tapCard()
    {
        Game game = Game.instance;
        if (anchorType == AnchorType.DealFrom)
        {
            game.movingCard.release();
            CardAnchor waste = game.solitaireCardAnchors[1];
            if (cards.Count > 0)
            {
                // Dealt cards keep their order, as in AlphaGo's model, so the stock's top card
                // ends on top of the waste.
                waste.takeCards(this, Mathf.Min(cards.Count, LocalDB.solitaireDeal3 ? 3 : 1), false);
            }
            else if (waste.cards.Count > 0 && game.getRules().canRecycle())
            {
                // The waste goes back one card at a time, so reversed, as in AlphaGo's model.
                takeCards(waste, waste.cards.Count, true);
            }
            else
            {
                return false;
            }
            return true;
        }
        List<Card> run = game.movingCard.getCards();
        CardAnchor from = game.movingCard.getCardAnchor();
        CardAnchor to = findTaker(run, from, AnchorType.SeqSink) ?? findTaker(run, from, AnchorType.Generic);
        if (to == null)
        {
            return false;
        }
        to.addMovingCard();
        return true;
    }

    /// <summary>
    /// The held run's first card must lie within 40 units, in this pile's own space, of the spot
    /// its next card would take.
    /// </summary>
    public bool canDropCard()
    {
        List<Card> run = Game.instance.movingCard.getCards();
        if (!takes(run))
        {
            return false;
        }
        return Vector2.Distance(transform.InverseTransformPoint(run[0].getTrans().position), getNextCardPos()) < 40f;
    }

    /// <summary>
    /// Where this pile's next card goes, in the pile's own space.
    /// </summary>
    public Vector2 getNextCardPos()
    {
        return layoutType == Type.Row ? cardOffset * cards.Count : Vector2.zero;
    }

    public void addMovingCard()
    {
        MoveCard movingCard = Game.instance.movingCard;
        takeCards(movingCard.getCardAnchor(), movingCard.getCardCount(), false);
    }

    /// <summary>
    /// Moves the top count cards of from onto this pile (reversed when invert), turns up the
    /// card they uncover and books the move.
    /// </summary>
    private void takeCards(CardAnchor from, int count, bool invert)
    {
        List<Card> run = new List<Card>();
        for (int i = 0; i < count; i++)
        {
            run.Insert(invert ? i : 0, from.popCard());
        }
        foreach (Card card in run)
        {
            addCard(card);
        }
        // As AlphaGo's unhideTopCard: only when every card left is face down.
        bool unhide = from.anchorType != AnchorType.DealFrom && from.cards.Count > 0 && from.hiddenCount == from.cards.Count;
        if (unhide)
        {
            from.setHiddenCount(from.hiddenCount - 1, true, true);
        }
        Game game = Game.instance;
        game.movingCard.clear();
        MoveStep step = new MoveStep();
        step.fromAnchorIdx = game.getAnchorIdx(from);
        step.toAnchorIdx = game.getAnchorIdx(this);
        step.moveCount = count;
        step.invert = invert ? 1 : 0;
        step.unhide = unhide ? 1 : 0;
        game.getRules().bookMove(step, from, this);
    }

    /// <summary>
    /// Empties the pile and sends its cards back to the deck.
    /// </summary>
    public void clearCards()
    {
        foreach (Card card in cards)
        {
            card.resetParent();
        }
        reset();
    }

    /// <summary>
    /// Empties the pile and leaves its cards where they are (the win animation's cards are back
    /// on the foundations when it ends).
    /// </summary>
    public void reset()
    {
        cards.Clear();
        hiddenCount = 0;
    }

    public void resetAllCardsSibling()
    {
        foreach (Card card in cards)
        {
            card.resetSibling();
        }
    }

    public void updateDealsLeft()
    {
        Rules rules = Game.instance.getRules();
        dealsLeftText.text = rules.isVegasMode() ? rules.getDealsLeft().ToString() : "";
    }
}
