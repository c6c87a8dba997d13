using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The run the player holds and the layer it flies on. The held cards stay listed in their
/// anchor until a move commits, so undo and saving never see them missing.
/// </summary>
public class MoveCard : MonoBehaviour
{
    // The grab effect: a scene object in this layer, shown under the held run.
    public GameObject effect;

    private CardAnchor anchor;
    private List<Card> cards = new List<Card>();

    public Transform getTrans()
    {
        return transform;
    }

    public RectTransform getRTrans()
    {
        return GetComponent<RectTransform>();
    }

    public void setAnchor(CardAnchor cardAnchor)
    {
        anchor = cardAnchor;
    }

    public CardAnchor getCardAnchor()
    {
        return anchor;
    }

    public void addCard(Card card)
    {
        cards.Add(card);
    }

    /// <summary>
    /// Holds the card at idx and every card above it.
    /// </summary>
    public void initFromAnchor(CardAnchor cardAnchor, int idx)
    {
        setAnchor(cardAnchor);
        List<Card> all = cardAnchor.getAllCards();
        for (int i = idx; i < all.Count; i++)
        {
            cards.Add(all[i]);
        }
    }

    public int getCardCount()
    {
        return cards.Count;
    }

    public List<Card> getCards()
    {
        return cards;
    }

    public void begainMove()
    {
        foreach (Card card in cards)
        {
            // initPos stays anchor-local, as Game's drag offset is added to it; the card keeps its
            // place on screen until the first drag.
            Vector2 pos = card.getInitPos();
            Vector2 here = transform.InverseTransformPoint(card.getTrans().position);
            card.setParent(transform);
            card.setPos(pos);
            card.movePos(here - pos);
        }
    }

    public void movePos(Vector2 deltaPos)
    {
        foreach (Card card in cards)
        {
            card.movePos(deltaPos);
        }
    }

    /// <summary>
    /// Sends the held cards back to their spots but keeps holding them, for a tap to use.
    /// </summary>
    public void unPack()
    {
        foreach (Card card in cards)
        {
            card.setPos(card.getInitPos(), null);
        }
    }

    public void release()
    {
        unPack();
        clear();
    }

    public void shakeCard()
    {
        unPack();
        foreach (Card card in cards)
        {
            card.Bound();
        }
        clear();
    }

    public void clear()
    {
        cards.Clear();
        anchor = null;
    }

    /// <summary>
    /// Shows the grab effect at the held run, as the layer's first child so that the held cards,
    /// which join the layer when the drag begins, are drawn over it.
    /// </summary>
    public void setEffectPos()
    {
        effect.transform.SetAsFirstSibling();
        effect.transform.position = cards[0].getTrans().position;
        effect.SetActive(true);
    }

    public void hideEffect()
    {
        effect.SetActive(false);
    }
}
