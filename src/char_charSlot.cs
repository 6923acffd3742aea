/*
 * Fills one character slot with a user's thumbnail, id, grade badge and nation flag, or with a
 * waiting placeholder when there is no user. RefreshInfo looks up its sprite and label parts on
 * the first call. Every later call overwrites all of them, so it can be called again whenever the
 * user changes.
 */
using UnityEngine;

using System.Net.Json;

public class char_charSlot : MonoBehaviour {
    private UISprite    m_pCharSpr;
    private UILabel     m_pIdLabel;
    private UISprite    m_pNationSpr;
    private UISprite    m_pGradeBadge;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void RefreshInfo(User pUser) {        
        // The null check on the first field makes the lookup run only once. The children userId,
        // nation and gradeBadge must exist, or FindChild returns null and the chained GetComponent
        // throws.
        if (m_pCharSpr == null) {
			m_pCharSpr   = GetComponent<UISprite>();
            m_pIdLabel   = transform.FindChild("userId").GetComponent<UILabel>();
            m_pNationSpr = transform.FindChild("nation").GetComponent<UISprite>();
            m_pGradeBadge = transform.FindChild("gradeBadge").GetComponent<UISprite>();
        }

        if (pUser == null) {
            m_pCharSpr.spriteName = "result_lose_thumbnail";
			m_pCharSpr.MakePixelPerfect();
			m_pIdLabel.text = "Waiting..";
            m_pNationSpr.gameObject.SetActive(false);
            m_pGradeBadge.gameObject.SetActive(false);
        } else {
			m_pCharSpr.spriteName = "char_" + pUser.m_pCharInfo.GetChar().GetName() + "_thumnail";
			m_pCharSpr.MakePixelPerfect();
			m_pIdLabel.text = pUser.m_strId;

            // 티어 뱃지를 표시합니다.
            m_pGradeBadge.gameObject.SetActive(true);
            int iGradeBadgeId = pUser.m_iGradeBadge;
            m_pGradeBadge.spriteName = "ui_grade_" + iGradeBadgeId;

            // 국가 코드를 표시합니다.
			string strCountryCode = pUser.m_strNationCode;
            // When IsExistFlag rejects a code, the sprite falls back to game_flag_none.
            if (!SubUtil.IsExistFlag(strCountryCode)) {
                strCountryCode = "none";
            }
			m_pNationSpr.spriteName = "game_flag_" + strCountryCode;
            m_pNationSpr.gameObject.SetActive(true);
        }
      
	}
}
