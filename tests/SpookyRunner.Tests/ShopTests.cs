/*
 * Opens the Char, Shop and Market scenes from the lobby by sending their handler to the
 * SceneMaker, then checks both the scene's labels and the player record on the server. Me() finds
 * that record through the client's ticket, so a test can read server-side ownership and gold or
 * change them. Store purchases are simulated by raising the market-purchase event. Paid marks the
 * receipt paid on the server beforehand, while a receipt that was never marked tests the refusal
 * path. The message texts are compared exactly as the client shows them.
 */
using System.Collections.Generic;
using Soomla.Store;
using StandIn;
using UnityEngine;
using Xunit;

// The Char, Shop and Market scenes, opened from the lobby, against the server stand-in.
public class ShopTests : GameTest
{
    static Player Me() { return Server.Players.ByTicket[PlayerManager.GetInst().GetTicket()]; }
    static string Text(string strKey) { return LanguageManager.GetInst().GetText(strKey); }
    static void Send(string strMethod) { GameObject.Find("/SceneMaker").SendMessage(strMethod); }
    static Transform Child(string strPath, int i) { return GameObject.Find(strPath).transform.GetChild(i); }

    /// <summary>
    /// A non-zero iGivenChar gives that character on both the server and the client, because
    /// ownership known only to the client is refused when mounting.
    /// </summary>
    static void Open(string strHandler, int iGivenChar = 0)
    {
        RegisterNewPlayer(UniqueNick());
        if (iGivenChar != 0) { Me().Characters[iGivenChar] = 1; PlayerManager.GetInst().AddNewChar(iGivenChar); }
        Send(strHandler);
        // Gives the scene half a second to load before the test reads it.
        Frames(0.5f);
    }

    // The player scrolls the carousel to the i-th character.
    static void CenterOn(int i)
    {
        GameObject.Find("/SceneMaker/m_pGrid").GetComponent<UICenterOnChild>().CenterOn(Child("/SceneMaker/m_pGrid", i));
    }

    // The store's receipt of a purchase (only a test raises it).
    static void Purchase(string strItemId, string strReceipt)
    {
        // The receipt goes in as originalJson; the other entries are fixed values.
        StoreEvents.RaiseMarketPurchase(SoomlaStore.GetItem(strItemId), "", new Dictionary<string, string>
            { { "originalJson", strReceipt }, { "signature", "sig" }, { "orderId", "GPA.1" }, { "purchaseToken", "token" } });
    }

    // A paid purchase: its receipt is first marked paid on the server.
    static void Paid(string strItemId)
    {
        // A new Guid for each purchase keeps one test's paid receipt from matching another's.
        string strReceipt = System.Guid.NewGuid().ToString();
        Server.MarkPaid(strReceipt);
        Purchase(strItemId, strReceipt);
    }

    [Fact]
    public void CharCarouselMountsAnotherOwnedCharacter()
    {
        Open("OnChar", 101);
        // The carousel holds 13 characters; with 101 given, the player owns 2 of them.
        Assert.Equal(13, GameObject.Find("/SceneMaker/m_pGrid").transform.childCount);
        Assert.Equal(Text("CHARNAME_100"), Label("/SceneMaker/m_pCharName"));
        Assert.Equal("\"" + Text("CHARVOICE_100") + "\"", Label("/SceneMaker/m_pCharExplain"));
        Assert.Equal("2/13", Label("UI Root/Panel1/CharCount"));
        CenterOn(1);
        Assert.Equal(Text("CHARNAME_101"), Label("/SceneMaker/m_pCharName"));
        // Confirming an owned character mounts it on the server and returns to the lobby.
        Send("OnCharacterChoiceOk");
        RunUntil(() => Application.loadedLevelName == "SLobby");
        Assert.Equal(101, Me().MountCharacterCsvId);
        Assert.Equal(101, PlayerManager.GetInst().GetCurCharacter().GetChar().GetId());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void CharStoreAnswersUnpaidAndServerRefusesAnUnownedMount()
    {
        Open("OnChar");
        // Slot 12 shows its name as ??? instead of a real name.
        CenterOn(12);
        Assert.Equal("???", Label("/SceneMaker/m_pCharName"));
        CenterOn(2);
        // An unowned character shows its price on the confirm button. Confirming without a
        // purchase event brings up the failure notice.
        Assert.Equal(Text("CHARACTER_PRICE"), Label("/SceneMaker/m_pOkBtn/Label"));
        Send("OnCharacterChoiceOk");
        Assert.Equal("캐릭터 구매에 실패했습니다.", Label("/SceneMaker/m_pOkPanel/1/noticeLabel"));
        // The loading panel is closed again after the failure.
        Assert.False(GameObject.Find("/SceneMaker/m_pLoadingPanel").activeSelf);
        Send("OnOkBoxOkBtnClick");

        PlayerManager.GetInst().AddNewChar(101);  // known here, not to the server
        CenterOn(1);
        Send("OnCharacterChoiceOk");
        // The server rejects the mount, so the notice arrives later and the server's mount stays
        // 100.
        RunUntil(() => GameObject.Find("/SceneMaker/m_pOkPanel").activeSelf);
        Assert.Equal("캐릭터 장착에 실패했습니다.", Label("/SceneMaker/m_pOkPanel/1/noticeLabel"));
        Assert.Equal(100, Me().MountCharacterCsvId);
    }

    [Fact]
    public void CharPaidPurchaseBuysTheCharacter()
    {
        Open("OnChar");
        CenterOn(2);
        Paid("char_good_102");
        RunUntil(() => PlayerManager.GetInst().IsExistCharacter(102));
        // After the paid purchase the server records 102. The CharCount label still reads 2/13.
        Assert.Equal(1, Me().Characters[102]);
        Assert.Equal("2/13", Label("UI Root/Panel1/CharCount"));
        // Once 102 is owned, the button changes from the price to OK.
        Assert.Equal(Text("OK"), Label("/SceneMaker/m_pOkBtn/Label"));
    }

    [Fact]
    public void CharPurchaseWithAReceiptNotPaidIsRefused()
    {
        Open("OnChar");
        CenterOn(2);
        // This receipt was never marked paid, so the server refuses it and 102 is not added.
        Purchase("char_good_102", "made up");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pOkPanel").activeSelf);
        Assert.Equal("캐릭터 구매에 실패했습니다.", Label("/SceneMaker/m_pOkPanel/1/noticeLabel"));
        Assert.False(Me().Characters.ContainsKey(102));
    }

    [Fact]
    public void ShopPicksACharacterForGoldAndMountsIt()
    {
        Open("OnShop");
        Send("OnPickBtnClick");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pOkBtn").activeSelf);
        // The picked character is the last one in the client's list.
        int iPicked = PlayerManager.GetInst().GetCharacterList()[PlayerManager.GetInst().GetCharacterList().Count - 1].GetChar().GetId();
        Assert.Equal(Text("CHARNAME_" + iPicked), Label("/SceneMaker/m_pResultBg/title"));
        Assert.True(Me().Characters.ContainsKey(iPicked));
        // The pick takes all the gold, on the server and on the label alike.
        Assert.Equal(0, Me().Gold);
        Assert.Equal("0", Label("/SceneMaker/m_pGoldLabel"));
        Assert.False(GameObject.Find("/SceneMaker/m_pPickBtn").activeSelf);
        Send("OnPickedOkClick");
        RunUntil(() => Application.loadedLevelName == "SLobby");
        Assert.Equal(iPicked, Me().MountCharacterCsvId);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ShopPickWithoutGoldIsRefused()
    {
        Open("OnShop");
        // Only the server's gold is changed, so the refusal has to come from the server.
        Me().Gold = 999;
        Send("OnPickBtnClick");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pOkPanel").activeSelf);
        Assert.Equal("상점 - 구매에 실패했습니다.", Label("/SceneMaker/m_pOkPanel/Dialog/body"));
        // The player keeps only the character it started with, and the back button works again.
        Assert.Single(Me().Characters);
        Assert.True(GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void MarketBuysAnEmoticonForGold()
    {
        Open("OnMarket");
        Assert.Equal(13, GameObject.Find("/SceneMaker/m_pTable").transform.childCount);
        // Item 1 asks for confirmation before buying.
        Child("/SceneMaker/m_pTable", 1).SendMessage("OnClick");
        Assert.Equal(Text("ITEM_BUY") + "\n" + Text("EMOTICON_NAME_001") + " " + Text("EMOTICON_NAME"), Label("/SceneMaker/m_pYesNoPanel/Dialog/Label"));
        Send("OnYes");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pOkPanel").activeSelf);
        Assert.Equal(Text("ITEM_BUY_COMPLETE"), Label("/SceneMaker/m_pOkPanel/Dialog/body"));
        Assert.Equal(new[] { 1 }, Me().Emoticons);
        // The 500 spent is taken on the server and on the client alike, and the item is marked
        // sold out.
        Assert.Equal(500, Me().Gold);
        Assert.Equal(500, PlayerManager.GetInst().GetGold());
        Assert.Equal("Sold Out!", Child("/SceneMaker/m_pTable", 1).FindChild("BackGround/Label").GetComponent<UILabel>().text);
    }

    [Fact]
    public void MarketRefusesWithoutGoldAndTheStoreAnswersUnpaid()
    {
        Open("OnMarket");
        // Only the client's gold is lowered, so item 2 is refused on the client without asking the
        // server.
        PlayerManager.GetInst().OffsetGold(-600);
        Child("/SceneMaker/m_pTable", 2).SendMessage("OnClick");
        Assert.Equal(Text("LACK_GOLD"), Label("/SceneMaker/m_pOkPanel/Dialog/body"));
        Assert.False(GameObject.Find("/SceneMaker/m_pYesNoPanel").activeSelf);
        Send("OnOkPanelOkBtn");

        Child("/SceneMaker/m_pTable", 0).SendMessage("OnClick");
        Assert.True(GameObject.Find("/SceneMaker/m_pSpecialItem").activeSelf);
        // Buying the special pack with no purchase event shows the failure notice and closes the
        // pack.
        Send("OnBuySpecial");
        Assert.Equal("이모티콘 구매에 실패했습니다.", Label("/SceneMaker/m_pOkPanel/Dialog/body"));
        Assert.False(GameObject.Find("/SceneMaker/m_pSpecialItem").activeSelf);
        Frames(0.5f);
        Assert.Empty(Me().Emoticons);
        // The server's gold and emoticons are left unchanged.
        Assert.Equal(1000, Me().Gold);
    }

    [Fact]
    public void MarketPaidPurchaseGivesTheSpecialPack()
    {
        Open("OnMarket");
        Child("/SceneMaker/m_pTable", 0).SendMessage("OnClick");
        Paid("market_good_001");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pOkPanel").activeSelf);
        // The paid pack adds 12 emoticons, including emoticon 0, and changes the salesman sprite.
        Assert.Equal(12, Me().Emoticons.Count);
        Assert.True(PlayerManager.GetInst().HasEmoticon(0));
        Assert.Equal("market_chinese2", GameObject.Find("/SceneMaker/m_pSalesMan").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void MarketPaidPurchaseAfterBackGivesTheSpecialPack()
    {
        Open("OnMarket");
        Child("/SceneMaker/m_pTable", 0).SendMessage("OnClick");
        Send("OnBack");     // the pack closed while the store buys it
        Paid("market_good_001");
        RunUntil(() => GameObject.Find("/SceneMaker/m_pOkPanel").activeSelf);
        Assert.Equal(Text("ITEM_BUY_COMPLETE"), Label("/SceneMaker/m_pOkPanel/Dialog/body"));
        Assert.True(PlayerManager.GetInst().HasEmoticon(0));
    }
}
