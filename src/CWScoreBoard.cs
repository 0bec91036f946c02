/*
 * Shows an end-of-round score board that types localized text lines one character at a time while
 * cycling a three-frame sprite, and pauses the game and AI while it is open. One of the BeginType
 * methods must run before Start. Each one calls Init, which localizes the strings, clears the
 * labels and sets the start flag, then fills that variant's format slots with numbers. Start then
 * launches a coroutine that calls RunFuction every m_fDeltatime seconds until TextPlay reports the
 * last line done. OnDelete destroys the board, clears the pause flags and invokes the close
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class CWScoreBoard : MonoBehaviour
{
	public delegate void dlgCloseFuc();

	public UILabel[] m_kTextArray;
	public string[] m_szTextArray;
	/// <summary>
	/// Per-line count of characters already shown when that line starts typing; lines past this
	/// array's end start at 0, and counts longer than the line are clamped to its length.
	/// </summary>
	public int[] m_nStartArray;
	public UISprite m_kSprite;
	public UITexture[] m_kItem;
	public CWScoreBoard.dlgCloseFuc m_dlgCloseFuc;

    /// <summary>
    /// Seconds between typing steps, which is also the sprite frame interval.
    /// </summary>
    private float m_fDeltatime = 0.012f;

	private int m_nCount;
	private int m_nMaxCount;
	private int m_nSelect;
	private int m_nAninumber;
	private bool m_bBegin;

	/// <summary>
	/// Advances m_nAninumber through 0→1→2→0, showing "Human", "Human-1", then "Human-2" in turn.
	/// </summary>
	private void SpriteAniPlay()
	{
		if (this.m_kSprite == null)
		{
			return;
		}
		string spriteName = "Human";
		if (this.m_nAninumber == 1)
		{
			spriteName = "Human-1";
		}
		if (this.m_nAninumber == 2)
		{
			spriteName = "Human-2";
		}
		this.m_kSprite.spriteName = spriteName;
		this.m_nAninumber++;
		this.m_nAninumber %= 3;
	}

	/// <summary>
	/// Shows the first m_nCount characters of the current line and then advances the count. For
	/// "abc" starting at 0 the label shows "", "a", "ab", "abc". The count then reaches 4, which is
	/// more than 3, so the label's children are activated and typing moves to the next line.
	/// Returns false once past the last line, which ends the coroutine; m_kTextArray needs at least
	/// as many entries as m_szTextArray.
	/// </summary>
	private bool TextPlay()
	{
		if (this.m_szTextArray.Length == 0)
		{
			return false;
		}
		this.m_kTextArray[this.m_nSelect].text = this.m_szTextArray[this.m_nSelect].Substring(0, this.m_nCount);
		this.m_nCount++;
		if (this.m_nCount > this.m_szTextArray[this.m_nSelect].Length)
		{
			this.ChildSetActive(this.m_kTextArray[this.m_nSelect].transform, true);
			this.m_nSelect++;
			this.m_nCount = 0;
			if (this.m_nSelect >= this.m_szTextArray.Length)
			{
				return false;
			}
			if (this.m_nStartArray.Length > this.m_nSelect)
			{
				this.m_nCount = this.m_nStartArray[this.m_nSelect];
				// Clamping keeps the Substring call within the string's bounds.
				if (this.m_nCount >= this.m_szTextArray[this.m_nSelect].Length)
				{
					this.m_nCount = this.m_szTextArray[this.m_nSelect].Length;
				}
			}
		}
		return true;
	}

    private void Start()
    {
		GameValues.g_bScoreBoardStop = false;
		GameValues.g_bGamePause = true;
		CWAICtrl.g_bAIStop = true;
		this.m_nSelect = 0;
        // m_bBegin is only true if Init ran, so a board without a BeginType call pauses the game
        // but types nothing.
        if(this.m_bBegin == true)
		{
		    StartCoroutine("RunCoroutine");
		}
    }

	private void ChildSetActive(Transform tt, bool flag)
	{
		for (int i = 0; i < tt.childCount; i++)
		{
			tt.GetChild(i).gameObject.SetActive(flag);
		}
	}

	private void Init()
	{
		for (int i = 0; i < this.m_szTextArray.Length; i++)
		{
			this.m_szTextArray[i] = CWLocalization.GetString(this.m_szTextArray[i]);
			this.m_kTextArray[i].text = string.Empty;
			// Child objects stay hidden until their line finishes typing.
			this.ChildSetActive(this.m_kTextArray[i].transform, false);
		}
		this.m_nSelect = 0;
		this.m_nCount = 0;
		if (this.m_nStartArray.Length > this.m_nSelect)
		{
			this.m_nCount = this.m_nStartArray[this.m_nSelect];
			if (this.m_nCount >= this.m_szTextArray[this.m_nSelect].Length)
			{
				this.m_nCount = this.m_szTextArray[this.m_nSelect].Length;
			}
		}
		this.m_bBegin = true;
	}

	public void BeginType1(int nScore, int nKillScore, int nResScore, int nMyRank)
	{
		this.Init();
		this.m_szTextArray[0] = string.Format(this.m_szTextArray[0], nScore);
		this.m_szTextArray[1] = string.Format(this.m_szTextArray[1], nKillScore, nResScore);
		// The rank line is written after Init, so it is shown as-is and not looked up for
		// localization.
		this.m_szTextArray[2] = string.Format("Rk. {0}", nMyRank);
	}

	public void BeginType2(int nRank, int nCash)
	{
		this.Init();
		// Ranks other than 1–3 keep the localized text from Init.
		if (nRank == 1)
		{
			this.m_szTextArray[1] = CWLocalization.GetString("HighMsg2");
		}
		if (nRank == 2)
		{
			this.m_szTextArray[1] = CWLocalization.GetString("HighMsg2-1");
		}
		if (nRank == 3)
		{
			this.m_szTextArray[1] = CWLocalization.GetString("HighMsg2-2");
		}
		this.m_szTextArray[2] = string.Format(this.m_szTextArray[2], nCash);
	}

	public void BeginType3(int nRestTime, string szBlock1, string szBlock2, string szBlock3)
	{
		this.Init();
		this.m_szTextArray[2] = string.Format(this.m_szTextArray[2], nRestTime);
		// Without exactly three slots, fresh textures are created so the three assignments below
		// always have targets.
		if (this.m_kItem == null || this.m_kItem.Length != 3)
		{
			this.m_kItem = new UITexture[3];
			this.m_kItem[0] = new UITexture();
			this.m_kItem[1] = new UITexture();
			this.m_kItem[2] = new UITexture();
		}
		this.m_kItem[0].mainTexture = CWPrefabList.GetPrefabTexture(szBlock1);
		this.m_kItem[1].mainTexture = CWPrefabList.GetPrefabTexture(szBlock2);
		this.m_kItem[2].mainTexture = CWPrefabList.GetPrefabTexture(szBlock3);
	}

	public void BeginType4(string szItem, int nCash)
	{
		this.Init();
		if (this.m_kItem == null || this.m_kItem.Length == 0)
		{
			this.m_kItem = new UITexture[1];
			this.m_kItem[0] = new UITexture();
		}
		this.m_kItem[0].mainTexture = CWPrefabList.GetPrefabTexture(szItem);
		this.m_szTextArray[3] = nCash.ToString();
	}

	public void BeginType5(int nStep, int nRestTime, string szBlock1, string szBlock2, string szBlock3)
	{
		// Step 0 is shown as step 1.
		if (nStep == 0)
		{
			nStep = 1;
		}
		// The key is written before Init so that Init replaces it with localized text.
		this.m_szTextArray[1] = string.Format("stepmessage{0}", nStep.ToString());
		this.Init();
		this.m_szTextArray[3] = string.Format(this.m_szTextArray[3], nRestTime);
		if (this.m_kItem == null || this.m_kItem.Length != 3)
		{
			this.m_kItem = new UITexture[3];
			this.m_kItem[0] = new UITexture();
			this.m_kItem[1] = new UITexture();
			this.m_kItem[2] = new UITexture();
		}
		this.m_kItem[0].mainTexture = CWPrefabList.GetPrefabTexture(szBlock1);
		this.m_kItem[1].mainTexture = CWPrefabList.GetPrefabTexture(szBlock2);
		this.m_kItem[2].mainTexture = CWPrefabList.GetPrefabTexture(szBlock3);
	}

	public void BeginType6(int nStep, string szItem, int nCash)
	{
		this.m_szTextArray[4] = string.Format("StepItemhelp{0}", nStep);
		this.Init();
		if (this.m_kItem == null || this.m_kItem.Length == 0)
		{
			this.m_kItem = new UITexture[1];
			this.m_kItem[0] = new UITexture();
		}
		this.m_kItem[0].mainTexture = CWPrefabList.GetPrefabTexture(szItem);
		this.m_szTextArray[3] = nCash.ToString();
	}

	public void BeginType7()
	{
		this.Init();
	}

	public void BeginType8(int nCash)
	{
		this.Init();
		this.m_szTextArray[2] = string.Format(this.m_szTextArray[2], nCash);
	}

	private bool RunFuction()
	{
		this.SpriteAniPlay();
		return this.TextPlay();
	}

    private IEnumerator RunCoroutine()
    {
        // Each pass plays one sprite frame and one typing step; the text stays as it was when the
        // loop ends.
        while (RunFuction())
        {
            yield return new WaitForSeconds(this.m_fDeltatime);
        }
    }

	/// <summary>
	/// Unity defers Destroy to the end of the frame, so the flag resets and the callback below
	/// still run.
	/// </summary>
	public void OnDelete()
	{
		UnityEngine.Object.Destroy(base.gameObject);
		GameValues.g_bScoreBoardStop = true;
		GameValues.g_bGamePause = false;
		CWAICtrl.g_bAIStop = false;
		if (this.m_dlgCloseFuc != null)
		{
			this.m_dlgCloseFuc();
		}
	}
}
