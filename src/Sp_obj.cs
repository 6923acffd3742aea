/*
 * A pickup that restores 6 SP to the unit that touches it. It starts inactive, appears after 3.5 s
 * of TimeStamp time, and reappears 30 s after each pickup, except during the tutorial.
 */
using UnityEngine;

public class Sp_obj : ObjBase
{
    private bool m_bFirstUsed;
    private float m_fFirstEnableTime;
    private float m_fRegenTime;

    public Sp_obj()
    {
    }

    public void Start()
    {
        base.Start();
        gameObject.SetActive(false);
        m_fRegenTime = 0f;
        m_fFirstEnableTime = 0f;
    }

    public override ObjType GetObjType()
    {
        return ObjType.Sp;
    }

    public override void TimeStamp(float fDeldu)
    {
        float fFist = 3.5f;
        float fRegen = 30f;
            
		// Both timers advance only while the pickup is inactive. m_fRegenTime is reset when the
		// pickup is eaten, not when it reappears.
		if (!gameObject.activeSelf)
		{
			if (!m_bFirstUsed)
			{
				m_fFirstEnableTime += fDeldu;
				if (m_fFirstEnableTime > fFist)
				{
					gameObject.SetActive(true);
					m_bFirstUsed = true;
				}
			}
			else
			{
				m_fRegenTime += fDeldu;
				if (m_fRegenTime > fRegen)
				{
                    if (Tutorial.GetInst().IsEnable())
                    {
                        return;
                    }
                    gameObject.SetActive(true);
				}
			}
		}
    }

    public override Vector3 CollisionEvent(int iIndex, int iTileX, int iTileY, Unit pUnit, Vector3 kTargetPos)
    {
        if( gameObject.activeSelf )
        {
            gameObject.SetActive(false);
            m_fRegenTime = 0f;

            SoundManager.GetSingleton().PlayShot("snd_sp_eat");

            // The SP is granted only if the pickup was active, so touching an inactive pickup does
            // nothing.
            pUnit.OffsetSp(6f);

            if (Tutorial.GetInst().IsEnable())
            {
                Tutorial.GetInst().EatSp(pUnit);
            }
        }

        return kTargetPos;
    }
}
