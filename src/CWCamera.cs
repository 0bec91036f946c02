/*
 * The main camera's pitch (looking up and down), changed by drags; the yaw is the native side's.
 */
using UnityEngine;

public static class CWCamera
{
    const float MAXPITCH = 80f;

    public static void CameraPitch(float fDelta)
    {
        Camera kCamera = CWMainCamera.g_Main;
        if (kCamera == null)
            return;
        Vector3 v = kCamera.transform.eulerAngles;
        float fPitch = v.x > 180f ? v.x - 360f : v.x;
        v.x = Mathf.Clamp(fPitch + fDelta, -MAXPITCH, MAXPITCH);
        kCamera.transform.eulerAngles = v;
    }
}
