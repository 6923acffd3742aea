/*
 * Drives one button in the emoticon table. InitContent shows the emoticon's idle sprite and dims
 * the button, disabling its UIButton, when it isn't usable. A click uses the emoticon through the
 * game scene's player only when it is usable, then always asks the toggle button to close the
 * panel.
 */
using UnityEngine;

public class game_emoticonBtn : MonoBehaviour
{
    Emoticon m_pEmoticon;
    bool m_bActive;

    game_emoticonToggleBtn m_pToggleBtn;

	public void InitContent(Emoticon pEmoticon, bool bActive) {
        m_pEmoticon = pEmoticon;

        GetComponent<UISprite>().spriteName = pEmoticon.GetSpriteName((int)EMOTICON_STATE.IDLE);

        m_bActive = bActive;

        // The toggle is looked up three levels above, so the button must stay at that depth under
        // the toggle.
        m_pToggleBtn = transform.parent.parent.parent.GetComponent<game_emoticonToggleBtn>();

        if (bActive == false)
        {
            GetComponent<UISprite>().color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
            GetComponent<UIButton>().enabled = false;
        }
	} // ..InitContent.

    public void OnClick()
    {
        if (m_bActive == true)
        {
            game_sceneMaker pSceneMaker = GameObject.Find("SceneMaker").GetComponent<game_sceneMaker>();
            pSceneMaker.m_pMe.UseEmoticon(m_pEmoticon);
        }

        m_pToggleBtn.OnClick();
    }
}
