/*
 * An item box that a unit opens by standing on it until a progress bar fills, after which the unit
 * receives a random buff. TimeStamp drives the hidden, visible and regenerating states from the
 * first-show and regen timers. CollisionEvent lets one unit claim the box and advances its open
 * timer each call. Open applies the buff, and CloseBox releases the owner. The box type set in
 * InitBoxProperty picks the timings and animation names.
 */
using SmoothMoves;
using System;
using UnityEngine;

public class ItemBox_obj : ObjBase
{
    private float m_fFirstEnableTime;
    private bool m_bFirstUsed;
    private float m_fRegenTime;
    public ItemBoxType m_eBoxType;

    public BoneAnimation m_pAni;
    private bool m_isEnable;
    private string m_strAniName;
    private string m_strEatAniName;
    private Unit m_pOwner;
    private float m_fOpenTime;
    private float m_fOpenTimeMax;
    private float m_fFisrtShowTime;
    private float m_fRegeinTime;
    public tk2dUIProgressBar m_pProgress;
    /// <summary>
    /// Fractional speed-up taken from the owner's OpenBoxTimeReduce skill when the owner claims the
    /// box.
    /// </summary>
    private float m_fOpenBoxReduce;
    /// <summary>
    /// While true, the owner stays attached but the open timer does not advance.
    /// </summary>
    public bool m_isProgressLock;

    public ItemBox_obj()
    {
    }

    public Unit GetOwner()
    {
        return this.m_pOwner;
    }

    public void Start()
    {
        base.Start();
        m_fRegenTime = 0f;
        m_fFirstEnableTime = 0f;
        m_isEnable = false;
        m_bFirstUsed = false;

        // The box starts hidden and unowned and first appears through TimeStamp.
        GetComponent<Renderer>().enabled = false;
        CloseBox();
        InitBoxProperty();
    }

    private void InitBoxProperty()
    {
        if (ItemBoxType.Buff == this.m_eBoxType)
        {
            this.m_fFisrtShowTime = 3.5f;
            this.m_fRegeinTime = 10f;
            this.m_fOpenTimeMax = 1f;
            this.m_strAniName = "obj_goodbox";
        }
        else if (ItemBoxType.Active == this.m_eBoxType)
        {
            this.m_fFisrtShowTime = 3.5f;
            this.m_fRegeinTime = 10f;
            this.m_fOpenTimeMax = 1f;
            this.m_strAniName = "obj_nomalbox";
        }
        else if (ItemBoxType.Curse == this.m_eBoxType)
        {
            // Curse boxes get fresh random timings each time this runs, and TimeStamp reruns it
            // after every opening.
            this.m_fFisrtShowTime = Chemi.Random.Range(8f, 10f);
            this.m_fRegeinTime = Chemi.Random.Range(12f, 15f);
            this.m_fOpenTimeMax = 1.25f;
            this.m_strAniName = "obj_debuffbox";
        }

        // For example, obj_goodbox gives the eat animation obj_goodbox_ani.
        this.m_strEatAniName = this.m_strAniName + "_ani";
    }

    public override ObjType GetObjType()
    {
        return ObjType.ItemBox;
    }

    public override void TimeStamp(float fDeldu)
    {
        if (false == m_isEnable)
        {
            this.m_fFirstEnableTime += fDeldu;

            // The first appearance comes after m_fFisrtShowTime of accumulated time, for example
            // 3.5 s for a Buff box.
            if (this.m_fFirstEnableTime > this.m_fFisrtShowTime && false == this.m_bFirstUsed)
            {
                m_isEnable = true;
                GetComponent<Renderer>().enabled = true;
                m_bFirstUsed = true;
                m_pAni.Play(m_strAniName);
                m_pAni.Rewind(m_strAniName);
            }
            else if (true == this.m_bFirstUsed)
            {
                this.m_fRegenTime += fDeldu;
                // Two seconds after opening, while the box is still drawn, the eat animation is
                // stopped and rewound and the box is hidden. The next branch then waits until
                // m_fRegenTime passes m_fRegeinTime, which is 10 s after opening for a Buff box.
                if (this.m_fRegenTime > 2f && GetComponent<Renderer>().enabled)
                {
                    this.m_pAni.Stop(this.m_strEatAniName);
                    this.m_pAni.Rewind(this.m_strEatAniName);
                    InitBoxProperty();
                    GetComponent<Renderer>().enabled = false;
                }
                else if (this.m_fRegenTime > this.m_fRegeinTime)
                {
                    // During the tutorial, the box stays hidden after its first use.
                    if (Tutorial.GetInst().IsEnable())
                    {
                        return;
                    }
                    this.m_isEnable = true;
                    GetComponent<Renderer>().enabled = true;
                    this.m_pProgress.Value = 0f;
                    this.m_pAni.Play(this.m_strAniName);
                    this.m_pAni.Rewind(this.m_strAniName);
                }
            }
        }
    }

    public bool IsEnable()
    {
        return this.m_isEnable;
    }

    private void Open(Unit pUnit)
    {
        if (this.m_isEnable)
        {
            this.m_isEnable = false;
            this.m_pAni.Play(this.m_strEatAniName);
            this.m_fRegenTime = 0f;

            // The buff is rolled before the curse check, so the skill below can only replace the
            // rolled result.
            Buff.BuffType buffType = ItemManager.GetInst().RandomGetItem(this.m_eBoxType);

            if (ItemBoxType.Curse == this.m_eBoxType)
            {
                // m_isEatCurseBox limits the FirstCurseBoxEatChange swap to a unit's first curse
                // box.
                if (!pUnit.m_isEatCurseBox)
                {
                    pUnit.m_isEatCurseBox = true;
                    float skillValue = pUnit.m_pUser.GetSkillValuePer(Skill.SkillType.FirstCurseBoxEatChange, 0, pUnit);
                    if (skillValue > 0f)
                    {
                        buffType = Buff.BuffType.ChangeNotMe;
                    }
                }
                SoundManager.GetSingleton().PlayShot( "snd_box2");

                if (pUnit.m_pUser != UserManager.GetInst().m_pMe)
                {
                    SoundManager.GetSingleton().PlayShot( "snd_curse");
                }
            }
            else if (ItemBoxType.Active == this.m_eBoxType)
            {                
                SoundManager.GetSingleton().PlayShot( "snd_box1");
            }

            if (Tutorial.GetInst().IsEnable())
                Tutorial.GetInst().EatItemBox(pUnit);
            else
            {
                // Active buffs go through EatItem and others through AddBuff. During the tutorial,
                // the tutorial hook runs instead and no buff is applied.
                Buff buff = new Buff(pUnit, buffType);
                if (buff.m_isActive)
                {
                    pUnit.EatItem(buff);
                }
                else
                {
                    pUnit.AddBuff(buff);
                }
            }
        }
    }

    public override void NotCollisionEvent(Unit pUnit)
    {
        if (m_pOwner == null)
        {
            return;
        }
        // When the owner steps off, the open progress is lost, and the next claim starts from 0.
        if (m_pOwner == pUnit)
        {
            m_pProgress.Value = 0f;
            CloseBox();
        }
    }

    public void SetEnable(bool bValue)
    {
        this.m_isEnable = bValue;

    }

    public void CloseBox()
    {
        this.m_fOpenTime = 0f;
        // Clears the owner's back-link. Bush_obj closes a unit's box through this link when the
        // unit enters a bush.
        if (this.m_pOwner)
        {
           this. m_pOwner.m_pMyItemBox = null;
        }
        this.m_pOwner = null;
        this.m_pProgress.GetComponent<Renderer>().enabled = false;
        this.m_pProgress.clippedSpriteBar.GetComponent<Renderer>().enabled = false;
    }

    public override Vector3 CollisionEvent(int iIndex, int iTileX, int iTileY, Unit pUnit, Vector3 kTargetPos)
    {
        // Only one unit can own the box at a time. Other units touching it do nothing until
        // CloseBox releases the owner.
        if (m_isEnable && m_pOwner == null && !pUnit.m_bStun)
        {
            m_pOwner = pUnit;
            m_pOwner.m_pMyItemBox = this;
            this.m_pProgress.GetComponent<Renderer>().enabled = true;
            this.m_pProgress.clippedSpriteBar.GetComponent<Renderer>().enabled = true;
            this.m_fOpenBoxReduce = m_pOwner.m_pUser.GetSkillValue(Skill.SkillType.OpenBoxTimeReduce, 0, null);

			if( Tutorial.GetInst().IsEnable() )
				Tutorial.GetInst().OpenItemBoxFirst( pUnit, this );

            if (ItemBoxType.Active == this.m_eBoxType)
            {
                float value = m_pOwner.m_pUser.GetSkillValuePer(Skill.SkillType.OpenItemBoxTimeZero, 0, null);
                // A nonzero skill value fills the timer, so the block below opens the box in this
                // same call.
                if (0 != value)
                    m_fOpenTime = m_fOpenTimeMax;
            }
            else if (ItemBoxType.Curse == this.m_eBoxType)
            {
                float value = m_pOwner.m_pUser.GetSkillValuePer(Skill.SkillType.OpenCurseBoxTimeZero, 0, null);
                if (0 != value)
                    m_fOpenTime = m_fOpenTimeMax;
            }
        }
        if (m_isEnable && m_pOwner == pUnit)
        {
            if (pUnit.m_bStun)
            {
                CloseBox();
            }
            else
            {
                float fDeldu = m_pOwner.GetNetDeldu();
                // With a reduce of 0.25 and a step of 0.1 s, the timer gains 0.125. A Curse box
                // with a maximum of 1.25 then opens after 10 calls.
                fDeldu += fDeldu * m_fOpenBoxReduce;

                if (m_isProgressLock)
                {
                    fDeldu = 0f;
                }
                
                this.m_fOpenTime += fDeldu;

                float fValue = Mathf.Clamp01(m_fOpenTime / m_fOpenTimeMax);
                this.m_pProgress.Value = fValue;

                if (m_fOpenTime >= m_fOpenTimeMax)
                {
                    // Open must run before CloseBox, because CloseBox clears m_pOwner.
                    Open(m_pOwner);
                    CloseBox();
                }
            }
        }

        return kTargetPos;
    }

    public enum ItemBoxType
    {
        Buff,
        Curse,
        Active
    }
}
