/*
 * Item ids of the cash log (CWGame.BuyCashLog): the other purchases pass 1 and 3 to 8 directly.
 */
namespace CWGameProtocol
{
    public enum SYMBOLCALL
    {
        BUY_SHIP = 2,
    }
}
