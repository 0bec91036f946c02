// Stand-in for NGUI's UITweener: a component that, while enabled, moves a value from `from` to `to` over
// `duration` seconds of game time (after `delay`), linearly, once, looping or back and forth.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor = 0f;         // 0 at `from`, 1 at `to`
    float mDirection = 1f;      // +1 towards `to`, -1 towards `from`
    bool mStarted = false;
    float mDelayLeft = 0f;

    // How far the tween is, 0..1.
    public float tweenFactor
    {
        get { return mFactor; }
    }

    void Update()
    {
        float delta = Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f)
                return;
            delta = -mDelayLeft;
            mDelayLeft = 0f;
        }

        float step = duration > 0f ? delta / duration : 1f;
        mFactor += step * mDirection;

        if (style == Style.Loop)
        {
            if (mFactor > 1f)
                mFactor -= Mathf.Floor(mFactor);
            else if (mFactor < 0f)
                mFactor += Mathf.Ceil(-mFactor);
        }
        else if (style == Style.PingPong)
        {
            // Bounce off each end until the factor is back inside 0..1.
            while (mFactor > 1f || mFactor < 0f)
            {
                if (mFactor > 1f)
                    mFactor = 2f - mFactor;
                else
                    mFactor = -mFactor;
                mDirection = -mDirection;
            }
        }

        bool finished = style == Style.Once && (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f);
        if (finished)
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    void OnDisable()
    {
        mStarted = false;
    }

    // Applies the value at the given factor.
    public void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    public void Play()
    {
        Play(true);
    }

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    // Back to the start of the current direction (`from` playing forward, `to` playing in reverse).
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // The tween of type T on go (added if missing), set to play forward once over duration seconds.
    protected static T Begin<T>(GameObject go, float duration, float delay) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
            comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.style = Style.Once;
        comp.duration = duration;
        comp.delay = delay;
        comp.enabled = true;
        return comp;
    }
}
