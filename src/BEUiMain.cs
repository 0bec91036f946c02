/*
 * Drives the block-list editor's file and play buttons through native exports. OnceRun binds to
 * the BuildEdit object's block manager and registers CBSaveFile as a periodic autosave, which Run
 * advances on every call. New, Load and PlayStop clear placed models and block data before the
 * native step. PlayStop also starts a check timer of 1.0, and once it ends Run clears g_AutoPlay.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

using UnityEngine;

using CyraLio;
using UnityEngine.UI;

public class	BEUiMain : CWBehaviour
{
	public static	bool		g_AutoPlay = false;
	
	[DllImport("CWExport")]
	private static extern void	CBClearGround( int mode );
	
	[DllImport("CWExport")]
	private static extern  void	CBBlockFullFuc( int nTargetBlock,  int nFullblock );
	
	[DllImport("CWExport")]
	private static extern  void	CBEditBlockListPlay();

	[DllImport("CWExport")]
	private static extern  void	CBEditBlockListStop();
	
	[DllImport("CWExport")]
	private static extern  void	CBUpdateBlockImage();

	[DllImport("CWExport")]
	private static extern  int	CBLoadBlockListFuc( [In][MarshalAs(UnmanagedType.LPWStr )]string szName, int nAuto );
	
	[DllImport("CWExport")]
	private static extern IntPtr	CBGetBlockListDir();

	[DllImport("CWExport")]
	private static extern  int	CBSaveBlockListFuc( [In][MarshalAs(UnmanagedType.LPWStr )]string szName );
	
	[DllImport("CWExport")]
	private static extern  IntPtr	CBFileDialog( string strpath );

	[DllImport("CWExport")]
	private static extern  IntPtr	CBSaveFileDialog( string strpath );
	
	public	int			FullBlock;
	public	int			TargetBlock;
	public	BEmain		g_BEMain; 
	public	GameObject	StopButton;
	
	CWTimer				m_ChekTime;

	GameObject			m_gMapObject;
	CWBlockManager		m_CWBlockManager;
	string				m_szFilename= "NoName";

	CWTimerEvent		m_SaveTimer = new CWTimerEvent();
	
	/// <summary>
	/// Autosave callback: skips the save while the name is still NoName or empty, and returns true
	/// either way.
	/// </summary>
	bool	CBSaveFile()
	{
		if ( m_szFilename == "NoName" || m_szFilename.Length == 0 )
		{
			return true;
		}


		CBSaveBlockListFuc( m_szFilename ); 

		return true;
	}
	
	public override bool	OnceRun()
	{
		m_gMapObject = GameObject.Find("BuildEdit");

		if ( m_gMapObject == null )
		{
			// Without the BuildEdit object nothing is set up and false is returned.
			return false;
		}

		if ( StopButton != null )
		{
			StopButton.SetActive( false );
		}
		
		m_ChekTime = new CWTimer();
		m_SaveTimer.RegTimer( CBSaveFile, 60 );

		m_CWBlockManager = m_gMapObject.GetComponent<CWBlockManager>();
		return true;
	}

	public override void	Run()
	{
		if ( g_AutoPlay )
		{
			// g_AutoPlay is dropped once m_ChekTime reports its end; PlayStop restarts that timer.
			if ( m_ChekTime.IsEnd() )
			{
				g_AutoPlay = false;
			}
		}

		m_SaveTimer.Play();
	}

	public	void	NewFuc() 
	{
		g_BEMain.ClearModel();
		m_CWBlockManager.ResetBlockData();
		m_szFilename = "NoName";
		// Reloads under the NoName placeholder with nAuto 0, so the autosave skips this document
		// and SaveFuc treats it as unnamed.
		CBLoadBlockListFuc( m_szFilename, 0 ); 
		print("New File!");
	}
	
	public	void	PlayStop()
	{
		g_BEMain.ClearModel();
		m_CWBlockManager.ResetBlockData();
		CBEditBlockListStop();
		if ( StopButton != null )
		{
			StopButton.SetActive( false );
		}
		m_ChekTime.Begin( 1.0f );
	}

	public	void	PlayLoadFuc() 
	{
		CBBlockFullFuc( TargetBlock, FullBlock);
	}
	
	public	void	LoadFuc() 
	{
		g_BEMain.ClearModel();
		IntPtr  cstr = CBGetBlockListDir();
		string szpath = Marshal.PtrToStringAnsi( cstr );

		m_CWBlockManager.ResetBlockData();
		CBLoadBlockListFuc( m_szFilename, 0 ); 

		print("Load " + m_szFilename );
	}

	public	void	SaveFuc() 
	{
		// Placed models are written through BEmain before the block list itself; an unnamed
		// document goes to SaveAsFuc instead of the native save.
		g_BEMain.SaveModel();
		
		if ( m_szFilename == "NoName" || m_szFilename.Length == 0 )
		{
			SaveAsFuc();
		}
		else
		{
			CBSaveBlockListFuc( m_szFilename ); 
		}

		print("save");
	}
	
	public	void	SaveAsFuc() 
	{
	}

}
