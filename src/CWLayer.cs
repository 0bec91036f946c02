/*
 * Layer numbers of the scene. COLLIDER holds the block colliders of other ships, the layer that
 * CWLib.CheckMeshbyPos is asked to pick (13).
 */
public static class CWLayer
{
    public enum LAYER
    {
        COLLIDER = 13,
    }
}
