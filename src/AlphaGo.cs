/*
 * Searches for a shuffled card order that a fixed greedy Klondike-style strategy can win, and
 * returns that order. getWinningSolitaire builds and shuffles the deck and deals it into thirteen
 * simulated piles. startGo then runs alphaGoAutoMove until the four sink piles each hold 13 cards
 * or the move limit is reached. After a failed attempt the same array is reshuffled and redealt,
 * up to the attempt limit. The simulation moves only card references between piles, so cardList
 * keeps the shuffled order that was dealt. All state lives in fields of the shared instance, so
 * each call overwrites the previous one's.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlphaGo
{
	/// <summary>
	/// A lightweight model of one pile. It uses a list as a stack with the top at the end, and a
	/// count that addCard, popCard and resetCardList keep equal to the list length. hiddenCount is
	/// the number of face-down cards at the bottom. The build settings decide which card may be
	/// placed on the pile, and the move settings decide which runs may be lifted off it.
	/// </summary>
	private class AlphaGoAnchor
	{
		public enum AlphaGoAnchorType
		{
			SeqSink,
			DealFrom,
			DealTo,
			Generic
		}

		public int cardCount;

		public int hiddenCount;

		/// <summary>
		/// With DealFrom or DealTo, canBuildCard refuses every card, so only the dealing code in
		/// alphaGoAutoMove fills stock and waste.
		/// </summary>
		private CardAnchor.AnchorType anchorType = CardAnchor.AnchorType.Generic;

		private List<Deck.CardData> cardList = new List<Deck.CardData>();

		private CardAnchor.SuitType buildSuit;

		private CardAnchor.SuitType moveSuit;

		private CardAnchor.SeqType buildSeq;

		private CardAnchor.SeqType moveSeq;

		private CardAnchor.StartSeq startSeq;

		public AlphaGoAnchor(CardAnchor.AnchorType anchorTp, CardAnchor.SuitType buildSuitType, CardAnchor.SuitType moveSuitType, CardAnchor.SeqType buildSeqType, CardAnchor.SeqType moveSeqType, CardAnchor.StartSeq startSeqType)
		{
			anchorType = anchorTp;
			buildSuit = buildSuitType;
			moveSuit = moveSuitType;
			buildSeq = buildSeqType;
			moveSeq = moveSeqType;
			startSeq = startSeqType;
		}

		public void addCard(Deck.CardData card)
		{
			cardCount++;
			cardList.Add(card);
		}

		public Deck.CardData popCard()
		{
			if (cardCount < 1)
			{
				return null;
			}
			// Pre-decrementing makes cardCount the index of the top card, which is then removed;
			// an empty pile returns null instead.
			Deck.CardData result = cardList[--cardCount];
			cardList.RemoveAt(cardCount);
			return result;
		}

		/// <summary>
		/// Stock and waste refuse all cards and SeqType.Any accepts all; an empty pile checks
		/// StartSeq; otherwise rank and then suit are compared with the top card. Example for a
		/// tableau pile (Dsc, RB): a top 7 of suit 0 accepts a 6 of suit 1, because 7 - 6 = 1 and
		/// |0 - 1| % 2 = 1.
		/// </summary>
		public bool canBuildCard(Deck.CardData card)
		{
			if (anchorType == CardAnchor.AnchorType.DealFrom || anchorType == CardAnchor.AnchorType.DealTo)
			{
				return false;
			}
			if (buildSeq == CardAnchor.SeqType.Any)
			{
				return true;
			}
			Deck.CardData topCard = null;
			if (cardCount > 0)
			{
				topCard = cardList[cardCount - 1];
			}
			if (topCard == null)
			{
				if (startSeq == CardAnchor.StartSeq.King)
				{
					return card.value == Card.KING;
				}
				if (startSeq == CardAnchor.StartSeq.Ace)
				{
					return card.value == Card.ACE;
				}
				return true;
			}
			int value = card.value;
			int suit = card.suit;
			int topValue = topCard.value;
			int topSuit = topCard.suit;
			switch (buildSeq)
			{
			case CardAnchor.SeqType.Asc:
				if (value - topValue != 1)
				{
					return false;
				}
				break;
			case CardAnchor.SeqType.Dsc:
				if (topValue - value != 1)
				{
					return false;
				}
				break;
			case CardAnchor.SeqType.Seq:
				if (Mathf.Abs(topValue - value) != 1)
				{
					return false;
				}
				break;
			}
			switch (buildSuit)
			{
			case CardAnchor.SuitType.Diff:
				if (topSuit == suit)
				{
					return false;
				}
				break;
			case CardAnchor.SuitType.RB:
				// Suits whose indices differ by an odd number count as opposite colours, so with
				// suits 0 to 3 the pairs 0/1, 0/3, 1/2 and 2/3 pass.
				if (Mathf.Abs(topSuit - suit) % 2 == 0)
				{
					return false;
				}
				break;
			case CardAnchor.SuitType.SameColor:
				if (Mathf.Abs(topSuit - suit) % 2 != 0)
				{
					return false;
				}
				break;
			case CardAnchor.SuitType.SameSuit:
				if (topSuit != suit)
				{
					return false;
				}
				break;
			}
			return true;
		}

		public void setHiddenCount(int count)
		{
			hiddenCount = count;
		}

		/// <summary>
		/// Copies cards from startIdx to the top, bottom first, without removing them. A start at
		/// or past the top yields null, and a negative start is clamped to 0, which is how a
		/// three-card deal from a pile of two takes both.
		/// </summary>
		public Deck.CardData[] getCardStack(int startIdx)
		{
			if (startIdx >= cardCount)
			{
				return null;
			}
			if (startIdx < 0)
			{
				startIdx = 0;
			}
			Deck.CardData[] stack = new Deck.CardData[cardCount - startIdx];
			int i = startIdx;
			int dstIdx = 0;
			for (; i < cardCount; i++)
			{
				stack[dstIdx] = cardList[i];
				dstIdx++;
			}
			return stack;
		}

		public Deck.CardData getTopCard()
		{
			if (cardCount > 0)
			{
				return cardList[cardCount - 1];
			}
			return null;
		}

		/// <summary>
		/// Finds the lowest index of the run that can be lifted together. It starts at the top card
		/// and walks down while each adjacent pair meets moveSeq and moveSuit, never going below
		/// hiddenCount. An empty pile gives 0. Example: 5 cards with hiddenCount 2 scans indices 3
		/// and then 2, so the result lies between 2 and 4.
		/// </summary>
		public int getCanMovableMinIdx()
		{
			int minIdx = cardCount - 1;
			if (minIdx < 0)
			{
				minIdx = 0;
			}
			if (cardCount > 1)
			{
				bool matched = true;
				bool movable = true;
				for (int idx = cardCount - 2; idx >= hiddenCount; idx--)
				{
					matched = true;
					movable = true;
					switch (moveSeq)
					{
					case CardAnchor.SeqType.Any:
						matched = true;
						break;
					case CardAnchor.SeqType.Asc:
						matched = isSeqAsc(idx + 1, idx);
						break;
					case CardAnchor.SeqType.Dsc:
						matched = !isSeqAsc(idx + 1, idx);
						break;
					case CardAnchor.SeqType.Seq:
						matched = (isSeqAsc(idx + 1, idx) || isSeqAsc(idx, idx + 1));
						break;
					}
					// movable starts true and is cleared by either failing check; the sequence
					// result is saved here because matched is reused for the suit check.
					if (!matched)
					{
						movable = matched;
					}
					switch (moveSuit)
					{
					case CardAnchor.SuitType.Any:
						matched = true;
						break;
					case CardAnchor.SuitType.Diff:
						matched = !isSuitSame(idx + 1, idx);
						break;
					case CardAnchor.SuitType.RB:
						matched = isSuitRB(idx + 1, idx);
						break;
					case CardAnchor.SuitType.SameColor:
						matched = !isSuitRB(idx + 1, idx);
						break;
					case CardAnchor.SuitType.SameSuit:
						matched = isSuitSame(idx + 1, idx);
						break;
					}
					if (!matched)
					{
						movable = matched;
					}
					if (movable)
					{
						minIdx = idx;
						continue;
					}
					break;
				}
			}
			return minIdx;
		}

		public bool isSeqAsc(int nextCardIdx, int preCardIdx)
		{
			// Callers pass the indices in either order to test either direction, as the Seq case
			// does.
			return cardList[nextCardIdx].value == cardList[preCardIdx].value + 1;
		}

		public bool isSuitSame(int nextCardIdx, int preCardIdx)
		{
			return cardList[nextCardIdx].suit == cardList[preCardIdx].suit;
		}

		public bool isSuitDiff(int nextCardIdx, int preCardIdx)
		{
			return !isSuitSame(nextCardIdx, preCardIdx);
		}

		public bool isSuitRB(int nextCardIdx, int preCardIdx)
		{
			return !isSuitSame(nextCardIdx, preCardIdx) && Mathf.Abs(cardList[nextCardIdx].suit - cardList[preCardIdx].suit) % 2 != 0;
		}

		/// <summary>
		/// Returns the live list rather than a new one, so changes made through it bypass
		/// cardCount.
		/// </summary>
		public List<Deck.CardData> getAllCards()
		{
			return cardList;
		}

		/// <summary>
		/// Turns the top card face up only when every remaining card is hidden, that is, once all
		/// face-up cards above them have moved away. Example: a pile of 3 with hiddenCount 3 keeps
		/// 3 cards with hiddenCount 2.
		/// </summary>
		public bool unhideTopCard()
		{
			if (cardCount > 0 && hiddenCount > 0 && hiddenCount == cardCount)
			{
				hiddenCount--;
				return true;
			}
			return false;
		}

		public void resetCardList()
		{
			cardCount = 0;
			hiddenCount = 0;
			cardList.Clear();
		}
	}

	/// <summary>
	/// alphaGoAutoMove stops after its 251st move, because moveCount is incremented before the
	/// &lt;= comparison.
	/// </summary>
	private const int MOVE_STEP_MAX_COUNT = 250;

	private int goCount;

	private int canGoMaxCount;

	private int moveCount;

	/// <summary>
	/// Set only by alphaGoAutoMove on a win, and read by startGo to decide whether to retry.
	/// </summary>
	private bool moveComplete;

	/// <summary>
	/// Counts the cards not yet dealt from cardList. popCard lowers it without touching the array,
	/// and startGo restores it to cardList.Length before a new deal.
	/// </summary>
	private int cardCount;

	private Deck.CardData[] cardList;

	/// <summary>
	/// Index layout: 0 is the stock (DealFrom), 1 the waste (DealTo), 2 to 5 the four sinks and 6
	/// to 12 the seven tableau piles.
	/// </summary>
	private AlphaGoAnchor[] cardAnchors;

	private static AlphaGo _instance = null;

	public static AlphaGo instance()
	{
		if (_instance == null)
		{
			_instance = new AlphaGo();
		}
		return _instance;
	}

	public Deck.CardData[] getWinningSolitaire(int decks, int maxCount)
	{
		return getWinningSolitaire(decks, 4, maxCount);
	}

	/// <summary>
	/// Fewer suits are made up with more decks, so each requested deck still gives 52 cards: decks
	/// 1 with suits 2 becomes 2 decks of 26 cards. On success the returned array is the order whose
	/// deal won; after the attempt limit it is the last order tried.
	/// </summary>
	public Deck.CardData[] getWinningSolitaire(int decks, int suits, int maxCount)
	{
		if (suits == 2)
		{
			decks *= 2;
		}
		else if (suits == 1)
		{
			decks *= 4;
		}
		canGoMaxCount = maxCount;
		init(decks, suits);
		goCount = 0;
		startGo();
		return cardList;
	}

	/// <summary>
	/// Fills cardList rank by rank with four suits per rank, and does not shuffle, create piles or
	/// deal.
	/// </summary>
	private void TestInit(int decks, int suits)
	{
		cardCount = decks * 13 * suits;
		cardList = new Deck.CardData[cardCount];
		for (int i = 0; i < decks; i++)
		{
			for (int j = 0; j < 13; j++)
			{
				for (int k = 0; k < 4; k++)
				{
					cardList[i * suits * 13 + suits * j + k] = new Deck.CardData(j + 1, k);
				}
			}
		}
	}

	/// <summary>
	/// Cards are laid out deck by deck, suit by suit, ranks 1 to 13; the shuffle randomises this
	/// before the piles are built and the first deal is made.
	/// </summary>
	private void init(int decks, int suits)
	{
		cardCount = decks * 13 * suits;
		cardList = new Deck.CardData[cardCount];
		for (int i = 0; i < decks; i++)
		{
			for (int j = 0; j < suits; j++)
			{
				for (int k = 0; k < 13; k++)
				{
					cardList[i * suits * 13 + j * 13 + k] = new Deck.CardData(k + 1, j);
				}
			}
		}
		shuffle();
		cardAnchors = new AlphaGoAnchor[13];
		cardAnchors[0] = new AlphaGoAnchor(CardAnchor.AnchorType.DealFrom, CardAnchor.SuitType.Any, CardAnchor.SuitType.Any, CardAnchor.SeqType.Any, CardAnchor.SeqType.Any, CardAnchor.StartSeq.Any);
		cardAnchors[1] = new AlphaGoAnchor(CardAnchor.AnchorType.DealTo, CardAnchor.SuitType.Any, CardAnchor.SuitType.Any, CardAnchor.SeqType.Any, CardAnchor.SeqType.Any, CardAnchor.StartSeq.Any);
		for (int l = 0; l < 4; l++)
		{
			cardAnchors[l + 2] = new AlphaGoAnchor(CardAnchor.AnchorType.SeqSink, CardAnchor.SuitType.SameSuit, CardAnchor.SuitType.SameSuit, CardAnchor.SeqType.Asc, CardAnchor.SeqType.Asc, CardAnchor.StartSeq.Ace);
		}
		for (int m = 0; m < 7; m++)
		{
			cardAnchors[m + 6] = new AlphaGoAnchor(CardAnchor.AnchorType.Generic, CardAnchor.SuitType.RB, CardAnchor.SuitType.RB, CardAnchor.SeqType.Dsc, CardAnchor.SeqType.Dsc, CardAnchor.StartSeq.King);
		}
		dealCard();
	}

	private void shuffle()
	{
		int last = cardCount - 1;
		int swapIdx = 0;
		Deck.CardData temp = null;
		// Random.Range with ints excludes the upper bound, so last + 1 lets a card stay where it
		// is and every order is equally likely.
		while (last > 0)
		{
			swapIdx = Random.Range(0, last + 1);
			temp = cardList[swapIdx];
			cardList[swapIdx] = cardList[last];
			cardList[last] = temp;
			last--;
		}
	}

	/// <summary>
	/// Takes cards from the end of the array and leaves the array intact, so it can be reshuffled
	/// and dealt again.
	/// </summary>
	private Deck.CardData popCard()
	{
		if (cardCount > 0)
		{
			return cardList[--cardCount];
		}
		return null;
	}

	private bool isEmpty()
	{
		return cardCount < 1;
	}

	/// <summary>
	/// Deals row by row: in row j every tableau pile k with j &lt;= k gets a card. Pile k ends with
	/// k + 1 cards and hiddenCount k, so only its top card is face up. The tableau takes 28 cards,
	/// and the rest go to the stock in pop order.
	/// </summary>
	private void dealCard()
	{
		AlphaGoAnchor anchor = null;
		for (int i = 0; i < 13; i++)
		{
			cardAnchors[i].resetCardList();
		}
		for (int j = 0; j <= 6; j++)
		{
			for (int k = 0; k < 7; k++)
			{
				anchor = cardAnchors[k + 6];
				if (j <= k)
				{
					anchor.addCard(popCard());
				}
				if (j == k)
				{
					anchor.setHiddenCount(k);
				}
			}
		}
		anchor = cardAnchors[0];
		while (!isEmpty())
		{
			anchor.addCard(popCard());
		}
	}

	/// <summary>
	/// A recursive retry loop: each attempt resets the move counter and plays, and if it did not
	/// win it restores cardCount, reshuffles and redeals. The limit is checked before goCount
	/// rises, so maxCount 0 allows one attempt and maxCount n allows n + 1.
	/// </summary>
	private void startGo()
	{
		if (goCount > canGoMaxCount)
		{
			Debug.LogError("I'm so sorry, I was do my best... at goCount: " + goCount + ", moveCount: " + moveCount);
			return;
		}
		goCount++;
		moveCount = 0;
		moveComplete = false;
		alphaGoAutoMove();
		if (!moveComplete)
		{
			cardCount = cardList.Length;
			shuffle();
			dealCard();
			startGo();
		}
	}

	/// <summary>
	/// Makes one move by fixed priority, then recurses until a win or the move limit. The order is:
	/// tableau top to a sink, waste top to a sink, tableau run to another tableau, then waste top
	/// to a tableau. Failing all of these it deals from the stock, or turns the waste back into the
	/// stock if the stock is empty. Only the first candidate found is used.
	/// </summary>
	public void alphaGoAutoMove()
	{
		Deck.CardData[] moveCards = null;
		AlphaGoAnchor fromAnchor = null;
		AlphaGoAnchor toAnchor = null;
		// The index in the source pile where the moved stack begins.
		int moveIdx = 13;
		AlphaGoAnchor srcAnchor = null;
		Deck.CardData card = null;
		AlphaGoAnchor dstAnchor = null;
		bool found = false;
		for (int i = 0; i < 7; i++)
		{
			srcAnchor = cardAnchors[i + 6];
			card = srcAnchor.getTopCard();
			if (card == null)
			{
				continue;
			}
			for (int j = 0; j < 4; j++)
			{
				dstAnchor = cardAnchors[j + 2];
				if (dstAnchor.canBuildCard(card))
				{
					found = true;
					moveIdx = srcAnchor.cardCount - 1;
					fromAnchor = srcAnchor;
					toAnchor = dstAnchor;
					break;
				}
			}
			if (found)
			{
				break;
			}
		}
		if (!found)
		{
			srcAnchor = cardAnchors[1];
			card = srcAnchor.getTopCard();
			if (card != null)
			{
				for (int k = 0; k < 4; k++)
				{
					dstAnchor = cardAnchors[k + 2];
					if (dstAnchor.canBuildCard(card))
					{
						found = true;
						moveIdx = srcAnchor.cardCount - 1;
						fromAnchor = srcAnchor;
						toAnchor = dstAnchor;
						break;
					}
				}
			}
		}
		if (!found)
		{
			int minIdx = 13;
			int cardTotal = 0;
			List<Deck.CardData> cards = null;
			for (int l = 0; l < 7; l++)
			{
				srcAnchor = cardAnchors[l + 6];
				// Candidates start at each pile's lowest movable card, so whole runs are tried
				// before partial ones.
				minIdx = srcAnchor.getCanMovableMinIdx();
				cardTotal = srcAnchor.cardCount;
				cards = srcAnchor.getAllCards();
				for (int m = minIdx; m < cardTotal; m++)
				{
					card = cards[m];
					if (card == null)
					{
						continue;
					}
					for (int n = 0; n < 7; n++)
					{
						if (n == l)
						{
							continue;
						}
						dstAnchor = cardAnchors[n + 6];
						if (dstAnchor.canBuildCard(card))
						{
							// A whole run is moved unless it starts at the bottom of its pile and
							// the target is empty, since that would only shift a column to another
							// empty space.
							if (m == minIdx)
							{
								if (m != 0 || (m == 0 && dstAnchor.cardCount > 0))
								{
									found = true;
								}
							}
							else
							{
								// Splitting a run is only accepted when the card it uncovers, at
								// index m - 1, can then go to a sink.
								for (int sinkIdx = 0; sinkIdx < 4; sinkIdx++)
								{
									if (cardAnchors[sinkIdx + 2].canBuildCard(cards[m - 1]))
									{
										found = true;
										break;
									}
								}
							}
							if (found)
							{
								moveIdx = m;
								fromAnchor = srcAnchor;
								toAnchor = dstAnchor;
								break;
							}
						}
					}
					if (found)
					{
						break;
					}
				}
				if (found)
				{
					break;
				}
			}
		}
		if (!found)
		{
			srcAnchor = cardAnchors[1];
			card = srcAnchor.getTopCard();
			if (card != null)
			{
				for (int tableauIdx = 0; tableauIdx < 7; tableauIdx++)
				{
					dstAnchor = cardAnchors[tableauIdx + 6];
					if (dstAnchor.canBuildCard(card))
					{
						found = true;
						moveIdx = srcAnchor.cardCount - 1;
						fromAnchor = srcAnchor;
						toAnchor = dstAnchor;
						break;
					}
				}
			}
		}
		bool recycle = false;
		if (found)
		{
			if (fromAnchor != null)
			{
				moveCards = fromAnchor.getCardStack(moveIdx);
			}
		}
		else
		{
			srcAnchor = cardAnchors[0];
			int dealFromCount = srcAnchor.cardCount;
			if (dealFromCount > 0)
			{
				fromAnchor = srcAnchor;
				toAnchor = cardAnchors[1];
				// Takes three cards when LocalDB.solitaireDeal3 is set and one otherwise; with
				// fewer than three left, the negative start clamps to 0 and all remaining cards
				// move.
				moveCards = srcAnchor.getCardStack(dealFromCount - (LocalDB.solitaireDeal3 ? 3 : 1));
			}
			else
			{
				srcAnchor = cardAnchors[1];
				int dealToCount = srcAnchor.cardCount;
				if (dealToCount > 0)
				{
					recycle = true;
					fromAnchor = srcAnchor;
					toAnchor = cardAnchors[0];
				}
			}
		}
		if (moveCards != null)
		{
			int stackCount = moveCards.Length;
			// Pops from the source top while adding moveCards bottom first, so the stack keeps its
			// order on the destination; the popped values are not needed because moveCards holds
			// the same cards.
			for (int i = 0; i < stackCount; i++)
			{
				fromAnchor.popCard();
				toAnchor.addCard(moveCards[i]);
			}
			fromAnchor.unhideTopCard();
		}
		else if (recycle)
		{
			// Popping one card at a time reverses the waste, so its bottom card becomes the
			// stock's top and is dealt first again.
			while (fromAnchor.cardCount > 0)
			{
				toAnchor.addCard(fromAnchor.popCard());
			}
		}
		// The counter rises even when nothing could move, so a stuck position still ends the
		// attempt at the limit.
		moveCount++;
		if (isWinning())
		{
			moveComplete = true;
		}
		else if (moveCount <= MOVE_STEP_MAX_COUNT)
		{
			alphaGoAutoMove();
		}
	}

	/// <summary>
	/// The game is won when each of the four sinks holds at least 13 cards.
	/// </summary>
	private bool isWinning()
	{
		for (int i = 0; i < 4; i++)
		{
			if (cardAnchors[i + 2].cardCount < 13)
			{
				return false;
			}
		}
		return true;
	}
}
