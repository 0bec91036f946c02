/*
 * Counts collected blocks by type and turns the counts into chat messages every two seconds.
 * Callers report each block through AddData or AddDataScore, which bump a counter indexed by block
 * type. A coroutine started in OnEnable reports every non-zero counter and then zeroes the array.
 * The flag set by whichever Add method ran last decides whether the whole batch is reported as
 * dungeon scores or as plain pickup notices. The two static lookups map a block type to the
 * localization key of its name.
 */
using UnityEngine;
using System.Collections;
using CWEnum;
using CyraLio;

public class CWBlockGetMessage : MonoBehaviour 
{   
    public CWBlockGetMessage()
    {

    }

    bool m_bDugeon = false;
    const int m_nMaxCount = 50;
    /// <summary>
    /// Indexed directly by block type value; its length matches m_nMaxCount.
    /// </summary>
    int[] m_nBlockArrays = new int[50];

    static public string BlockTypeName(int nType)
    {
        if (nType == (int)Block.GOLD) return BLOCKITEM.GOLD.ToString();
        else if (nType == (int)Block.SHIPIRON_ONE) return BLOCKITEM.SHIPIRON1.ToString();
        else if (nType == (int)Block.SHIPIRON_TW0) return BLOCKITEM.SHIPIRON2.ToString();
        else if (nType == (int)Block.SHIPIRON_THR) return BLOCKITEM.SHIPIRON3.ToString();
        else if (nType == (int)Block.SHIPIRON_FOR) return BLOCKITEM.SHIPIRON4.ToString();
        else if (nType == (int)Block.SHIPIRON_FIV) return BLOCKITEM.SHIPIRON5.ToString();
        else if (nType == (int)Block.SHIPIRON_SIX) return BLOCKITEM.SHIPIRON6.ToString();
        else if (nType == (int)Block.SHIPIRON_SEV) return BLOCKITEM.SHIPIRON7.ToString();
        else if (nType == (int)Block.SHIPIRON_EIG) return BLOCKITEM.SHIPIRON8.ToString();
        else if (nType == (int)Block.DIAMOND) return BLOCKITEM.DIAMOND.ToString();
        else if (nType == (int)Block.URANIUM) return BLOCKITEM.URANIUM.ToString();
        else if (nType == (int)Block.RUBY) return BLOCKITEM.RUBY.ToString();
		else if (nType == (int)Block.BRONZE) return BLOCKITEM.BRONZE.ToString();
		else if (nType == (int)Block.EMERALD) return BLOCKITEM.EMERALD.ToString();
        // Types outside this list give null, which Fuction treats as no message.
        return null;
    }

    /// <summary>
    /// Covers more types than BlockTypeName and falls back to "STON" instead of null, so dungeon
    /// reports always get a name key.
    /// </summary>
    static public string BlockTypeNameEx(int nType)
    {
        if (nType == (int)Block.GOLD)  return BLOCKITEM.GOLD.ToString();
		else if (nType == (int)Block.SHIPIRON_ONE)  return BLOCKITEM.SHIPIRON1.ToString();
		else if (nType == (int)Block.SHIPIRON_TW0)  return BLOCKITEM.SHIPIRON2.ToString();
		else if (nType == (int)Block.SHIPIRON_THR)  return BLOCKITEM.SHIPIRON3.ToString();
		else if (nType == (int)Block.SHIPIRON_FOR)  return BLOCKITEM.SHIPIRON4.ToString();
		else if (nType == (int)Block.SHIPIRON_FIV)  return BLOCKITEM.SHIPIRON5.ToString();
		else if (nType == (int)Block.SHIPIRON_SIX)  return BLOCKITEM.SHIPIRON6.ToString();
		else if (nType == (int)Block.SHIPIRON_SEV)  return BLOCKITEM.SHIPIRON7.ToString();
		else if (nType == (int)Block.SHIPIRON_EIG)  return BLOCKITEM.SHIPIRON8.ToString();
        else if (nType == (int)Block.DIAMOND) return BLOCKITEM.DIAMOND.ToString();
        else if (nType == (int)Block.URANIUM) return BLOCKITEM.URANIUM.ToString();
        else if (nType == (int)Block.RUBY) return BLOCKITEM.RUBY.ToString();
		else if (nType == (int)Block.BRONZE) return BLOCKITEM.BRONZE.ToString();
		else if (nType == (int)Block.EMERALD) return BLOCKITEM.EMERALD.ToString();
		else if (nType == (int)Block.COAL) return BLOCKITEM.COAL.ToString();
		else if (nType == (int)Block.TREE) return BLOCKITEM.TREE.ToString();     
		else if (nType == (int)Block.COLOR) return BLOCKITEM.COLOR.ToString();
		return "STON";
    }

    void ResetBlock()
    {
        for (int i = 0; i < m_nMaxCount; i++)
        {
            m_nBlockArrays[i] = 0;
        }
    }

    void OnEnable()
    {
        ResetBlock();
        StartCoroutine("RunCoroutine");

    }

    public void AddData(int nBlock)
    {
        // Type 0 and anything at or above 50 are dropped; negative values are not filtered here.
        if (nBlock == 0) return;
        if (nBlock >= m_nMaxCount) return;
        m_nBlockArrays[nBlock]++;
        // Overrides any dungeon mode set earlier in the same two-second window, so the whole batch
        // is reported as plain pickups.
        m_bDugeon = false;
    }

    public void AddDataScore(int nBlock, int nScore)
    {
        if (nBlock == 0) return;
        if (nBlock >= m_nMaxCount) return;
        m_nBlockArrays[nBlock]++;
        m_bDugeon = true;
    }

    void DugeonFuction(int i)
    {
		string szMessage = CWLocalization.GetString ("DugeonScore");
        string szName = CWLocalization.GetString(CWBlockGetMessage.BlockTypeNameEx(i));
		int nCount = m_nBlockArrays[i];
		int nScore = CWDungeonUI.GetBlockScore(i);
		// Formats name, count, per-block score and total; e.g. 3 blocks worth 10 each give a total
		// of 30.
		string szText = string.Format(szMessage , szName  , nCount , nScore , nCount * nScore );
        Color kCColor = Color.white;
        kCColor = Color.cyan;
        CWSingleton<CWChattWindow>.GetInstance.MessageText(szText, kCColor, 30f);
    }

    void Fuction(int i)
    {
		string szMessage = CWLocalization.GetString ("I got block");
		string szName = CWLocalization.GetString(CWBlockGetMessage.BlockTypeName(i));
        // No message when the name key is unknown or the localized name is one character or
        // shorter.
        if (szName == null) return;
        if (szName.Length <= 1) return;
        string szText = string.Format(szMessage, szName, m_nBlockArrays[i]);

        Color kColor = Color.yellow;
        // Gold, emerald, ruby and diamond are highlighted in cyan; all other types use yellow.
        if ((i == (int)Block.GOLD) || (i == (int)Block.EMERALD) || (i == (int)Block.RUBY) || (i == (int)Block.DIAMOND))
            kColor = Color.cyan;
        CWGame.MessageText(szText, kColor, 60f, null);
    }

    void RunFuction()
    {
        // Starts at 2, so counts for type 1 are never reported, only cleared.
        for (int i = 2; i < m_nMaxCount; i++)
        {
            if (m_nBlockArrays[i] > 0)
            {
                if (m_bDugeon == true) DugeonFuction(i);
                else Fuction(i);
            }
        }
        // Clearing after reporting means each message states the count gathered since the previous
        // report.
        ResetBlock();
    }

    IEnumerator RunCoroutine()
    {
        while (true)
        {
            RunFuction();
            // One report every two seconds for as long as the component stays enabled.
            yield return new WaitForSeconds(2.0f);
        }
    }
}
