/*
 * Saved-ship slot record, filled by the native CBGetMyShipData in the native layout.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct StMyShipData
{
    public int m_nDead;
    public int m_nBlockcount;
    public int m_nMaxhp;
    public int m_nPrice;
    public float m_fHpRate;
}
