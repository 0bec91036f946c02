/*
 * Turns on-screen controls into calls to native hero exports. Each arrow handler sends a fixed
 * axis direction when nflag is 0 and a stop for any other value. The up handler also sets the drag
 * flag, and while it is set every Run sends a direction taken from the pointer. A slider sets the
 * hero height once, at start.
 */
using UnityEngine;
using CyraLio;
using System.Runtime.InteropServices;
using UnityEngine.UI;

public class	BEHeroMove : CWBehaviour
{
	public	Slider		HeightSlider;
		
	[DllImport("CWExport")]
	private static extern void	CBHeroMoveStopFuc();
	
	[DllImport("CWExport")]
	private static extern int	CBHeroMoveFuc( Vector3 vNormal );

	[DllImport("CWExport")]
	private static extern	void CBSetHeroHeight(float hy);
	
	bool					m_bDrag;
	string					g_str;
	
	public	Vector3		m_vCenter ;
	
	public	override	bool	OnceRun()
	{
		HeightValue();
		return true;
	}
	
	public	override void	Run()
	{
		DragMove();
	}
	
	void	DragMove()
	{
		if ( !m_bDrag ) return;
		
		Vector3 vMousePos = Input.mousePosition;
		
		// Only the direction of the pointer's offset from m_vCenter counts, and screen y feeds
		// world z; e.g. an offset of (30,40) sends (0.6,0,0.8).
		Vector3 vRPos = vMousePos - m_vCenter;
		vRPos.Normalize();
			
		CBHeroMoveFuc(new Vector3( vRPos.x, 0, vRPos.y ) );
	}

	public	void		HeightValue()
	{
		if ( HeightSlider == null )
		{
			return;
		}
		
		float t = HeightSlider.value;
		
		float max = 128;
		float min = 30;
		
		// Linear map of the slider value: t 0 gives 30, t 1 gives 128, and t 0.5 gives 30 + 98 *
		// 0.5 = 79.
		float hy = min + ( max - min )* t;
		CBSetHeroHeight( hy );
	}
	
	
	public	void		UpArrowFuc(int nflag )
	{
		if ( nflag == 0 )
		{
			m_bDrag = true;
			CBHeroMoveFuc(new Vector3( 0, 0, 1 ) );
		}
		else
		{
			m_bDrag = false;	
			CBHeroMoveStopFuc();
		}
	}
	
	public	void		DownArrowFuc(int nflag )
	{
		if ( nflag == 0 )
		{
			CBHeroMoveFuc(new Vector3( 0, 0, -1 ) );
		}
		else
		{
			CBHeroMoveStopFuc();
		}
	}

	public	void		LeftArrowFuc(int nflag )
	{
		if ( nflag == 0 )
		{
			CBHeroMoveFuc(new Vector3( -1, 0, 0 ) );
		}
		else
		{
			CBHeroMoveStopFuc();
		}
	}

	public	void		RightArrowFuc(int nflag )
	{
		if ( nflag == 0 )
		{
			CBHeroMoveFuc(new Vector3( 1, 0, 0 ) );
		}
		else
		{
			CBHeroMoveStopFuc();
		}
	}
	
}
