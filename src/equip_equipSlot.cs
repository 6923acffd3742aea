/*
 * Drives one equipment slot widget in two modes. RefreshScene shows the item equipped in slot
 * m_iSlotNum and adds a lock overlay for slots at or beyond the current character's maximum.
 * RefreshItemScene shows any owned item, with a marker chosen by State. Clicks pass the shown item
 * to the scene maker found at /SceneMaker, but only in item mode: RefreshScene sets m_isSlot to
 * true and nothing here sets it back. The widget relies on fixed child indices: 0 is the level
 * label, 1 the equipped marker, 2 the status marker, 3 the lock overlay and 4 the item image.
 */
using UnityEngine;

public class equip_equipSlot : MonoBehaviour {
    public enum State {
        None,
        Equiped,
        UpgradeTarget,
        Material,
        Selected,
    }

    private EquipmentOwn    m_pMe;
    public equip_sceneMaker m_pSceneMaker;
    /// <summary>
    /// Stays false until RefreshScene runs, and once it is true OnClick ignores clicks.
    /// </summary>
    private bool            m_isSlot;
    /// <summary>
    /// Zero-based slot index. It is compared with the character's maximum slot count and mapped to
    /// a letter when the slot is locked.
    /// </summary>
    public int              m_iSlotNum;
	// Use this for initialization
	void Start () {
        m_pSceneMaker = GameObject.Find("/SceneMaker").GetComponent<equip_sceneMaker>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnClick() {
		SoundManager.GetSingleton().PlayShot("snd_button_beep");
        if (m_pSceneMaker != null) {
            if (m_isSlot == false) {
                // An empty item slot has a null m_pMe, so clicking it does nothing.
                if (m_pMe != null) {
                    m_pSceneMaker.OnEquipSlotClick(m_pMe);
                }
            }
        }
    }

    public void RefreshScene() {
        m_isSlot = true;
        EquipmentOwn pEo = PlayerManager.GetInst().GetEquiped(m_iSlotNum);
        if (pEo != null) {
            // 지금 장착하고 있음.
            m_pMe = pEo;
            
            // 지급 장착하고 있는 템. 그라데이션 바꾸고, 강 레벨 런쳐주고, 이미지 새로 만들어줌.
            GetComponent<UISprite>().spriteName = "equipment_grade_" + pEo.GetEquip().GetClass();
            transform.GetChild(0).gameObject.SetActive(true);
            // Level 1 shows no label, and higher levels show one less than the level, e.g. level 3
            // displays +2.
            if(pEo.GetLevel() > 1) {
                transform.GetChild(0).GetComponent<UILabel>().text = "+" + (pEo.GetLevel() - 1).ToString();
            } else {
                transform.GetChild(0).GetComponent<UILabel>().text = string.Empty;
            }

            transform.GetChild(4).gameObject.SetActive(true);
            transform.GetChild(4).GetComponent<UISprite>().spriteName = "equipment_item_" + pEo.GetEquip().GetImgId();
			transform.GetChild(4).GetComponent<UISprite>().MakePixelPerfect ();
        } else {
            // 비어 있을때.
            GetComponent<UISprite>().spriteName = "equipment_slot_empty";
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(4).gameObject.SetActive(false);
        }
		// 그래서 Normal sprite 도 맞추기.
		GetComponent<UIButton>().normalSprite = GetComponent<UISprite>().spriteName;
        
        // ------------ 슬롯 잠김을 처리 ------------ //
        int iMaxSlotNum = PlayerManager.GetInst().GetCurCharacter().GetChar().GetMaxSlot();
        // Slots below the maximum are open. With a maximum of 2, slots 0 and 1 are open, while
        // slots 2 and 3 are locked and labelled A+ and S.
        if (m_iSlotNum < iMaxSlotNum) {
            transform.GetChild(3).gameObject.SetActive(false);
        } else {
            transform.GetChild(3).gameObject.SetActive(true);
            transform.GetChild(3).GetComponent<UISprite>().spriteName = "equipment_slot1_locked";
            string strSlotLabel = string.Empty;

            // Slot numbers outside 0 to 3 leave the letter empty, so the label shows only the
            // fixed suffix.
            if (m_iSlotNum == 0) {
                strSlotLabel = "B";
            } else if (m_iSlotNum == 1) {
                strSlotLabel = "A";
            } else if (m_iSlotNum == 2) {
                strSlotLabel = "A+";
            } else if (m_iSlotNum == 3) {
                strSlotLabel = "S";
            }

            transform.GetChild(3).GetChild(0).GetComponent<UILabel>().text = strSlotLabel + "등급\n이상 오픈";
        }      
	}

    public void RefreshItemScene(EquipmentOwn pEo, State eState) {
        m_pMe = pEo;
        // Both markers are cleared first, so a reused widget does not keep a marker from its
        // previous state.
        transform.GetChild(1).gameObject.SetActive(false);
        transform.GetChild(2).gameObject.SetActive(false);

        if (pEo == null) {
            GetComponent<UISprite>().spriteName = "equipment_slot_empty";
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(false);
            transform.GetChild(4).gameObject.SetActive(false);   
			transform.GetChild(5).gameObject.SetActive(false);	
            transform.GetChild(7).gameObject.SetActive(false);
        } else {
            GetComponent<UISprite>().spriteName = "equipment_grade_" + pEo.GetEquip().GetClass();
            transform.GetChild(0).gameObject.SetActive(true);
            if (pEo.GetLevel() > 1) {
                transform.GetChild(0).GetComponent<UILabel>().text = "+" + (pEo.GetLevel() - 1).ToString();
            } else {
                transform.GetChild(0).GetComponent<UILabel>().text = string.Empty;
            }

            transform.GetChild(4).gameObject.SetActive(true);
            transform.GetChild(4).GetComponent<UISprite>().spriteName = "equipment_item_" + pEo.GetEquip().GetImgId();
            transform.GetChild(4).GetComponent<UISprite>().MakePixelPerfect();
            // Unlike the other parts, newBadge is looked up by name rather than by index.
            transform.FindChild("newBadge").gameObject.SetActive(pEo.IsNewBadge());
        }
        GetComponent<UIButton>().normalSprite = GetComponent<UISprite>().spriteName;


        // ------------ SELECTOR를 셋팅함 ------------ //
        if (eState == State.Equiped) {
            transform.GetChild(1).gameObject.SetActive(true);
        } else if (eState == State.UpgradeTarget) {
            // The base-item marker is skipped when this widget is itself the scene maker's target
            // slot. The material check below does the same for the material slot. m_pSceneMaker
            // must already be set, which Start does.
            if (m_pSceneMaker.m_pTargetSlot != gameObject) {
                transform.GetChild(2).gameObject.SetActive(true);
                transform.GetChild(2).GetComponent<UISprite>().spriteName = "equipment_lvupbox_status_baseitem";
            }
        } else if (eState == State.Material) {
            if (m_pSceneMaker.m_pMaterialSlot != gameObject) {
                transform.GetChild(2).gameObject.SetActive(true);
                transform.GetChild(2).GetComponent<UISprite>().spriteName = "equipment_lvupbox_status_materialitem";
            }
        } else if (eState == State.Selected) {
            transform.GetChild(2).gameObject.SetActive(true);
            transform.GetChild(2).GetComponent<UISprite>().spriteName = "equipment_status_selected";
        }
        // ------------ SELECTOR를 셋팅함 끗 ------------ //
    }
}
