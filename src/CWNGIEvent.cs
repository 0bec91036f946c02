/*
 * Routes NGUI touch input on one UI area to caller-supplied click, drag and zoom callbacks. Create
 * stores the area and callbacks and subscribes OnClick and OnDrag through UIEventListener. Close
 * removes those subscriptions, and ChangeFuction swaps the callbacks without touching the
 * subscriptions. Nothing here calls Run, so its owner must call it every frame to get pinch zoom
 * from two touches and, except on iPhone and Android, zoom from the mouse wheel.
 */
using UnityEngine;

public class CWNGIEvent 
{
	public delegate void DgTouchClickFuc(Vector3 vPos);
	public delegate void DgTouchDraging(Vector3 vDrag);
	public delegate void DgTouchScale(bool bflag);

	public DgTouchClickFuc TouchClickFuc;
	public DgTouchDraging TouchDraging;
	public DgTouchScale TouchScaleFuc;
	
	//	UI 페인영역
	public GameObject m_kObjTouchArea=null;
	/// <summary>
	/// Finger distance at the previous pinch sample; only meaningful while two touches are down.
	/// </summary>
	private float m_fTouchDist;
	Vector2 m_vPrevPos=Vector2.zero;

    /// <summary>
    /// Reports zoom in (true) when the two fingers moved apart since the last sample and zoom out
    /// otherwise, e.g. 100 then 120 pixels gives true and stores 120; a newly placed finger only
    /// resets the baseline.
    /// </summary>
    private bool TouchScroll()
    {
		if(TouchScaleFuc==null)
            return false;

		if(Input.touchCount!=2)
            return false;
		
		if(Input.GetTouch(0).phase==TouchPhase.Began ||
			Input.GetTouch(1).phase==TouchPhase.Began)
		{
			Vector3 vPos1 = Input.GetTouch(0).position;
			Vector3 vPos2 = Input.GetTouch(1).position;
			
			float dist=Vector3.Distance(vPos1,vPos2);
			m_fTouchDist=dist;
		}
		else if(Input.GetTouch(0).phase==TouchPhase.Moved ||
			Input.GetTouch(1).phase==TouchPhase.Moved)
		{
			Vector3 vPos1 = Input.GetTouch(0).position;
			Vector3 vPos2 = Input.GetTouch(1).position;
			
			float dist=Vector3.Distance(vPos1,vPos2);


			if(m_fTouchDist<dist)
			{
				TouchScaleFuc(true);
			}
			else
			{
				TouchScaleFuc(false);
			}
			m_fTouchDist=dist;
		}

        return true;
    }

    public void ChangeFuction(DgTouchClickFuc gClick,DgTouchDraging gDrag,DgTouchScale gScale )
    {
        TouchScaleFuc = gScale;
        TouchDraging = gDrag;
        TouchClickFuc = gClick;
    }

	void OnDrag(GameObject kObject, Vector2 vPos)
	{
		// Multi-touch drags are dropped so a pinch does not also pan.
		if(Input.touchCount>1)
		{
			return;
		}

        if (TouchDraging != null)
        {
            TouchDraging(new Vector3(vPos.x, vPos.y, 0.0f));
        }
	}
	
	void OnClick(GameObject kObject)
	{
        if(TouchClickFuc!=null)
        {
			TouchClickFuc(new Vector3(UICamera.currentTouch.pos.x,UICamera.currentTouch.pos.y,0.0f));
        }
	}


	
    public void Close()
    {
        if ( m_kObjTouchArea == null )
            return;
        
        // Removal works with fresh delegate instances because delegates compare equal by target
        // and method.
        UIEventListener.Get(m_kObjTouchArea).onDrag -= new UIEventListener.VectorDelegate(OnDrag);
        UIEventListener.Get(m_kObjTouchArea).onClick -= new UIEventListener.VoidDelegate(OnClick);
    }

    public void Create(GameObject gPan, DgTouchClickFuc gClick, DgTouchDraging gDrag, DgTouchScale gScale)
    {
        if (gPan == null)
            return;

        m_kObjTouchArea = gPan;
        TouchScaleFuc = gScale;
        TouchDraging = gDrag;
        TouchClickFuc = gClick;

        UIEventListener.Get(m_kObjTouchArea).onDrag += new UIEventListener.VectorDelegate(OnDrag);
        UIEventListener.Get(m_kObjTouchArea).onClick += new UIEventListener.VoidDelegate(OnClick);
    }

	public void Run()
	{
		TouchScroll();

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            
            return;
        }
        
		if(TouchScaleFuc!=null)
		{
			if((Input.GetAxis("Mouse ScrollWheel") > 0)) 
			{
				TouchScaleFuc(true);
			} 
			if((Input.GetAxis("Mouse ScrollWheel") < 0)) 
			{
				TouchScaleFuc(false);
			}
		}
	}
}
