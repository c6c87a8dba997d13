using System.Collections.Generic;
using UnityEngine;

public class SmartMovePrompt : MonoBehaviour
{
    private const float FLY_TIME = 0.4f;

    private Card promptCard;
    private Vector3 fromPos;
    private Vector3 toPos;
    private float flyTime = FLY_TIME;
    // Stock taps since the last other move.
    private int note;
    private bool canNote = true;

    void Update()
    {
        if (flyTime < FLY_TIME)
        {
            flyTime = Mathf.Min(flyTime + Time.deltaTime, FLY_TIME);
            promptCard.getTrans().position = Vector3.Lerp(fromPos, toPos, flyTime / FLY_TIME);
        }
    }

    /// <summary>
    /// The next move by AlphaGo.alphaGoAutoMove's priorities on the real piles, the stock left
    /// out: a column's or the waste's top card to a foundation, a column run to another column,
    /// the waste's top card to a column.
    /// </summary>
    public bool findMove(out CardAnchor from, out int idx, out CardAnchor to)
    {
        CardAnchor[] anchors = Game.instance.solitaireCardAnchors;
        for (int i = 6; i < 14; i++)
        {
            // Columns 6-12 first, then the waste.
            from = anchors[i < 13 ? i : 1];
            idx = from.getCardCount() - 1;
            Card card = from.getTopCard();
            if (card != null && (to = sinkFor(card)) != null)
            {
                return true;
            }
        }
        for (int l = 6; l < 13; l++)
        {
            from = anchors[l];
            int minIdx = from.getCanMovableMinIdx();
            List<Card> cards = from.getAllCards();
            for (idx = minIdx; idx < from.getCardCount(); idx++)
            {
                for (int n = 6; n < 13; n++)
                {
                    to = anchors[n];
                    if (n == l || !to.canBuildCard(cards[idx]))
                    {
                        continue;
                    }
                    // A whole column is not moved onto an empty one, and a part of a run only
                    // when the card it uncovers can go to a foundation.
                    if (idx == minIdx ? idx != 0 || to.getCardCount() > 0 : sinkFor(cards[idx - 1]) != null)
                    {
                        return true;
                    }
                }
            }
        }
        from = anchors[1];
        idx = from.getCanMovableMinIdx();
        Card top = from.getTopCard();
        for (int n = 6; n < 13; n++)
        {
            to = anchors[n];
            if (top != null && to.canBuildCard(top))
            {
                return true;
            }
        }
        from = to = null;
        return false;
    }

    private CardAnchor sinkFor(Card card)
    {
        for (int j = 2; j < 6; j++)
        {
            if (Game.instance.solitaireCardAnchors[j].canBuildCard(card))
            {
                return Game.instance.solitaireCardAnchors[j];
            }
        }
        return null;
    }

    public void showSmartMovePrompt()
    {
        prompt(true);
    }

    // The 20 s timer opens NoValidMoveDlg only once until the next move (SetCanNote).
    public void showAutoPrompt()
    {
        prompt(canNote);
    }

    private void prompt(bool noValidDlg)
    {
        CardAnchor from, to;
        int idx;
        ResetMovePrompt();
        if (!findMove(out from, out idx, out to))
        {
            CardAnchor stock = Game.instance.solitaireCardAnchors[0];
            CardAnchor waste = Game.instance.solitaireCardAnchors[1];
            int deal = LocalDB.solitaireDeal3 ? 3 : 1;
            int deals = (stock.getCardCount() + waste.getCardCount() + deal - 1) / deal;
            // One deal per group of cards plus the turn-over goes once through the stock; a Vegas
            // stock out of passes has no move left either.
            if (deals == 0 || note > deals || stock.getCardCount() == 0 && !Game.instance.getRules().canRecycle())
            {
                if (noValidDlg)
                {
                    canNote = false;
                    MsgFacade.sendMsg(MsgDefine.MsgID.ShowNoValidDlg, null);
                }
                return;
            }
            from = stock.getCardCount() > 0 ? stock : waste;
            to = from == stock ? waste : stock;
            idx = from.getCardCount() - 1;
        }
        Card card = from.getAllCards()[idx];
        if (promptCard == null)
        {
            promptCard = Game.instance.getCard();
            // The hint must not catch the taps meant for the cards below it.
            promptCard.setAcceptRaycast(false);
        }
        promptCard.gameObject.SetActive(true);
        promptCard.init(card.getValue(), card.getSuit());
        promptCard.setHidden(card.getHidden());
        promptCard.getTrans().SetParent(transform);
        fromPos = card.getTrans().position;
        toPos = to.getTrans().TransformPoint(to.getNextCardPos());
        promptCard.getTrans().position = fromPos;
        flyTime = 0f;
    }

    public void stopAutoPrompt()
    {
        ResetMovePrompt();
    }

    public void ResetMovePrompt()
    {
        flyTime = FLY_TIME;
        if (promptCard != null)
        {
            promptCard.gameObject.SetActive(false);
        }
    }

    public void AddNote()
    {
        note++;
    }

    public void ResetNote()
    {
        note = 0;
    }

    public void ReduceNote()
    {
        note = Mathf.Max(note - 1, 0);
    }

    public void SetCanNote()
    {
        canNote = true;
    }

    public void changeCardBack(Sprite back)
    {
        if (promptCard != null)
        {
            promptCard.changeBackImg(back);
        }
    }

    public void changeCardFace(Sprite face, Sprite club, Sprite diamond, Sprite spade, Sprite heart, Color black, Color red)
    {
        if (promptCard != null)
        {
            promptCard.changeFaceImg(face, club, diamond, spade, heart, black, red);
        }
    }
}
