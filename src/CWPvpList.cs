/*
 * The PvP ranking list: the score list that CWBuyUserList shows, with its PvP flag.
 */
public class CWPvpList : CWBuyUserList
{
}
