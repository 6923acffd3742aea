/*
 * Drives the Equip and Pet scenes the way a player would. Each test registers a new player and
 * opens a scene from the lobby by sending a handler name to the SceneMaker object. It then taps
 * grid items and dialog buttons, and checks both what the scene shows and the server's own record
 * of the player. Pm reads the client's PlayerManager, while Me reads the server's Player found
 * through the client's channel id, so a test can compare the two sides. Leave waits for the lobby
 * to load, and the server-side checks of mounts come after it.
 */
using StandIn;
using UnityEngine;
using Xunit;

public class EquipPetTests : GameTest
{
    static PlayerManager Pm { get { return PlayerManager.GetInst(); } }
    /// <summary>
    /// Looked up anew on each use through the channel id the current PlayerManager holds, so it
    /// still works after a Restart.
    /// </summary>
    static Player Me { get { return Server.Players.ByChannel[Pm.ChannelId]; } }
    static GameObject Find(string strPath) { return GameObject.Find("/SceneMaker/" + strPath); }
    static void Call(string strMethod) { GameObject.Find("/SceneMaker").SendMessage(strMethod); }
    /// <summary>
    /// Steps about 0.1 s of frames after the click, so the scene's reaction is in place before the
    /// next call or check.
    /// </summary>
    static void Tap(GameObject pObj) { pObj.SendMessage("OnClick"); Frames(0.1f); }
    /// <summary>
    /// Grid children are counted from 0 in their order under m_pGrid; the tests rely on a new
    /// player holding three items there.
    /// </summary>
    static GameObject Item(int i) { return Find("m_pGrid").transform.GetChild(i).gameObject; }

    static void Open(string strHandler)
    {
        Call(strHandler);
        Frames(0.5f);
    }

    static void Leave()
    {
        Call("OnBack");
        RunUntil(() => Application.loadedLevelName == "SLobby");
    }

    // the first item, through its dialog, into the C slot
    static void EquipFirstItem()
    {
        Tap(Item(0));
        Call("OnEquipSetupBtnClick");
        Tap(Find("m_pEquipedSlot/COpen"));
    }

    [Fact]
    public void EquipIntoOpenSlotAndTakeOut()
    {
        RegisterNewPlayer(UniqueNick());
        Open("OnEquip");
        Assert.Equal(3, Find("m_pGrid").transform.childCount);
        // Before anything is equipped, child 3 is hidden under COpen but shown under BOpen.
        Assert.False(Find("m_pEquipedSlot/COpen/3").activeSelf);
        Assert.True(Find("m_pEquipedSlot/BOpen/3").activeSelf);
        EquipFirstItem();
        // The C slot's child 4 takes the equipped item's sprite.
        Assert.Equal("equipment_item_1", Find("m_pEquipedSlot/COpen/4").GetComponent<UISprite>().spriteName);
        Leave();
        // The client's first item must now be the first id the server lists as mounted.
        Assert.Equal(Pm.GetEquipList()[0].GetId(), Me.MountEquips[0]);

        Open("OnEquip");
        // Tapping the filled slot opens the item dialog again; its button label changes, and the
        // same setup handler now takes the item out, leaving MountEquips empty.
        Tap(Find("m_pEquipedSlot/COpen"));
        Assert.Equal("장착해제", Label("/SceneMaker/m_pEquipSetPanel1/1/2/1"));
        Call("OnEquipSetupBtnClick");
        Leave();
        Assert.Empty(Me.MountEquips);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void SellSelectedItemsButNotEquipped()
    {
        RegisterNewPlayer(UniqueNick());
        Open("OnEquip");
        EquipFirstItem();
        // Sell mode: all three items are tapped, yet the sum shown is 300 and one item stays
        // afterwards, so the equipped one is not sold.
        Call("OnEquipSellBtnClick");
        Tap(Item(0));
        Tap(Item(1));
        Tap(Item(2));
        Assert.Equal("300", Label("/SceneMaker/m_pEquipSellGold"));
        Call("OnEquipSellLastBtnClick");
        RunUntil(() => Find("m_pOkPanel").activeSelf);
        Assert.Equal("장비를 판매하여\n300 골드를 얻었습니다!", Label("/SceneMaker/m_pOkPanel/result"));
        // A new player holds 1000 gold, so 1000 + 300 = 1300.
        Assert.Equal(1300, Pm.GetGold());
        Assert.Equal(1, Find("m_pGrid").transform.childCount);
        Assert.Single(Me.Equips);
    }

    [Fact]
    public void UpgradeTakesGoldAndMaterial()
    {
        RegisterNewPlayer(UniqueNick());
        Open("OnEquip");
        // Taken before the upgrade because the material item leaves the list, which drops from
        // three entries to two.
        EquipmentOwn pTarget = Pm.GetEquipList()[2];
        Call("OnUpgradeBtnClick");
        // The first tap picks the item to upgrade, the second the material.
        Tap(Item(2));
        Tap(Item(0));
        Assert.Equal("35%", Label("/SceneMaker/m_pEquipUpPer"));   // B on C: gap 1
        Assert.Equal("200", Label("/SceneMaker/m_pEquipUpGold"));
        Call("OnClickEquipUpgrade");
        RunUntil(() => Find("m_pOkPanel").activeSelf);
        // 1000 - 200 = 800: the price shown is taken whether the upgrade succeeds or not.
        Assert.Equal(800, Pm.GetGold());
        Assert.Equal(2, Pm.GetEquipList().Count);
        // The outcome is random, so the test checks that server and client agree on the level and
        // picks the expected label from that level.
        Assert.Equal(Me.Equips.Find(o => o.Id == pTarget.GetId()).Level, pTarget.GetLevel());
        Assert.Equal(pTarget.GetLevel() == 2 ? "강화 성공" : "강화 실패", Label("/SceneMaker/m_pOkPanel/upgradeResult"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void PetBuyLevelUpMountAndSell()
    {
        RegisterNewPlayer(UniqueNick());
        Me.Gold = 3000;   // 서버의 골드: 구매와 레벨업 둘 다 되게
        Open("OnPet");
        Tap(Item(0));
        Call("UpgradeBtnClick");
        // The first UpgradeBtnClick on a pet not yet owned buys it; the wait ends once the client
        // has a current pet, and 3000 - 1000 = 2000 is left.
        RunUntil(() => Pm.GetCurPet() != null);
        Assert.Equal(2000, Pm.GetGold());
        // A second click on the now owned pet levels it up and shows the notice.
        Call("UpgradeBtnClick");
        RunUntil(() => Find("m_pOkPanel").activeSelf);
        Assert.Equal("Bat\n레벨 2 으로 레벨업!", Label("/SceneMaker/m_pOkPanel/1/noticeLabel"));
        Leave();
        Assert.Equal(Me.Pets[0].Id, Me.MountPetId);

        Open("OnPet");
        // SellBtnClick followed by OnSellPet sells the pet: the pet map empties, gold reads 3000
        // again and the mounted id becomes an empty string.
        Call("SellBtnClick");
        Call("OnSellPet");
        RunUntil(() => Pm.GetPetMap().Count == 0);
        Assert.Equal(3000, Pm.GetGold());
        Assert.Empty(Me.Pets);
        Assert.Equal("", Me.MountPetId);
    }

    [Fact]
    public void MountedPetAndItemComeBackAtTheNextStart()
    {
        RegisterNewPlayer(UniqueNick());
        Open("OnPet");
        Tap(Item(0));
        Call("UpgradeBtnClick");
        RunUntil(() => Pm.GetCurPet() != null);
        Leave();
        Open("OnEquip");
        EquipFirstItem();
        Leave();

        // Restart clears the singletons but keeps PlayerPrefs, so loading Login logs the same
        // player in; the non-empty equip list shows the player's data has arrived.
        Restart();
        EngineLoop.LoadScene("Login");
        RunUntil(() => Application.loadedLevelName == "SLobby" && Pm.GetEquipList().Count > 0);
        Open("OnPet");
        // The mounted pet shows the equipped marker and the C slot shows its item, both rebuilt
        // from what the server kept.
        Assert.Equal("pet_status_equiped", Item(0).transform.Find("equip").GetComponent<UISprite>().spriteName);
        Leave();
        Open("OnEquip");
        Assert.Equal("equipment_item_1", Find("m_pEquipedSlot/COpen/4").GetComponent<UISprite>().spriteName);
        Assert.Equal("3 / 3", Label("/SceneMaker/m_pEquipCount"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void NotEnoughGemOrGoldSendsNothing()
    {
        RegisterNewPlayer(UniqueNick());
        Open("OnPet");
        Tap(Item(2));   // Owl: needLevel 5 > level 0, so gems
        // No gems are spent: the gem notice appears at once.
        Call("UpgradeBtnClick");
        Assert.Equal("젬이 부족합니다.", Label("/SceneMaker/m_pOkPanel/1/noticeLabel"));
        Tap(Item(0));   // Bat for all 1000 gold
        Call("UpgradeBtnClick");
        RunUntil(() => Pm.GetCurPet() != null);
        // With all 1000 gold spent on Bat, the level-up is refused.
        Call("UpgradeBtnClick");
        Assert.Equal("골드가 부족합니다.", Label("/SceneMaker/m_pOkPanel/1/noticeLabel"));
        Leave();

        Open("OnEquip");
        // Upgrading item 0 with item 1 at 0 gold is refused the same way.
        Call("OnUpgradeBtnClick");
        Tap(Item(0));
        Tap(Item(1));
        Call("OnClickEquipUpgrade");
        Assert.Equal("골드가 부족합니다.", Label("/SceneMaker/m_pOkPanel/result"));
        // Half a second of frames gives any request time to reach the server before its state is
        // checked: gold 0, one pet still at level 1, all three items.
        Frames(0.5f);
        Assert.Equal(0, Me.Gold);
        Assert.Single(Me.Pets);
        Assert.Equal(1, Me.Pets[0].Level);
        Assert.Equal(3, Me.Equips.Count);
    }

    [Fact]
    public void ASlotRefreshedWithAnotherStateHidesTheOldMarker()
    {
        RegisterNewPlayer(UniqueNick());
        Open("OnEquip");
        equip_equipSlot pSlot = Item(0).GetComponent<equip_equipSlot>();
        // Refreshing the same slot first as Selected and then as None must leave its third child
        // hidden.
        pSlot.RefreshItemScene(Pm.GetEquipList()[0], equip_equipSlot.State.Selected);
        pSlot.RefreshItemScene(Pm.GetEquipList()[0], equip_equipSlot.State.None);
        Assert.False(Item(0).transform.GetChild(2).gameObject.activeSelf);
    }
}
