/*
 * Runs one card animation at a time as a state machine. Create gathers the cards of the four sink
 * piles, builds the animator and enters Start, where the animator places the cards through
 * SetCardsPos. AddCount is the per-card completion callback; once every card has reported, Start
 * advances to Running and End advances to Finish. In Running a coroutine drives the animator every
 * frame until it sets End, whose default handler returns the cards to their sinks. Finish invokes
 * the callback and clears all state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimatorCtrl : MonoBehaviour
{
	public enum Type
	{
		Circle,
		FourCircle,
		ArchimedeanSpiralAnimator,
		None
	}

	public enum State
	{
		None,
		Start,
		Running,
		End,
		Finish
	}

	private static AnimatorCtrl _instance;

	[HideInInspector]
	public State curState;

	[HideInInspector]
	public BaseAnimator curAnimator;

	[HideInInspector]
	public Card[] cards;

	[HideInInspector]
	public CardAnchor parent;

	[HideInInspector]
	public int length;

	private int count;

	[HideInInspector]
	public int[] suits;

	private Action onFinish;

	/// <summary>
	/// Finds an existing component in the scene, or creates a GameObject carrying one.
	/// </summary>
	public static AnimatorCtrl Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (AnimatorCtrl)UnityEngine.Object.FindObjectOfType(typeof(AnimatorCtrl));
				if (_instance == null)
				{
					_instance = new GameObject("AnimatorCtrl").AddComponent<AnimatorCtrl>();
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// The contents of args depend on the type: sub-type, count and centre or centres for Circle
	/// and FourCircle, and only a count for the spiral. A wrongly typed argument throws when cast.
	/// </summary>
	public void Create(Type type, CardAnchor anchor, CardAnchor[] anchors, Action finish, params object[] args)
	{
		parent = anchor;
		InitCards(anchors, 2, 4);
		onFinish = finish;
		switch (type)
		{
		case Type.Circle:
			curAnimator = new CircleAnimator((CircleAnimator.Type)args[0], (int)args[1], (Vector2)args[2]);
			break;
		case Type.FourCircle:
			curAnimator = new FourCircleAnimator((FourCircleAnimator.Type)args[0], (int)args[1], (Vector2[])args[2]);
			break;
		case Type.ArchimedeanSpiralAnimator:
			curAnimator = new ArchimedeanSpiralAnimator((int)args[0]);
			break;
		}
		SetState(State.Start);
	}

	/// <summary>
	/// Each pile is indexed by the suit of its first card: a pile at anchor 3 holding suit 2 sets
	/// suits[2] = 3 and fills cards from index 26. Each anchor must be non-empty, and its suit must
	/// be below anchorCount.
	/// </summary>
	public void InitCards(CardAnchor[] anchors, int start, int anchorCount)
	{
		suits = new int[anchorCount];
		cards = new Card[anchorCount * 13];
		for (int i = 0; i < anchorCount; i++)
		{
			CardAnchor cardAnchor = anchors[i + start];
			List<Card> allCards = cardAnchor.getAllCards();
			int suit = allCards[0].getSuit();
			suits[suit] = i + start;
			for (int j = 0; j < allCards.Count; j++)
			{
				cards[suit * 13 + j] = allCards[j];
			}
		}
	}

	public void SetCardsPos()
	{
		if (curAnimator == null)
		{
			curState = State.None;
			return;
		}
		length = cards.Length;
		count = 0;
		for (int i = 0; i < length; i++)
		{
			parent.addCard(cards[i], AddCount, 0);
			cards[i].transform.localEulerAngles = curAnimator.transInfoLists[i].localeuler;
		}
	}

	public TransInfo GetTransInfo(int id)
	{
		return curAnimator.transInfoLists[id];
	}

	/// <summary>
	/// The check triggers once per full batch of reports, and count is reset so the next batch
	/// starts at zero.
	/// </summary>
	public void AddCount()
	{
		count++;
		if (count >= length)
		{
			if (curState == State.Start)
			{
				SetState(State.Running);
			}
			if (curState == State.End)
			{
				SetState(State.Finish);
			}
			count = 0;
		}
	}

	public void SetState(State newState)
	{
		if (curAnimator == null)
		{
			curState = State.None;
			return;
		}
		// Re-entering the current state is ignored, so each state's handler runs once per entry.
		if (curState == newState)
		{
			return;
		}
		curState = newState;
		switch (curState)
		{
		case State.Start:
			curAnimator.OnStart(this);
			break;
		case State.Running:
			Animator();
			break;
		case State.End:
			curAnimator.OnEnd(this);
			break;
		case State.Finish:
			Finish();
			break;
		}
	}

	private void Finish()
	{
		if (curAnimator == null)
		{
			curState = State.None;
			return;
		}
		// The callback runs before the fields are cleared, so it can still read the animator's
		// state.
		if (onFinish != null)
		{
			onFinish();
		}
		curAnimator = null;
		curState = State.None;
		parent.reset();
		cards = null;
		length = 0;
		onFinish = null;
	}

	private void Animator()
	{
		if (curAnimator == null)
		{
			curState = State.None;
		}
		else
		{
			StartCoroutine(OnAnimator());
		}
	}

	private IEnumerator OnAnimator()
	{
		// Ends on its own once the state leaves Running.
		while (curState == State.Running)
		{
			curAnimator.OnAnimator(this);
			yield return null;
		}
	}
}
