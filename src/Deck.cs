using UnityEngine;

/// <summary>
/// The 52 cards, made once and reused by every deal; they are also Game.cards.
/// </summary>
public class Deck
{
    public class CardData
    {
        public int value;
        public int suit;

        public CardData()
        {
        }

        public CardData(int value, int suit)
        {
            this.value = value;
            this.suit = suit;
        }
    }

    private Card[] cards;

    public Deck()
    {
        Game game = Game.instance;
        if (game.cards == null || game.cards.Length != 52)
        {
            // Card s * 13 + v - 1 is value v of suit s, so getCard finds a card without a search.
            game.cards = new Card[52];
            for (int i = 0; i < 52; i++)
            {
                game.cards[i] = game.getCard();
                game.cards[i].init(i % 13 + 1, i / 13);
            }
        }
        cards = game.cards;
    }

    public Card getCard(int value, int suit)
    {
        return cards[suit * 13 + value - 1];
    }

    /// <summary>
    /// Takes every card back to the deal position face down, ready to be dealt again.
    /// </summary>
    public void reset()
    {
        foreach (Card card in cards)
        {
            card.reset();
        }
    }

    public void ChangeCardBack(Sprite back)
    {
        foreach (Card card in cards)
        {
            card.changeBackImg(back);
        }
    }

    public void ChangeCardFace(Sprite face, Sprite club, Sprite diamond, Sprite spade, Sprite heart, Color black, Color red)
    {
        foreach (Card card in cards)
        {
            card.changeFaceImg(face, club, diamond, spade, heart, black, red);
        }
    }
}
