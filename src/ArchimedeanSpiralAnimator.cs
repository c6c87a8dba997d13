/*
 * Moves each card along an Archimedean spiral, with start times staggered by deltaTime. It signals
 * End once the last card has run for half the duration. Its settings are copied from
 * AnimationTester at construction.
 */
using System;
using UnityEngine;

public class ArchimedeanSpiralAnimator : BaseAnimator
{
	private const float PI = (float)Math.PI;

	private int count;

	public float radius;

	private float[] startTimes;

	private float clampTime;

	private float clamp;

	private bool start;

	public WrapMode wrapmode = WrapMode.Once;

	public int time = 5;

	public float deltaTime = 0.5f;

	public AnimationCurve curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	public ArchimedeanSpiralAnimator(int count)
	{
		this.count = count;
		Init();
	}

	private void Init()
	{
		transInfoLists = new TransInfo[count];
		radius = AnimationTester._instance.radius3;
		startTimes = new float[count];
		clampTime = 0f;
		deltaTime = AnimationTester._instance.deltaTime;
		time = AnimationTester._instance.time;
		wrapmode = AnimationTester._instance.mode;
	}

	public override void OnStart(AnimatorCtrl ctrl)
	{
		for (int i = 0; i < count; i++)
		{
			transInfoLists[i] = new TransInfo(Vector2.zero, new Vector3(0f, 180f, 0f));
		}
		ctrl.SetCardsPos();
	}

	private void CalTransInfo(AnimatorCtrl ctrl)
	{
		for (int i = 0; i < count; i++)
		{
			if (Time.time > startTimes[i])
			{
				clamp = Clamp(i);
				ctrl.cards[i].transform.localPosition = ArchimedeanSpiral(clamp * time, curve.Evaluate(clamp) * radius);
			}
		}
	}

	/// <summary>
	/// The radius grows linearly with the turns: distance = scale * (1 + turns) at angle turns *
	/// 2π. For turns 0.25 and scale 10 the point is (0, 12.5).
	/// </summary>
	private Vector3 ArchimedeanSpiral(float turns, float scale)
	{
		Vector3 point = Vector3.zero;
		float distance = scale * (1f + turns);
		point.x = distance * Mathf.Cos(turns * 2f * PI);
		point.y = distance * Mathf.Sin(turns * 2f * PI);
		return point;
	}

	/// <summary>
	/// Returns normalised progress. With time 5 and 7.5 s elapsed, Once gives 1.5 (unclamped), Loop
	/// gives 0.5 and PingPong gives 0.5; other modes give 0.
	/// </summary>
	private float Clamp(int id)
	{
		float elapsed = Time.time - startTimes[id];
		float result = 0f;
		switch (wrapmode)
		{
		case WrapMode.Default:
		case WrapMode.Once:
			result = elapsed / time;
			break;
		case WrapMode.Loop:
			result = Mathf.Repeat(elapsed, time) / time;
			break;
		case WrapMode.PingPong:
			result = Mathf.PingPong(elapsed, time) / time;
			break;
		}
		return result;
	}

	public override void OnAnimator(AnimatorCtrl ctrl)
	{
		// The first frame only fixes the start times, so positions start updating on the next
		// frame.
		if (!start)
		{
			start = true;
			startTimes[0] = Time.time;
			for (int i = 1; i < count; i++)
			{
				startTimes[i] = startTimes[i - 1] + deltaTime;
			}
		}
		else
		{
			CalTransInfo(ctrl);
		}
		// Example: 52 cards with deltaTime 0.5 and time 5 end 25.5 + 2.5 = 28 s after the first
		// frame.
		if (Time.time > startTimes[count - 1] + time * 0.5f)
		{
			ctrl.SetState(AnimatorCtrl.State.End);
		}
	}
}
