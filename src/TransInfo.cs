/*
 * Pairs a local 2D position with Euler angles for one animated card.
 */
using UnityEngine;

public class TransInfo
{
	public Vector2 localposition;

	public Vector3 localeuler;

	public TransInfo(Vector2 pos, Vector3 euler)
	{
		localposition = pos;
		localeuler = euler;
	}
}
