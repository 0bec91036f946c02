/*
 * Runs one step of a trigger chain. Init calls Begin, which finds the actor (or takes the main
 * camera), the target, the start point and an optional look target by tag, then places and turns
 * the actor and sets up its movement. Run does nothing until Begin has succeeded, and then ends
 * the step once EndCheck has fired or the lifetime has passed. EndEvent deactivates this object
 * and activates m_nNextEntity, so the steps run one after another.
 */
using UnityEngine;
using CyraLio;

public class CWTriggerEntity : CWBehaviour {

	public enum Action {
		MOVE = 0,
		MOVEPATH = 1,
		PATTROL = 2,
		FOLLOW = 3
	} 

	public enum ActorObject {
		GameObject = 0,
		Camera = 1,
	};

	public enum TagName {
		None,
		Hero,
		Enemy,
		Stage,
		Stage1,
		Stage2,
		Stage3,
		Actor1,
		Actor2,
		Actor3,
		Actor4,
		Dummy1,
		Dummy2,
		Dummy3,
		Dummy4,
		Dummy5,
		Dummy6,
		Dummy7,
		Dummy8,
		Dummy9,
		Dummy10,
		Dummy11,
		Dummy12,
		Dummy13,
		Dummy14,
		Dummy15
	};

    public ActorObject m_ActorObject;
    public Action m_ActionType;
	public TagName m_szTagActor;
    public TagName m_szStartPos;
    public TagName m_szTagTarget;
    public TagName m_szLook;
	public float m_fSpeed = 2f;
	public float m_fLifeTime = 0f;
    public float m_fWaitTime = 0f;
    private float m_fStartTime;
	/// <summary>
	/// Set only at the end of a successful Begin; a failed lookup leaves it false, and Run then
	/// returns at once.
	/// </summary>
	private bool m_bClosed;

	GameObject m_gActor;
	GameObject m_gTarget;
    GameObject m_gLook;

    public CWTriggerEntity m_nNextEntity;

	private CWSimpleMove m_Move;

	private bool m_bCheck;

	void EndCheck() {
		m_bCheck = true;
    }

    private GameObject FindTagObject ( string szTag, Vector3 vPos )
    {
        // TagName.None becomes the string "None" here, so an unset tag gives null without a
        // search.
        if ( szTag == "None" )
            return null;

        return CWLib.FindObject ( szTag, vPos );
    }

	private void Begin() {

        if (m_ActorObject == ActorObject.GameObject)
        {
            m_gActor = FindTagObject(m_szTagActor.ToString(), CWGame.m_ShipManager.transform.position);

            if ( m_gActor == null )
                return;
        }
        else if (m_ActorObject == ActorObject.Camera)
        {
            m_gActor = CWMainCamera.g_Main.gameObject;
        }
        

        m_gTarget = FindTagObject(m_szTagTarget.ToString(), CWGame.m_ShipManager.transform.position);
        

        if ( m_gTarget == null ) {
            Debug.LogError("target not found!! " + m_szTagTarget.ToString() );
            return;
        }
        GameObject tmp = FindTagObject(m_szStartPos.ToString(), CWGame.m_ShipManager.transform.position);

        if (tmp == null)
        {
            Debug.LogError("Start not found!!  " + m_szStartPos.ToString());
            return;
        }


        // Searched around the actor's current position, before the actor is moved to the start
        // point below.
        m_gLook = FindTagObject(m_szLook.ToString(), m_gActor.transform.position);

		m_gActor.transform.position = tmp.transform.position;

        if ( m_gLook != null ) {
            m_gActor.transform.LookAt(m_gLook.transform);
        } else {
            m_gActor.transform.LookAt(m_gTarget.transform);
        }

		// Clears any earlier completion so the new move is not ended at once, and starts the clock
		// that Run measures from.
		m_bCheck = false;
		m_bClosed = true;
        m_fStartTime = Time.time;

		// Only MOVE and MOVEPATH set up movement; the other action types only place and turn the
		// actor.
		if (m_ActionType == Action.MOVE) {
			m_Move = gameObject.AddComponent<CWSimpleMove>();
			m_Move.m_gActor = m_gActor;
			m_Move.m_gTarget = m_gTarget;
			m_Move.m_fSpeed = m_fSpeed;
			// EndCheck is handed to the move as its close callback; once it sets m_bCheck, the
			// next Run calls EndEvent.
			m_Move.dgCloseEvent = EndCheck;
		} else if ( m_ActionType == Action.MOVEPATH ) {
            // This branch never sets m_bCheck, so a MOVEPATH step ends only through m_fLifeTime.
            CWTriggerMain tmain = gameObject.GetComponentInParent<CWTriggerMain>();
            if ( tmain != null ) {
                GameObject t = Object.Instantiate(tmain.m_gLandingActor) as GameObject;
                if ( t != null ) {
                    CWMovePath d = t.GetComponent<CWMovePath>();
                    if ( d != null ) {
                        d.m_vTargetPostion = m_gTarget.transform.position;
						d.m_gActor = m_gActor;
                    }
                }
            }

		}
	}

    private bool CheckFuc() {
		return m_bCheck;
	}

	private void EndEvent() {
		gameObject.SetActive(false);
		if ( m_nNextEntity != null )
			m_nNextEntity.gameObject.SetActive(true);

	}

	public override void Run() {
		if ( m_bClosed == false )
			return;

		if (CheckFuc () == true) {
			EndEvent ();
			return;
		}

		// Elapsed time counts from Begin and includes the wait. With wait 1 and lifetime 5, a call
		// at 0.5 s returns, one at 3 s reaches base.Run and one at 5.1 s ends the step. A lifetime
		// of 0 never times out.
		float fCheck  = ( Time.time - m_fStartTime );
        if ( fCheck < m_fWaitTime )
            return;

		if ( m_fLifeTime > 0f && fCheck > m_fLifeTime ) {
			EndEvent();
			return;
		}


		base.Run();
	}

	protected override void Init() {

		Begin();
		base.Init();

	}
}
