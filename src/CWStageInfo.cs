/*
 * Maps positions to tiered stage points: GetUserGroupStage picks the point for the group
 * CWGame.GetlevelGroup reports, choosing the one nearest the hero where a tier has several, and
 * GetAreaInfo finds which tier's point lies nearest a given position. Both methods read only the
 * five inspector-filled position fields and share no other state, so the arrays must be assigned
 * before either runs.
 */
using UnityEngine;

public class CWStageInfo : CWSingleton<CWStageInfo>
{
    /// <summary>
    /// Single point for BEGINNER; every other tier holds an array and picks among several points.
    /// </summary>
    public Vector3 m_vStagePosChobo;
    public Vector3[] m_vStagePosHasu;
    public Vector3[] m_vStagePosJoongsu;
    public Vector3[] m_vStagePosGosu;
    public Vector3[] m_vStagePosChogosu;

    public Vector3 GetUserGroupStage()
    {
        // Stays Vector3.zero when the group matches no branch, or its array is empty or only holds
        // points 100000 or more from the hero.
        Vector3 vStagePos = Vector3.zero;

        CWGame.USERGROUP ePlayerGroup = CWGame.GetlevelGroup();
        if ( ePlayerGroup == CWGame.USERGROUP.BEGINNER )
        {
            vStagePos = m_vStagePosChobo;
        }
        else if ( ePlayerGroup == CWGame.USERGROUP.UNRANKER )
        {
            // The 100000 starting cap means only nearer points can win, and strict less-than keeps
            // the first of equally near points; the same search repeats for each tier below.
            float fDis = 100000;
            foreach ( Vector3 vPos in m_vStagePosHasu )
            {
                float fCurDis = Vector3.Distance( CWGame.g_gHero.transform.position, vPos );
                if ( fCurDis < fDis )
                {
                    fDis = fCurDis;
                    vStagePos = vPos;
                }
            }
        }
        else if ( ePlayerGroup == CWGame.USERGROUP.BRONZE )
        {
            float fDis = 100000;
            foreach ( Vector3 vPos in m_vStagePosJoongsu )
            {
                float fCurDis = Vector3.Distance( CWGame.g_gHero.transform.position, vPos );
                if ( fCurDis < fDis )
                {
                    fDis = fCurDis;
                    vStagePos = vPos;
                }
            }
        }
        else if ( ePlayerGroup == CWGame.USERGROUP.SILVER )
        {
            float fDis = 100000;
            foreach ( Vector3 vPos in m_vStagePosGosu )
            {
                float fCurDis = Vector3.Distance( CWGame.g_gHero.transform.position, vPos );
                if ( fCurDis < fDis )
                {
                    fDis = fCurDis;
                    vStagePos = vPos;
                }
            }
        }
        else if ( ePlayerGroup == CWGame.USERGROUP.GOLD )
        {
            float fDis = 100000;
            foreach ( Vector3 vPos in m_vStagePosChogosu )
            {
                float fCurDis = Vector3.Distance( CWGame.g_gHero.transform.position, vPos );
                if ( fCurDis < fDis )
                {
                    fDis = fCurDis;
                    vStagePos = vPos;
                }
            }
        }
        return vStagePos;
    }

    public CWGame.USERGROUP GetAreaInfo( Vector3 vPos )
    {
        // Nearest point over all tiers, capped at 10000; because comparisons are strict, an
        // earlier tier wins ties, so BEGINNER beats UNRANKER at equal distance.
        float fCurLen = 10000;
        float fLen = 0;

        CWGame.USERGROUP eAreaCode = CWGame.USERGROUP.BEGINNER;
        fLen = Vector3.Distance( m_vStagePosChobo, vPos );

        if ( fLen < fCurLen )
        {
            fCurLen = fLen;
            eAreaCode = CWGame.USERGROUP.BEGINNER;
        }

        // 무속
        foreach ( Vector3 vcStart in m_vStagePosHasu )
        {
            fLen = Vector3.Distance( vcStart, vPos );

            if ( fLen < fCurLen )
            {
                fCurLen = fLen;
                eAreaCode = CWGame.USERGROUP.UNRANKER;
            }
        }

        // 중인
        foreach ( Vector3 vcStart in m_vStagePosJoongsu )
        {
            fLen = Vector3.Distance( vcStart, vPos );

            if ( fLen < fCurLen )
            {
                fCurLen = fLen;
                eAreaCode = CWGame.USERGROUP.BRONZE;
            }
        }

        // 고수
        foreach ( Vector3 vcStart in m_vStagePosGosu )
        {
            fLen = Vector3.Distance( vcStart, vPos );

            if ( fLen < fCurLen )
            {
                fCurLen = fLen;
                eAreaCode = CWGame.USERGROUP.SILVER;
            }
        }

        // 초고수
        foreach ( Vector3 vcStart in m_vStagePosChogosu )
        {
            fLen = Vector3.Distance( vcStart, vPos );

            if ( fLen < fCurLen )
            {
                fCurLen = fLen;
                eAreaCode = CWGame.USERGROUP.GOLD;
            }
        }

        // 512 / 2 is integer 256: a position 200 from its nearest point returns that tier, while
        // one 300 away falls back to the group from CWGame.GetlevelGroup.
        if ( fCurLen < 512 / 2 )
            return eAreaCode;



        return CWGame.GetlevelGroup();
    }
}
