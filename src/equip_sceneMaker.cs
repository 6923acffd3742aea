/*
 * Runs the equipment screen, which covers equipping, selling and upgrading the current character's
 * gear. Mount changes are made locally through PlayerManager and are compared with a snapshot
 * taken in Start. They go to the server through RequestWebEquipMount, either when leaving the
 * screen or before the upgrade panel opens. Sell and upgrade each run as a coroutine that shows
 * the loading panel, posts JSON, parses the reply through PlayerManager and reports the outcome in
 * the OK panel. The upgrade result plays a staged effect through the ShowUpgradeEffect_* methods,
 * and the last stage restores the slots and closes the upgrade panel.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Net.Json;
using Relation;

public class equip_sceneMaker : MonoBehaviour
{
    public UIGrid m_pGrid;
    public GameObject m_pEquipSlot;
    public GameObject[] m_pEquipedSlot;
    public UILabel m_pEquipCount;

    public GameObject m_pEquipSetPanel1;
    public GameObject m_pEquipSetPanel2;
    public GameObject m_pUpgradePanel;
    public GameObject m_pEquipSellPanel;
    public GameObject m_pOkPanel;

    public GameObject m_pTargetSlot;
    public GameObject m_pMaterialSlot;

    public GameObject m_pLoadingPanel;

    public UILabel m_pEquipUpGold;
    public UILabel m_pEquipSellGold;
    public UILabel m_pEquipUpPer;

    /// <summary>
    /// Set once the player asks to leave, so that MountComplete goes on to change scene instead of
    /// only hiding the loading panel.
    /// </summary>
    bool m_isOnBack;
    /// <summary>
    /// Upgrade outcome from the server, held until the effect finishes and
    /// ShowUpgradeEffect_FadeOutEnd shows the result.
    /// </summary>
    bool m_isUpgradeSuccess;

    /// <summary>
    /// Sum of the sell gold of every equipment in m_kSelectedList, recomputed on each toggle and
    /// sent with the sell request.
    /// </summary>
    int m_iSellPrice;
    int m_iUpgradePrice;

    /// <summary>
    /// Item whose equip dialog is open, and the one placed into a slot when OnEquipedSlotClick runs
    /// with the second set panel shown.
    /// </summary>
    EquipmentOwn m_pSelectedEquip;
    /// <summary>
    /// Upgrade target and material chosen on the upgrade panel; both must be set before
    /// OnClickEquipUpgrade sends a request.
    /// </summary>
    EquipmentOwn m_pTargetEquip;
    EquipmentOwn m_pMaterialEquip;

    public UISprite m_pCharGrade;

    public UIScrollView m_pScrollView;

    /// <summary>
    /// Equipment marked for sale while the sell panel is open. Equipped items are never added.
    /// </summary>
    List<EquipmentOwn> m_kSelectedList;
    /// <summary>
    /// Snapshot from mount slot index to the equipment in it, as last known to the server.
    /// IsChangedMount compares it by reference with the live mounting.
    /// </summary>
    Dictionary<int, EquipmentOwn> m_kOldEquipMap;

    void Start()
    {
        m_kSelectedList = new List<EquipmentOwn>();
        m_kOldEquipMap = new Dictionary<int, EquipmentOwn>();
        for (int iSlot = 0; iSlot < m_pEquipedSlot.Length; iSlot++)
        {
            // Slot indices 0 to m_pEquipedSlot.Length - 1 serve as mount slot ids here and in
            // IsChangedMount, RequestWebEquipMount and MountComplete.
            m_kOldEquipMap.Add(iSlot, PlayerManager.GetInst().GetEquiped(iSlot));
        }

        RefreshEquipSlotList();


        CharacterOwn pCharOwn = PlayerManager.GetInst().GetCurCharacter();
        int iGrade = pCharOwn.GetChar().GetClass();
        // The sprite name is built from the class number, so class 3 selects
        // "equipment_charstatus3".
        m_pCharGrade.spriteName = "equipment_charstatus" + iGrade;
        m_pCharGrade.transform.GetChild(0).GetComponent<UILabel>().text = SubUtil.Num2Grade(iGrade) + " 등급";


        PlayerManager.GetInst().RefreshStatusBar();
        // Paired with PopSceneStep in GoToBack, which returns to the scene that pushed before this
        // one.
        PlayerManager.GetInst().PushSceneStep("Equip");
    }

    void Update()
    {
        if( Input.GetKeyDown( KeyCode.Escape ) == true )
        {
            // OnBack disables the back button's collider, so a second Escape is ignored while a
            // mount request or the scene change is pending.
            if( GameObject.Find( "BackBtn" ).GetComponent<BoxCollider>().enabled == true )
            {
                OnBack();
            }
        }
    }

    /// <summary>
    /// Reports true as soon as one slot holds a different object than the snapshot. Putting the
    /// same item back into its original slot counts as unchanged.
    /// </summary>
    public bool IsChangedMount()
    {
        bool isChanged = false;
        for (int iSlot = 0; iSlot < m_pEquipedSlot.Length; iSlot++)
        {
            if (m_kOldEquipMap[iSlot] != PlayerManager.GetInst().GetEquiped(iSlot))
            { 
                isChanged = true; 
                break;
            }
        }
        return isChanged;
    }

    public void OnBack()
    {
        GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = false;
        m_isOnBack = true;
        // Unsaved mount changes are sent first, and the scene changes only after the server
        // accepts them, through MountComplete. On failure the back button is enabled again.
        bool isChanged = IsChangedMount();
        if (isChanged == true)
        {
            m_pLoadingPanel.SetActive(true);
            StartCoroutine(RequestWebEquipMount());
        }
        else
        {
            GoToBack();
        }

        // New 뱃지 Off
        List<EquipmentOwn> pOldList = PlayerManager.GetInst().GetEquipList();
        // New badges are cleared on every owned item whichever path was taken above.
        for (int i = 0; i < pOldList.Count; i++)
        {
            EquipmentOwn pEo = pOldList[i];
            if (pEo.IsNewBadge() == true)
            {
                pEo.SetNewBadge(false);
            }
        }
    }

    void GoToBack()
    {
        AutoFade.LoadLevel(PlayerManager.GetInst().PopSceneStep(), 0.3f, 0.3f, Color.black);
    }

    void RefreshSlotInfo(GameObject pEquipObj, EquipmentOwn pEo)
    {
        // Equipped is the base state. Target, material or sale selection override it, in that
        // order of precedence.
        equip_equipSlot.State eCurState = equip_equipSlot.State.None;

        if( PlayerManager.GetInst().GetEquipedMap().ContainsValue( pEo ) == true )
        {
            eCurState = equip_equipSlot.State.Equiped;
        }

        if( m_pTargetEquip == pEo )
        {
            eCurState = equip_equipSlot.State.UpgradeTarget;

            if( m_pTargetSlot == pEquipObj )
            {
                // The sixth child is switched on only when the object being refreshed is the
                // upgrade panel's own target slot, not a grid entry showing the same item.
                m_pTargetSlot.transform.GetChild( 5 ).gameObject.SetActive( true );
            }
        }
        else if( m_pMaterialEquip == pEo )
        {
            eCurState = equip_equipSlot.State.Material;

            if( m_pMaterialSlot == pEquipObj )
            {
                m_pMaterialSlot.transform.GetChild( 5 ).gameObject.SetActive( true );
            }
        }
        else if( m_kSelectedList.Contains( pEo ) == true )
        {
            eCurState = equip_equipSlot.State.Selected;
        }

        pEquipObj.GetComponent<equip_equipSlot>().RefreshItemScene( pEo, eCurState );
    }

    public void OnEquipSlotClick(EquipmentOwn pEo)
    {
        // The click means different things by mode: with the sell panel open it toggles sale
        // selection, with no upgrade panel it opens the equip dialog, otherwise it picks the
        // upgrade target or material.
        if( m_pEquipSellPanel.active == true )
        {
            if (PlayerManager.GetInst().GetEquipedMap().ContainsValue(pEo))
            {
                return;
            }

            if (m_kSelectedList.Contains(pEo) == false)
            {
                m_kSelectedList.Add(pEo);
            }
            else
            {
                m_kSelectedList.Remove(pEo);
            }

            int iSellGold = 0;
            foreach (EquipmentOwn key in m_kSelectedList)
            {
                // Each item adds the sell gold of its grade. Two selected items of grades worth
                // 100 and 250 give a total of 350.
                iSellGold += EquipManager.GetInst().GetEquipGradeData(key.GetEquip().GetClass()).m_iSellGold;
            }

            m_iSellPrice = iSellGold;
            m_pEquipSellGold.text = SubUtil.GetCommaNum(iSellGold);

            RefreshEquipSlotList();
        }
        else if( m_pUpgradePanel.active == false )
        {
            m_pEquipSetPanel1.SetActive(true);
            m_pSelectedEquip = pEo;
            RefreshEquipDialog(m_pEquipSetPanel1.transform.GetChild(1).gameObject, pEo);
        }
        else
        {
            // The first click sets the target. Clicking the target again resets both picks through
            // OnUpgradeBtnClick. Clicking the material removes it. Any other unequipped item
            // becomes the material only while none is set.
            if( m_pTargetEquip == null )
            {
                m_pTargetEquip = pEo;
                RefreshSlotInfo(m_pTargetSlot, pEo);
            }
            else if( m_pTargetEquip == pEo )
            {
                OnUpgradeBtnClick();
            }
            else if( m_pMaterialEquip == pEo )
            {
                m_pMaterialEquip = null;
                m_pMaterialSlot.GetComponent<equip_equipSlot>().RefreshItemScene( null, equip_equipSlot.State.None );
            }
            else if( m_pMaterialEquip == null && PlayerManager.GetInst().GetEquipedMap().ContainsValue( pEo ) == false )
            {
                m_pMaterialEquip = pEo;
                RefreshSlotInfo(m_pMaterialSlot, pEo);
            }


            if( m_pTargetEquip != null && m_pMaterialEquip != null )
            {
                // 재료 장비 성공률
                int upgradePer = (EquipManager.GetInst().GetEquipGradeData(m_pTargetEquip.GetEquip().GetClass()).m_iValuePoint - EquipManager.GetInst().GetEquipGradeData(m_pMaterialEquip.GetEquip().GetClass()).m_iValuePoint);
                upgradePer = Mathf.Max(0, upgradePer);

                string upgradeRateKey = "EQUIP_GRADE_GAP" + upgradePer + "_UPGRADE_RATE"; // 장비 재련 성공률 Key String.
                int upgradeRate = ConstManager.GetInst().GetConstValue(upgradeRateKey); // 장비 재련 성공률
                m_pEquipUpPer.text = upgradeRate.ToString() + "%";
            }
            else
            {
                m_pEquipUpPer.text = "0%";
            }

            // 강화 금액
            int iUpgradePrice = 0;
            if( m_pTargetEquip != null )
            {
                // The price depends only on the target, so it shows as soon as a target is picked,
                // even before a material is chosen.
                iUpgradePrice = m_pTargetEquip.GetUpgradePrice();
            }
            m_iUpgradePrice = iUpgradePrice;
            m_pEquipUpGold.text = SubUtil.GetCommaNum(iUpgradePrice);

            RefreshEquipSlotList();
        }
    }

    public void OnEquipSellLastBtnClick()
    {
        // An empty selection sends nothing, so the sell request always carries at least one id
        // when started from here.
        if (m_kSelectedList.Count <= 0)
        {
            return;
        }

        m_pLoadingPanel.SetActive(true);
        StartCoroutine(RequestWebEquipSell());
    }

    public void OnEquipSellBtnClick()
    {
        if (m_pEquipSetPanel2.activeSelf == true)
        {
            return;
        }
        m_pEquipSellPanel.SetActive(true);
    }

    public void OnEquipSellCancelClick()
    {
        m_kSelectedList.Clear();
        m_iSellPrice = 0;
        m_pEquipSellGold.text = "0";
        m_pEquipSellPanel.SetActive(false);
        RefreshEquipSlotList();
    }

    public void OnEquipSetupBtnClick()
    {
        EquipmentOwn pEo = m_pSelectedEquip;
        m_pEquipSetPanel1.SetActive(false);
        // Unequipping happens locally at once. Equipping opens the second panel, and the actual
        // placement waits for a mount slot click in OnEquipedSlotClick.
        if (PlayerManager.GetInst().GetEquipedMap().ContainsValue(pEo) == true)
        {
            PlayerManager.GetInst().RemoveEquiped(pEo);
        }
        else
        {
            m_pEquipSetPanel2.SetActive(true);
            RefreshEquipDialog(m_pEquipSetPanel2.transform.GetChild(1).gameObject, pEo);
        }

        RefreshEquipSlotList();
    }

    void RefreshEquipDialog(GameObject pDialog, EquipmentOwn pEo)
    {
        // 이름
        pDialog.transform.GetChild(1).GetComponent<UILabel>().text = pEo.GetEquip().GetName();

        // 버튼
        if (m_pEquipSetPanel1.active == true)
        {
            if (PlayerManager.GetInst().GetEquipedMap().ContainsValue(pEo) == true)
            {
                pDialog.transform.GetChild(2).GetChild(0).GetComponent<UISprite>().spriteName = "equipment_dialogbox_unequip_btn";
                pDialog.transform.GetChild(2).GetComponent<UIButton>().normalSprite = "equipment_dialogbox_unequip_btn";
                pDialog.transform.GetChild(2).GetChild(1).GetComponent<UILabel>().text = "장착해제";
            }
            else
            {

                pDialog.transform.GetChild(2).GetChild(0).GetComponent<UISprite>().spriteName = "equipment_dialogbox_equip_btn";
                pDialog.transform.GetChild(2).GetComponent<UIButton>().normalSprite = "equipment_dialogbox_equip_btn";
                pDialog.transform.GetChild(2).GetChild(1).GetComponent<UILabel>().text = "장착하기";
            }
        }

        // 설명
        pDialog.transform.GetChild(4).GetComponent<UILabel>().text = pEo.GetEquip().GetExplain();

        // 스킬 밸류치
        string strSkillValue = pEo.GetEquip().GetSkillView();
        // Placeholders are numbered from 1. "%ip" is replaced first with the value times 100 and
        // then "%i" with the raw value. The reverse order would turn "%1p" into the number
        // followed by a stray "p". A first value of 0.25 turns "%1p" into "25" and "%1" into
        // "0.25".
        for (int i = 1; i <= pEo.GetFirstSkillValueCount(); i++)
        {
            strSkillValue = strSkillValue.Replace("%" + i + "p", (pEo.GetFirstSkillValue(i - 1) * 100).ToString() );
            strSkillValue = strSkillValue.Replace("%" + i, pEo.GetFirstSkillValue(i - 1).ToString());
        }


        pDialog.transform.GetChild(5).GetComponent<UILabel>().text = strSkillValue;

        // 아이템 슬롯 정보
        RefreshSlotInfo(pDialog.transform.GetChild(3).gameObject, pEo);
    }

    public void OnClickEquipUpgrade()
    {
        if( m_pTargetEquip == null ||
            m_pMaterialEquip == null )
        {
            return;
        }

        // Gold is checked on the client against the price stored when the target was picked. A
        // target already at its maximum level is refused with no message.
        if (PlayerManager.GetInst().isCheckGold(m_iUpgradePrice) == false)
        {
            OpenOkPanel(null, false, 0, "골드가 부족합니다.");
            return;
        }

        if (m_pTargetEquip.GetLevel() >= m_pTargetEquip.GetEquip().GetMaxLevel())
        {
            return;
        }

        m_pLoadingPanel.SetActive(true);
        StartCoroutine(RequestWebEquipUpgrade());
    }

    IEnumerator RequestWebEquipMount()
    {
        JsonObjectCollection pData = new JsonObjectCollection();
        JsonObjectCollection pSlot = new JsonObjectCollection("slot");
        for (int i = 0; i < m_pEquipedSlot.Length; i++)
        {
            EquipmentOwn pEquiped = PlayerManager.GetInst().GetEquiped(i);
            if (pEquiped != null)
            {
                // Builds {"slot": {"<index>": "<equipment id>", ...}} with only the occupied
                // slots, so an emptied slot is sent by leaving its key out.
                pSlot.Add(new JsonStringValue(i.ToString(), pEquiped.GetId() ));
            }
        }
        pData.Add(pSlot);

        string strApi = "equip/mount";
        WWW pEquipMountReq = WServer.GetInst().RequestT(strApi, pData.ToString());
        yield return pEquipMountReq;

        if (pEquipMountReq.error != null)
        {
            m_pLoadingPanel.SetActive( false );
            GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = true;

            OpenOkPanel(null, false, 0, pEquipMountReq.error);

            PlayerManager.GetInst().WebRequestNetError(pEquipMountReq, strApi);
            yield break;
        }

        // ParseEquipMountData reports whether the reply was accepted. Only then does MountComplete
        // move the snapshot forward, so a failed request leaves the changes pending for the next
        // attempt.
        bool bSuccess = PlayerManager.GetInst().ParseEquipMountData( pEquipMountReq.text );
        if (bSuccess == true)
        {
            MountComplete();
        }
        else
        {
            print("EquipMountFail");

            m_pLoadingPanel.SetActive(false);
            GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = true;
            OpenOkPanel(null, false, 0, "장비 장착에 실패했습니다.");
            PlayerManager.GetInst().WebRequestError(pEquipMountReq, strApi);
        }
    }

    void MountComplete()
    {
        for (int i = 0; i < m_pEquipedSlot.Length; i++)
        {
            // After this the live mounting and the snapshot match, so IsChangedMount returns false
            // until the next local change.
            m_kOldEquipMap[i] = PlayerManager.GetInst().GetEquiped(i);
        }

        if (m_isOnBack == true)
        {
            GoToBack();
        }
        else
        {
            m_pLoadingPanel.SetActive(false);
        }
    }

    IEnumerator RequestWebEquipSell()
    {
        JsonObjectCollection pData = new JsonObjectCollection();
        // The client-side total goes in as "sellGold", and the id array is left out when it is
        // empty.
        pData.Add(new JsonNumericValue("sellGold", m_iSellPrice));

        JsonArrayCollection pIds = new JsonArrayCollection("ids");
        foreach (var pEquipOwn in m_kSelectedList)
        {
            JsonStringValue pId = new JsonStringValue();
            pId.Value = pEquipOwn.GetId();
            pIds.Add(pId);
        }

        if (pIds.Count > 0)
        {
            pData.Add(pIds);
        }


        string strApi = "equip/sell";
        WWW pEquipSellReq = WServer.GetInst().RequestT(strApi, pData.ToString());
        yield return pEquipSellReq;

        if (pEquipSellReq.error != null)
        {
            m_pLoadingPanel.SetActive(false);

            OpenOkPanel(null, false, 0, pEquipSellReq.error);

            PlayerManager.GetInst().WebRequestNetError(pEquipSellReq, strApi);
            yield break;
        }

        bool bSuccess = PlayerManager.GetInst().ParseEquipSellData(pEquipSellReq.text);
        if (bSuccess == true)
        {
            SoundManager.GetSingleton().PlayShot("snd_sell");

            m_pEquipSellPanel.SetActive(false);

            m_pLoadingPanel.SetActive(false);
            // The total is passed before it is reset below, so the OK panel takes its sell-gold
            // branch and shows the amount.
            OpenOkPanel(null, false, m_iSellPrice, string.Empty);

            m_kSelectedList.Clear();
            m_iSellPrice = 0;
            m_pEquipSellGold.text = "0";

            RefreshEquipSlotList();

            // The grid was rebuilt with fewer entries, so the scroll view is reset to its start.
            m_pScrollView.ResetPosition();
        }
        else
        {
            print("EquipSellFail");

            m_pLoadingPanel.SetActive(false);

            OpenOkPanel(null, false, 0, "장비 판매에 실패했습니다.");

            PlayerManager.GetInst().WebRequestError(pEquipSellReq, strApi);
        }
    }

    IEnumerator RequestWebEquipUpgrade()
    {
        JsonObjectCollection pData = new JsonObjectCollection();
        pData.Add(new JsonStringValue("equipId", m_pTargetEquip.GetId() ));
        pData.Add(new JsonStringValue("materialEquipId", m_pMaterialEquip.GetId() ));

        print( pData.ToString() );

        string strApi = "equip/upgrade";
        WWW pEquipUpReq = WServer.GetInst().RequestT(strApi, pData.ToString());
        yield return pEquipUpReq;

        bool isSuccess = false;
        if (pEquipUpReq.error != null)
        {
            m_pLoadingPanel.SetActive(false);

            OpenOkPanel(null, false, 0, pEquipUpReq.error);

            PlayerManager.GetInst().WebRequestNetError(pEquipUpReq, strApi);
            yield break;
        }

        // The return value says whether the reply parsed. The out value says whether the upgrade
        // itself succeeded. A parsed failure still plays the effect and shows "failed" at the end.
        bool bSuccess = PlayerManager.GetInst().ParseEquipUpData(pEquipUpReq.text, out isSuccess);
        if (bSuccess == true)
        {
            SoundManager.GetSingleton().PlayShot("snd_item_up");

            m_isUpgradeSuccess = isSuccess;
            ShowUpgradeEffect();
        }
        else
        {
            print("EquipUpFail");

            m_pLoadingPanel.SetActive(false);
            OpenOkPanel(null, false, 0, "장비 강화에 실패했습니다.");

            PlayerManager.GetInst().WebRequestError(pEquipUpReq, strApi);
        }
    }

    /// <summary>
    /// First stage: the loading panel stays active but its first child is hidden and its second
    /// child made fully transparent while the glow tweens play on both slots.
    /// </summary>
    void ShowUpgradeEffect()
    {
        m_pLoadingPanel.transform.GetChild(0).gameObject.SetActive(false);
        m_pLoadingPanel.transform.GetChild(1).GetComponent<UISprite>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        m_pTargetSlot.transform.GetChild(6).gameObject.SetActive(true);
        m_pTargetSlot.transform.GetChild(6).GetComponent<TweenAlpha>().PlayForward();

        m_pMaterialSlot.transform.GetChild(6).gameObject.SetActive(true);
        m_pMaterialSlot.transform.GetChild(6).GetComponent<TweenAlpha>().PlayForward();
    }

    /// <summary>
    /// Second stage: both slots play their position tweens.
    /// </summary>
    public void ShowUpgradeEffect_LightEnd()
    {
        m_pTargetSlot.GetComponent<TweenPosition>().gameObject.SetActive(true);
        m_pTargetSlot.GetComponent<TweenPosition>().PlayForward();

        m_pMaterialSlot.GetComponent<TweenPosition>().gameObject.SetActive(true);
        m_pMaterialSlot.GetComponent<TweenPosition>().PlayForward();
    }

    /// <summary>
    /// Third stage: a particle effect is attached at the target slot's centre, the target fades,
    /// and the material slot is hidden.
    /// </summary>
    public void ShowUpgradeEffect_MoveEnd()
    {
        GameObject pEffect = Instantiate(EffectManager.GetInst().GetParticleObj("eft_equipLight")) as GameObject;
        pEffect.transform.parent = m_pTargetSlot.transform;
        pEffect.transform.localPosition = Vector3.zero;

        m_pTargetSlot.GetComponent<TweenAlpha>().gameObject.SetActive(true);
        m_pTargetSlot.GetComponent<TweenAlpha>().PlayForward();

        m_pMaterialSlot.SetActive(false);
    }

    /// <summary>
    /// Last stage: every tween is reset, the slots are shown again and the loading panel's look is
    /// restored for later requests. The result then opens, and the upgrade panel closes through
    /// OnCloseUpgradePanel.
    /// </summary>
    public void ShowUpgradeEffect_FadeOutEnd()
    {
        m_pTargetSlot.GetComponent<TweenPosition>().ResetToBeginning();
        m_pTargetSlot.GetComponent<TweenAlpha>().ResetToBeginning();

        m_pMaterialSlot.SetActive(true);
        m_pMaterialSlot.GetComponent<TweenPosition>().enabled = false;
        m_pMaterialSlot.GetComponent<TweenPosition>().ResetToBeginning();

        m_pTargetSlot.transform.GetChild(6).gameObject.SetActive(false);
        m_pTargetSlot.transform.GetChild(6).GetComponent<TweenAlpha>().ResetToBeginning();

        m_pMaterialSlot.transform.GetChild(6).gameObject.SetActive(false);
        m_pMaterialSlot.transform.GetChild(6).GetComponent<TweenAlpha>().ResetToBeginning();

        m_pLoadingPanel.SetActive(false);
        m_pLoadingPanel.transform.GetChild(0).gameObject.SetActive(true);
        m_pLoadingPanel.transform.GetChild(1).GetComponent<UISprite>().color = Color.white;


        OpenOkPanel(m_pTargetEquip, m_isUpgradeSuccess, 0, string.Empty);

        OnCloseUpgradePanel();
    }

    /// <summary>
    /// Has three modes: a non-null pEquip shows the upgrade result, a positive iSellGold shows the
    /// sale message, and anything else shows strText. OnOkPanelOkBtnClick hides all three parts
    /// again.
    /// </summary>
    public void OpenOkPanel(EquipmentOwn pEquip, bool isSuccess, int iSellGold, string strText)
    {
        m_pOkPanel.SetActive(true);

        if (pEquip != null)
        {
            m_pOkPanel.transform.FindChild("equipSlot").gameObject.SetActive(true);
            m_pOkPanel.transform.FindChild("equipSlot").GetComponent<equip_equipSlot>().RefreshItemScene(pEquip, equip_equipSlot.State.None);

            Transform pLabelTransform = m_pOkPanel.transform.FindChild("upgradeResult");
            pLabelTransform.GetComponent<UILabel>().applyGradient = true;

            string strUpgradeResult;
            if (isSuccess == true)
            {
                // Channels are written as 0 to 255 and divided by 255, because Color takes
                // components from 0 to 1.
                pLabelTransform.GetComponent<UILabel>().gradientTop = new Color(255.0f / 255.0f, 252.0f / 255.0f, 126.0f / 255.0f);
                pLabelTransform.GetComponent<UILabel>().gradientBottom = new Color(251.0f / 255.0f, 153.0f / 255.0f, 30.0f / 255.0f);
                pLabelTransform.GetComponent<UILabel>().effectColor = new Color(142.0f / 255.0f, 93.0f / 255.0f, 20.0f / 255.0f);
                strUpgradeResult = "강화 성공";
                // The item's current level is treated as the upgraded one. The skill text is
                // rendered one level lower for "before", and the level is then stepped back up for
                // "after". At level 3 the text is rendered at 2 and then at 3, and the item ends
                // at 3 again.
                pEquip.SetLevel(pEquip.GetLevel() - 1);
                string strBefSkillValue = pEquip.GetEquip().GetSkillView();
                for (int i = 1; i <= pEquip.GetFirstSkillValueCount(); i++)
                {
                    strBefSkillValue = strBefSkillValue.Replace("%" + i + "p", (pEquip.GetFirstSkillValue(i - 1) * 100).ToString());
                    strBefSkillValue = strBefSkillValue.Replace("%" + i, pEquip.GetFirstSkillValue(i - 1).ToString());
                }

                pEquip.SetLevel(pEquip.GetLevel() + 1);
                string strAftSkillValue = pEquip.GetEquip().GetSkillView();
                for (int i = 1; i <= pEquip.GetFirstSkillValueCount(); i++)
                {
                    strAftSkillValue = strAftSkillValue.Replace("%" + i + "p", (pEquip.GetFirstSkillValue(i - 1) * 100).ToString());
                    strAftSkillValue = strAftSkillValue.Replace("%" + i, pEquip.GetFirstSkillValue(i - 1).ToString());
                }

                pLabelTransform.GetChild(0).gameObject.SetActive(true);
                pLabelTransform.GetChild(0).GetChild(0).GetComponent<UILabel>().text = strBefSkillValue;
                pLabelTransform.GetChild(0).GetChild(1).GetComponent<UILabel>().text = strAftSkillValue;
                // On success the slot moves left to make room for the before and after labels. On
                // failure it stays centred.
                m_pOkPanel.transform.FindChild("equipSlot").transform.localPosition = new Vector3(-101.0f, 7.0f, 0.0f);
            }
            else
            {
                pLabelTransform.GetComponent<UILabel>().gradientTop = new Color(232.0f / 255.0f, 232.0f / 255.0f, 232.0f / 255.0f);
                pLabelTransform.GetComponent<UILabel>().gradientBottom = new Color(56.0f / 255.0f, 56.0f / 255.0f, 56.0f / 255.0f);
                pLabelTransform.GetComponent<UILabel>().effectColor = new Color(45.0f / 255.0f, 43.0f / 255.0f, 64.0f / 255.0f);
                strUpgradeResult = "강화 실패";
                pLabelTransform.GetChild(0).gameObject.SetActive(false);
                m_pOkPanel.transform.FindChild("equipSlot").transform.localPosition = new Vector3(0.0f, 7.0f, 0.0f);
            }

            pLabelTransform.gameObject.SetActive(true);
            pLabelTransform.GetComponent<UILabel>().text = strUpgradeResult;
        }
        else if (iSellGold > 0)
        {
            m_pOkPanel.transform.FindChild("result").gameObject.SetActive(true);
            m_pOkPanel.transform.FindChild("result").GetComponent<UILabel>().text = "장비를 판매하여\n" + iSellGold + " 골드를 얻었습니다!";
        }
        else
        {
            m_pOkPanel.transform.FindChild("result").gameObject.SetActive(true);
            m_pOkPanel.transform.FindChild("result").GetComponent<UILabel>().text = strText;
        }
    }

    public void OnOkPanelOkBtnClick()
    {
        m_pOkPanel.transform.FindChild("result").gameObject.SetActive(false);
        m_pOkPanel.transform.FindChild("equipSlot").gameObject.SetActive(false);
        m_pOkPanel.transform.FindChild("upgradeResult").gameObject.SetActive(false);
        // Gradient is switched off so the panel's next use starts without it. Only the upgrade
        // branch turns it on again.
        m_pOkPanel.transform.FindChild("upgradeResult").GetComponent<UILabel>().applyGradient = false;
        m_pOkPanel.SetActive(false);
    }

    public void OnCloseEquipSetDialog1()
    {
        m_pEquipSetPanel1.SetActive(false);
        m_pEquipSetPanel2.SetActive(false);
    }

    public void OnCloseUpgradePanel()
    {
        // OnUpgradeBtnClick clears the target, material and their slots and may send pending mount
        // changes. The panel it opens is then hidden again below.
        OnUpgradeBtnClick();
        m_iUpgradePrice = 0;
        m_pUpgradePanel.SetActive(false);
        RefreshEquipSlotList();
    }

    public void OnUpgradeBtnClick()
    {
        // No upgrade starts while the second set panel is waiting for a mount slot.
        if (m_pEquipSetPanel2.activeSelf == true)
        {
            return;
        }

        // Pending mount changes are sent first. With m_isOnBack false, MountComplete only hides
        // the loading panel.
        if (IsChangedMount() == true)
        {
            m_pLoadingPanel.SetActive(true);
            StartCoroutine(RequestWebEquipMount());
        }

        m_pUpgradePanel.SetActive(true);
        m_pMaterialEquip = null;
        m_pTargetEquip = null;
        m_pMaterialSlot.GetComponent<equip_equipSlot>().RefreshItemScene(null, equip_equipSlot.State.None);
        m_pTargetSlot.GetComponent<equip_equipSlot>().RefreshItemScene(null, equip_equipSlot.State.None);
    }

    public void OnEquipedSlotClick(GameObject pObj)
    {
        Dictionary<string, int> MountMap = new Dictionary<string, int>()
        {
            { "COpen", (int)CharDefine.MOUNT_SLOT.C },
            { "BOpen", (int)CharDefine.MOUNT_SLOT.B },
            { "AOpen", (int)CharDefine.MOUNT_SLOT.A },
            { "SOpen", (int)CharDefine.MOUNT_SLOT.S }
        };
        // Mount slot objects are identified by their GameObject name. Any name other than these
        // four throws KeyNotFoundException.
        int iMount = MountMap[pObj.name];


        if (m_pEquipSetPanel2.activeSelf == false)
        {
            // Without the second panel, a click on an occupied slot opens the dialog for the item
            // in it. An empty slot does nothing.
            if (PlayerManager.GetInst().GetEquipedMap().ContainsKey(iMount) == true )
            {
                OnEquipSlotClick(PlayerManager.GetInst().GetEquiped(iMount));
            }
        }
        else
        {
            // The change stays local until RequestWebEquipMount sends it.
            PlayerManager.GetInst().SetupEquipment(iMount, m_pSelectedEquip);
            RefreshEquipSlotList();
            m_pEquipSetPanel2.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds the whole grid from the player's equipment list on every call, so every slot state
    /// set through RefreshSlotInfo reflects the current selection, target, material and mounting.
    /// </summary>
    void RefreshEquipSlotList()
    {
        Character pChar = PlayerManager.GetInst().GetCurCharacter().GetChar();

        for (int i = 0; i < m_pEquipedSlot.Length; i++)
        {
            m_pEquipedSlot[i].GetComponent<equip_equipSlot>().RefreshScene();
        }

        // The count is read before the loop. DestroyImmediate removes the child at once, so index
        // 0 always holds the next child to delete.
        int childCount = m_pGrid.transform.childCount;
        for (int i = 0; i < childCount; i++)
        {
            Transform pObj = m_pGrid.transform.GetChild(0);
            DestroyImmediate(pObj.gameObject);
        }

        List<EquipmentOwn> pOldList = PlayerManager.GetInst().GetEquipList();
        for (int i = 0; i < pOldList.Count; i++)
        {
            EquipmentOwn pEo = pOldList[i];
            {
                GameObject pSlot = NGUITools.AddChild(m_pGrid.gameObject, m_pEquipSlot);
                pSlot.GetComponent<equip_equipSlot>().m_pSceneMaker = this;
                RefreshSlotInfo(pSlot, pEo); 
            }
        }

        // Shows the owned count against the maximum, for example "12 / 50".
        m_pEquipCount.text = PlayerManager.GetInst().GetEquipList().Count + " / " + PlayerManager.GetInst().GetEquipMaxCount();


        m_pGrid.Reposition();
    }
}
