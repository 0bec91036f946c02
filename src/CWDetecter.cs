/*
 * Detects hits through triggers for a shot. On a qualifying contact it closes the parent
 * CWBaseShooter and, when data updates are on, damages the touched CWObject unless that object is
 * the owner. m_bDetected limits each activation to one damage hit, and OnEnable clears it so a
 * pooled shot can hit again.
 */
using UnityEngine;

using CyraLio;
using CWStruct;

public class CWDetecter : MonoBehaviour {

    
    public GameObject m_gOwner;
    public bool m_bDetectCheck;
    public bool m_bWall;
    public int m_nDamage = 100;
    private bool m_bDetected = false;
    public bool m_bDataUpdate = true;
    void OnEnable()
    {
        m_bDetected = false;
    }
    void OnTriggerEnter( Collider other)
    {
        if (other.gameObject == this.gameObject) return;
        if (m_bDetectCheck == false) return;

        if (m_bDetected == true) return;
        // Wall detecters close the shot on any CWObject and send the player's ship back with
        // RetrunPos when the object is the ship manager. Handling then continues to the damage
        // check.
        if (m_bWall == true)
        {
            CWObject kCWObject = other.GetComponentInParent<CWObject>();
            if (kCWObject != null)
            {
                CWBaseShooter kShooter = this.GetComponentInParent<CWBaseShooter>();
                if (kShooter != null)
                {
                    kShooter.Close();
                }
                if (kCWObject == CWGame.m_ShipManager)
                {
                    CWGame.m_ShipManager.RetrunPos();
                }
            }
        }
        if (m_gOwner == null) return;
        CWObject kCWObject1 = other.GetComponentInParent<CWObject>();
        if (kCWObject1 != null)
        {
            CWObject kOwner = m_gOwner.GetComponent<CWObject>();
            if (kOwner == kCWObject1) return;
            CWBaseShooter kShooter = this.GetComponentInParent<CWBaseShooter>();
            if (kShooter != null)
            {
                // Returning here leaves m_bDetected clear, so contacts after the shot has closed
                // are ignored.
                if (kShooter.m_bClosed == true) return;
                kShooter.Close();
                if (m_bDataUpdate == true)
                {
                    kCWObject1.HitDamage(m_gOwner, this.gameObject, other.transform.position, m_nDamage, 1);
                }
            }
            m_bDetected = true;
            return;
        }
    }
}
