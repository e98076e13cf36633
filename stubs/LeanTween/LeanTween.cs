// Stand-in for the LeanTween tweening library (LeanTween, LTDescr, LeanTweenType): each tween moves
// its value or its object's transform from where it is when the tween starts (after its delay) to the
// target over the frame loop, in game time (or real time with setIgnoreTimeScale), calling onStart,
// onUpdate and onComplete. A hidden runner object, made on first use, drives them from its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each tween is an LTDescr whose setup closures read the start value through mInit when it starts
/// and write the eased ratio back through mApply each frame; the runner's Update ticks every tween
/// and drops those that report done. Cancelling only marks a tween done, so the runner removes it
/// on its next frame and its onComplete never runs. The enum offers seven curves, far fewer than
/// the library's LeanTweenType.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeInQuad,
	easeInOutQuad,
	easeInOutCubic,
	easeInCirc,
	easeOutSine,
	easeOutCubic,
}

public class LTDescr
{
	public int id;
	internal GameObject mTarget;
	internal float mTime, mDelay, mPassed, mFrom, mTo = 1f;
	internal bool mIgnoreTimeScale, mStarted, mDone;
	internal LeanTweenType mEase = LeanTweenType.linear;
	internal Action mInit;
	internal Action<float> mApply;
	internal Func<Vector2> mVector;
	private Action<float> mOnUpdate;
	private Action<Vector2> mOnUpdateVector2;
	private Action mOnComplete, mOnStart;

	public LTDescr setOnUpdate(Action<float> pOnUpdate) { mOnUpdate = pOnUpdate; return this; }
	public LTDescr setOnUpdate(Action<Vector2> pOnUpdate) { mOnUpdateVector2 = pOnUpdate; return this; }
	public LTDescr setOnComplete(Action pOnComplete) { mOnComplete = pOnComplete; return this; }
	public LTDescr setOnStart(Action pOnStart) { mOnStart = pOnStart; return this; }
	public LTDescr setEase(LeanTweenType pEase) { mEase = pEase; return this; }
	public LTDescr setDelay(float pDelay) { mDelay = pDelay; return this; }
	public LTDescr setIgnoreTimeScale(bool pValue) { mIgnoreTimeScale = pValue; return this; }

	/// One frame; true once the tween has ended (completed, cancelled or its object destroyed).
	internal bool update()
	{
		if (mDone || (!ReferenceEquals(mTarget, null) && mTarget == null))
		{
			return true;
		}
		float lDelta = mIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (mDelay > 0f)
		{
			mDelay -= lDelta;
			if (mDelay > 0f)
			{
				return false;
			}
			lDelta = -mDelay;
		}
		if (!mStarted)
		{
			mStarted = true;
			mOnStart?.Invoke();
			mInit?.Invoke();
		}
		mPassed += lDelta;
		float lRatio = mTime > 0f ? Math.Min(1f, mPassed / mTime) : 1f;
		float lValue = ease(mEase, lRatio);
		mApply?.Invoke(lValue);
		mOnUpdate?.Invoke(mFrom + (mTo - mFrom) * lValue);
		if (mOnUpdateVector2 != null && mVector != null)
		{
			mOnUpdateVector2(mVector());
		}
		if (lRatio >= 1f && !mDone)
		{
			mDone = true;
			mOnComplete?.Invoke();
		}
		return mDone;
	}

	private static float ease(LeanTweenType pType, float t)
	{
		switch (pType)
		{
			case LeanTweenType.easeInQuad: return t * t;
			case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - (-2f * t + 2f) * (-2f * t + 2f) / 2f;
			case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - (float)Math.Pow(-2f * t + 2f, 3) / 2f;
			case LeanTweenType.easeInCirc: return 1f - (float)Math.Sqrt(1f - t * t);
			case LeanTweenType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case LeanTweenType.easeOutCubic: return 1f - (float)Math.Pow(1f - t, 3);
			default: return t;
		}
	}
}

public static class LeanTween
{
	private static readonly List<LTDescr> sTweens = new List<LTDescr>();
	private static LeanTweenRunner sRunner;
	private static int sNextId;

	internal class LeanTweenRunner : MonoBehaviour
	{
		void Update()
		{
			foreach (LTDescr lTween in sTweens.ToArray())
			{
				if (lTween.update())
				{
					sTweens.Remove(lTween);
				}
			}
		}
	}

	private static LTDescr add(GameObject pTarget, float pTime, Action<LTDescr> pSetUp)
	{
		if (sRunner == null)
		{
			sTweens.Clear();
			GameObject lGo = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(lGo);
			sRunner = lGo.AddComponent<LeanTweenRunner>();
		}
		LTDescr lTween = new LTDescr { id = ++sNextId, mTarget = pTarget, mTime = pTime };
		pSetUp?.Invoke(lTween);
		sTweens.Add(lTween);
		return lTween;
	}

	public static LTDescr value(float pFrom, float pTo, float pTime)
	{
		return value(null, pFrom, pTo, pTime);
	}

	public static LTDescr value(GameObject pTarget, float pFrom, float pTo, float pTime)
	{
		return add(pTarget, pTime, t =>
		{
			t.mFrom = pFrom;
			t.mTo = pTo;
		});
	}

	/// Moves the world position; pTo is read every frame, so the tween follows a moving target.
	private static LTDescr moveTo(GameObject pTarget, Func<Vector3> pTo, float pTime)
	{
		return add(pTarget, pTime, t =>
		{
			Vector3 lFrom = Vector3.zero;
			t.mInit = () => lFrom = pTarget.transform.position;
			t.mApply = r => pTarget.transform.position = lFrom + (pTo() - lFrom) * r;
			t.mVector = () => pTarget.transform.position;
		});
	}

	public static LTDescr move(GameObject pTarget, Vector3 pTo, float pTime)
	{
		return moveTo(pTarget, () => pTo, pTime);
	}

	public static LTDescr move(GameObject pTarget, Transform pTo, float pTime)
	{
		return moveTo(pTarget, () => pTo.position, pTime);
	}

	public static LTDescr moveX(GameObject pTarget, float pTo, float pTime)
	{
		return moveTo(pTarget, () => new Vector3(pTo, pTarget.transform.position.y, pTarget.transform.position.z), pTime);
	}

	public static LTDescr moveY(GameObject pTarget, float pTo, float pTime)
	{
		return moveTo(pTarget, () => new Vector3(pTarget.transform.position.x, pTo, pTarget.transform.position.z), pTime);
	}

	public static LTDescr moveLocal(GameObject pTarget, Vector3 pTo, float pTime)
	{
		return add(pTarget, pTime, t =>
		{
			Vector3 lFrom = Vector3.zero;
			t.mInit = () => lFrom = pTarget.transform.localPosition;
			t.mApply = r => pTarget.transform.localPosition = lFrom + (pTo - lFrom) * r;
			t.mVector = () => pTarget.transform.localPosition;
		});
	}

	public static LTDescr scale(GameObject pTarget, Vector3 pTo, float pTime)
	{
		return add(pTarget, pTime, t =>
		{
			Vector3 lFrom = Vector3.zero;
			t.mInit = () => lFrom = pTarget.transform.localScale;
			t.mApply = r => pTarget.transform.localScale = lFrom + (pTo - lFrom) * r;
			t.mVector = () => pTarget.transform.localScale;
		});
	}

	public static LTDescr rotateAroundLocal(GameObject pTarget, Vector3 pAxis, float pDegrees, float pTime)
	{
		return add(pTarget, pTime, t =>
		{
			Quaternion lFrom = Quaternion.identity;
			t.mInit = () => lFrom = pTarget.transform.localRotation;
			t.mApply = r => pTarget.transform.localRotation = lFrom * Quaternion.AngleAxis(pDegrees * r, pAxis);
		});
	}

	/// Tints the object's SpriteRenderer, if it has one.
	public static LTDescr color(GameObject pTarget, Color pTo, float pTime)
	{
		// Only a SpriteRenderer is tinted here, so an object without one keeps its colour, whereas
		// the library falls back to the renderer's material colour.
		return add(pTarget, pTime, t =>
		{
			SpriteRenderer lRenderer = pTarget.GetComponent<SpriteRenderer>();
			Color lFrom = Color.white;
			t.mInit = () => lFrom = lRenderer != null ? lRenderer.color : lFrom;
			t.mApply = r =>
			{
				if (lRenderer != null)
				{
					lRenderer.color = Color.Lerp(lFrom, pTo, r);
				}
			};
		});
	}

	/// Fades the UI graphic on the object, if it has one.
	public static LTDescr alpha(RectTransform pTarget, float pTo, float pTime)
	{
		return add(pTarget.gameObject, pTime, t =>
		{
			UnityEngine.UI.Graphic lGraphic = pTarget.GetComponent<UnityEngine.UI.Graphic>();
			float lFrom = 1f;
			t.mInit = () => lFrom = lGraphic != null ? lGraphic.color.a : lFrom;
			t.mApply = r =>
			{
				if (lGraphic != null)
				{
					Color lColor = lGraphic.color;
					lColor.a = lFrom + (pTo - lFrom) * r;
					lGraphic.color = lColor;
				}
			};
		});
	}

	public static LTDescr delayedCall(float pDelay, Action pCallback)
	{
		return add(null, pDelay, null).setOnComplete(pCallback);
	}

	public static void cancel(int pId)
	{
		foreach (LTDescr lTween in sTweens)
		{
			if (lTween.id == pId)
			{
				lTween.mDone = true;
			}
		}
	}

	public static void cancel(GameObject pTarget)
	{
		foreach (LTDescr lTween in sTweens)
		{
			if (!ReferenceEquals(lTween.mTarget, null) && lTween.mTarget == pTarget)
			{
				lTween.mDone = true;
			}
		}
	}

	public static void cancel(RectTransform pTarget)
	{
		cancel(pTarget.gameObject);
	}

	public static void cancelAll()
	{
		foreach (LTDescr lTween in sTweens)
		{
			lTween.mDone = true;
		}
	}
}
