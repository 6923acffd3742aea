/*
 * Holds a purchasable emoticon: its id, display name, description and three prices. It differs
 * from MarketItem in how sprite names are built, using separate market and in-game sprite names
 * derived from the id.
 */
using UnityEngine;

public class Emoticon : MarketItem
{
	public Emoticon(int iId, string strShowName, string strExplain, float fPriceGold, float fPriceGoogle, float fPriceApple)
    {
        // The parameterless base constructor runs first and sets the id to -1; the assignment here
        // overwrites it.
        this.m_iId = iId;
        this.m_strImgName = "sprite_item_" + iId.ToString();
        this.m_strShowName = strShowName;
        this.m_strExplain = strExplain;
        this.m_fPriceGold = fPriceGold;
        this.m_fPriceGoogle = fPriceGoogle;
        this.m_fPriceApple = fPriceApple;
    }
    public int GetId()
    {
        return this.m_iId;
    }

    public float GetPriceGold()
    {
        return this.m_fPriceGold;
    }

    public float GetPriceGoogle()
    {
        return this.m_fPriceGoogle;
    }

    public float GetPriceApple()
    {
        return this.m_fPriceApple;
    }

    public string GetSpriteName(int type = 0)
    {
        // Type 0 gives the market sprite, for example id 3 yields market_emoticon_3, and any other
        // value gives game_emoticon_3.
        if (type == 0)
            return "market_emoticon_" + this.m_iId.ToString();

        return "game_emoticon_" + this.m_iId.ToString();
    }

    public string GetShowName()
    {
        return this.m_strShowName;
    }

    public string GetExplain()
    {
        return this.m_strExplain;
    }
}
