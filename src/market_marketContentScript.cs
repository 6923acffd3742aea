/*
 * Builds one market slot from an emoticon: it sets the slot's sprite, shows a gold price or
 * "Special", marks owned items "Sold Out!", and passes the stored emoticon to market_sceneMaker
 * when clicked. InitContent must run before OnClick.
 */
using UnityEngine;
using Soomla.Store;

public class market_marketContentScript : MonoBehaviour
{
	Emoticon	m_pEmoticon;

	// Use this for initialization
	public void InitContent(Emoticon pEmoticon, bool bGold)
	{
        m_pEmoticon = pEmoticon;
        // Lets a drag that starts on this slot scroll the list.
        gameObject.AddComponent<UIDragScrollView>();
        GetComponent<UISprite>().spriteName = pEmoticon.GetSpriteName((int)EMOTICON_STATE.IDLE);
        GetComponent<UISprite>().MakePixelPerfect();
        transform.FindChild("BackGround/goldSprite").gameObject.SetActive(bGold);

        bool bBuy = PlayerManager.GetInst().HasEmoticon(pEmoticon.GetId());

        // Non-gold slots show "Special", centered at x 0.
        if (bGold == false)
        {
            transform.FindChild("BackGround/Label").GetComponent<UILabel>().text = "Special";
            Vector3 pos = transform.FindChild("BackGround/Label").localPosition;
            pos.x = 0.0f;
            transform.FindChild("BackGround/Label").localPosition = pos;
        }
        else
            transform.FindChild("BackGround/Label").GetComponent<UILabel>().text = pEmoticon.GetPriceGold().ToString();

        // Ownership is checked last, so "Sold Out!" replaces either price text and the button's
        // click delegates are cleared.
        if (bBuy)
        {
            transform.FindChild("BackGround/Label").GetComponent<UILabel>().text = "Sold Out!";
            GetComponent<UIButton>().onClick.Clear();
        }
	}

    public void OnClick()
    {
        // Looks up the object named "SceneMaker" on every click.
        GameObject pSceneMaker = GameObject.Find("SceneMaker");
        pSceneMaker.GetComponent<market_sceneMaker>().OnTouchContent(m_pEmoticon);
    }
}
