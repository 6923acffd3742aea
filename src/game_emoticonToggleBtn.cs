/*
 * Shows and hides the emoticon panel. Start fills the table with one button per emoticon and marks
 * each by whether the player owns it. A click only sets a flag, and the next Update flips the
 * panel and its button sprite.
 */
using UnityEngine;

public class game_emoticonToggleBtn : MonoBehaviour
{
    const string SpritePanelOn = "game_emoticonx_btn";
    const string SpritePanelOff = "game_emoticon_btn";

    [SerializeField]
    GameObject m_pChildPanel;
    [SerializeField]
    UITable m_pTable;
    [SerializeField]
    GameObject m_pTableContent;

    bool m_bPressed;

	void Start ()
    {
        m_bPressed = false;

        foreach (var iter in EmoticonManager.GetInst().GetEmoticonInfoMap())
        {
            // Key 0 is left out of the table.
            if (iter.Key == 0)
                continue;
             
            GameObject pTableContent = NGUITools.AddChild(m_pTable.gameObject, m_pTableContent);
            pTableContent.GetComponent<game_emoticonBtn>().InitContent(iter.Value, PlayerManager.GetInst().HasEmoticon(iter.Value.GetId()));
        }

        m_pTable.Reposition();
	}
	
	void Update ()
    {
        // The flag holds a click until the next frame, where the panel is flipped once and the
        // flag is cleared.
        if(m_bPressed == true )
        {
            ActiveChange();
            m_bPressed = false;
        }
	}

    public void OnClick()
    {
        m_bPressed = true;
    }

    public void ActiveChange()
    {
        m_pChildPanel.SetActive( !m_pChildPanel.activeSelf );
        // The button sprite follows the panel's new state, so the open panel shows the close-style
        // sprite.
        if (m_pChildPanel.activeSelf == true)
        {
            GetComponent<UISprite>().spriteName = SpritePanelOn;
            GetComponent<UIButton>().normalSprite = SpritePanelOn;
        }
        else
        {
            GetComponent<UISprite>().spriteName = SpritePanelOff;
            GetComponent<UIButton>().normalSprite = SpritePanelOff;
        }
    }
}
