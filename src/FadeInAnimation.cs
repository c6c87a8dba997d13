/*
 * Fades a UI element in by tweening its CanvasGroup alpha from 0 to 1 over duration seconds,
 * ignoring timescale. Awake finds the CanvasGroup or adds one.
 */
using UnityEngine;

public class FadeInAnimation : MonoBehaviour {

	public CanvasGroup group;

	public float duration = 0.2f;

	void Awake()
	{
		group = GetComponent<CanvasGroup>();
		if (group == null) {
			group = gameObject.AddComponent<CanvasGroup>();
		}
	}

	public void OnEnter()
	{
		iTween.ValueTo (gameObject,iTween.Hash ("from" ,0f ,"to" ,1f,"time" ,duration ,"ignoretimescale",true,
		           "onupdate" ,"SetAlpha" ,"onupdatetarget" ,gameObject));
	}

	/// <summary>
	/// iTween calls this on each update with the current value boxed as an object.
	/// </summary>
	void SetAlpha(object obj)
	{
		group.alpha = (float)obj;
	}

	public void SetAlpha(float alpha)
	{
		group.alpha = alpha;
	}
	public void OnExit()
	{

	}

}
