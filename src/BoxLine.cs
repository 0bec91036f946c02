/*
 * The box-line cursor of the block editor: the position of the block under the pointer
 * (set by CWLib.PickingBlock).
 */
using UnityEngine;

public static class BoxLine
{
    public static Vector3 g_pos;
}
