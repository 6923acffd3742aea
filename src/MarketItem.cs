/// <summary>
/// Base record for items sold in the market: an id, image name, display name, description, and
/// prices in gold and for two app stores. The parameterless constructor marks an empty item with id
/// -1. The full constructor derives the image name from the id, for example id 7 gives
/// sprite_item_7, and GetSpriteName returns that name whatever type is passed.
/// </summary>
public class MarketItem
{
    protected int m_iId;
    protected string m_strImgName;
    protected string m_strShowName;
    protected string m_strExplain;
    protected float m_fPriceGold;
    protected float m_fPriceGoogle;
    protected float m_fPriceApple;

    public MarketItem()
    {
        this.m_iId = -1;
    }

    public MarketItem(int iId, string strShowName, string strExplain, float fPriceGold, float fPriceGoogle, float fPriceApple)
    {
        this.m_iId = iId;
        this.m_strImgName = "sprite_item_"+iId.ToString();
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
        return this.m_strImgName;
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
