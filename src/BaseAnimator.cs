/*
 * Base for the card animators, with empty start and per-frame hooks. The default end hook sends
 * each card back to its suit's sink pile and reports each completion through AddCount.
 */
using UnityEngine;

public class BaseAnimator
{
	public TransInfo[] transInfoLists;

	public virtual void OnStart(AnimatorCtrl ctrl)
	{
	}

	public virtual void OnAnimator(AnimatorCtrl ctrl)
	{
	}

	public virtual void OnEnd(AnimatorCtrl ctrl)
	{
		for (int i = 0; i < ctrl.length; i++)
		{
			int suit = ctrl.cards[i].getSuit();
			// i % 13 is the card's slot within its suit, matching the suit * 13 + j layout of
			// InitCards.
			ctrl.cards[i].setPos(Game.instance.solitaireCardAnchors[ctrl.suits[suit]], Vector2.zero, i % 13, ctrl.AddCount, 0);
			ctrl.cards[i].transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		}
	}
}
