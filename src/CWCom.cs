/*
 * Common definitions. LEVEL_GROUP is the player's level group, the same thing as CWGame.USERGROUP
 * (what CWGame.GetlevelGroup returns): it holds a USERGROUP and converts to it, from it and to int.
 */
namespace CWCom
{
    public static class CommonDefine
    {
        public struct LEVEL_GROUP
        {
            CWGame.USERGROUP m_nGroup;

            public static implicit operator LEVEL_GROUP(CWGame.USERGROUP nGroup)
            {
                LEVEL_GROUP l;
                l.m_nGroup = nGroup;
                return l;
            }

            public static implicit operator CWGame.USERGROUP(LEVEL_GROUP l)
            {
                return l.m_nGroup;
            }

            public static explicit operator int(LEVEL_GROUP l)
            {
                return (int)l.m_nGroup;
            }
        }
    }
}
