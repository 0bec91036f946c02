/*
 * The build items of the block editor's tool slots: the game number of the block item of a tool
 * slot, of a custom mesh slot, and an item's icon (Resources/Icons/<shape name>). Ready once the
 * native game is created.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public static class ItemManager
{
    [DllImport("CWExport")]
    static extern int CBBlockItemGameID(int num);
    [DllImport("CWExport")]
    static extern int CBCustomMeshCount();
    [DllImport("CWExport")]
    static extern int CBCustomMeshKey(int num);
    [DllImport("CWExport")]
    static extern IntPtr CBBuildShapeName(int nId);

    public static bool IsReady()
    {
        return CWGame.g_bGameStart;
    }

    public static int GetGmNumber(int nSlot)
    {
        return CBBlockItemGameID(nSlot);
    }

    // 0 when the slot holds no custom mesh.
    public static int GetGmNumber_C(int nSlot)
    {
        if (nSlot < 0 || nSlot >= CBCustomMeshCount())
            return 0;
        return CBCustomMeshKey(nSlot);
    }

    public static Texture GetTexture(int nGmNumber)
    {
        IntPtr ptr = CBBuildShapeName(nGmNumber);
        if (ptr == IntPtr.Zero)
            return null;
        return Resources.Load<Texture2D>("Icons/" + Marshal.PtrToStringAnsi(ptr));
    }
}
