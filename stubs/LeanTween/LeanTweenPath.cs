// Stand-in for LeanTween's paths: LeanTweenPath (a scene component whose child nodes lay out a
// curve) and LTBezierPath (points along cubic Bezier curves, four points per curve). The scene is
// not here, so a path placed without nodes gets a nominal straight one, 18 units long, running left.
using System;
using UnityEngine;

public class LeanTweenPath : MonoBehaviour
{
	public Transform[] pts;

	private Transform[] nodes()
	{
		// Fewer than one curve's four nodes: the scene's blank stand-in, not a layout.
		if (pts == null || pts.Length < 4)
		{
			pts = new Transform[4];
			for (int i = 0; i < pts.Length; i++)
			{
				pts[i] = new GameObject("node" + i).transform;
				pts[i].SetParent(transform, false);
				pts[i].localPosition = new Vector3(-6f * i, 0f, 0f);
			}
		}
		return pts;
	}

	/// The nodes' world positions.
	public Vector3[] vec3
	{
		get { return Array.ConvertAll(nodes(), n => n.position); }
	}

	public void reverse()
	{
		Array.Reverse(nodes());
	}

	public Transform getLastNode()
	{
		Transform[] lNodes = nodes();
		return lNodes[lNodes.Length - 1];
	}
}

public class LTBezierPath
{
	private readonly Vector3[] mPts;

	public LTBezierPath(Vector3[] pPts)
	{
		mPts = pPts;
	}

	/// The point at pRatio (0..1) of the way, each curve taking an equal share.
	public Vector3 point(float pRatio)
	{
		int lCurves = Math.Max(1, mPts.Length / 4);
		float lT = Math.Clamp(pRatio, 0f, 1f) * lCurves;
		int lCurve = Math.Min((int)lT, lCurves - 1);
		float u = lT - lCurve, v = 1f - u;
		int i = lCurve * 4;
		return mPts[i] * (v * v * v) + mPts[i + 1] * (3f * v * v * u) + mPts[i + 2] * (3f * v * u * u) + mPts[i + 3] * (u * u * u);
	}
}
