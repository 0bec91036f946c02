// Stand-in for NGUI's TweenTransform: moves its transform from one transform's place, rotation and scale to another's
// (from the place it had when the tween started when `from` is not set).
using UnityEngine;

public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    bool mHaveStart;
    Vector3 mStartPos;
    Quaternion mStartRot;
    Vector3 mStartScale;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null)
            return;

        Vector3 pos;
        Quaternion rot;
        Vector3 scale;
        if (from != null)
        {
            pos = from.position;
            rot = from.rotation;
            scale = from.localScale;
        }
        else
        {
            if (!mHaveStart)
            {
                mHaveStart = true;
                mStartPos = transform.position;
                mStartRot = transform.rotation;
                mStartScale = transform.localScale;
            }
            pos = mStartPos;
            rot = mStartRot;
            scale = mStartScale;
        }
        transform.position = Vector3.Lerp(pos, to.position, factor);
        transform.rotation = Quaternion.Slerp(rot, to.rotation, factor);
        transform.localScale = Vector3.Lerp(scale, to.localScale, factor);
    }
}
