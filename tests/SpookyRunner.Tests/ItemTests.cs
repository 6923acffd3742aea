/*
 * Plays a running round and checks how map objects, items and buffs act on units. The local unit
 * is moved with Stand or SetPosition and steered with CNJoystick and key presses. The other human
 * is moved only by sync messages the master socket sends. Each test then steps frames with
 * RunUntil, Wait or Frames and reads unit and map state.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Items, buffs and map objects in a round (graveyard_map, RoundTests' master socket as the other human).
public partial class RoundTests
{
    /// <summary>
    /// Single throws unless exactly one unit is neither a ComUnit nor the local unit.
    /// </summary>
    static Unit Other { get { return Units.Single(u => !(u is ComUnit) && u != Me); } }
    static GameObject MapObj(string strName) { return MapManager.GetInst().m_pMapInst.transform.Find(strName).gameObject; }
    /// <summary>
    /// Keeps the object's x and y and sets z to 0.
    /// </summary>
    static void Stand(GameObject pObj) { Me.SetPosition(new Vector3(pObj.transform.position.x, pObj.transform.position.y, 0)); }

    // The master's input: its unit stands at kPos.
    static void Sync(Master pMaster, Vector2 kPos, int iEmoticon = 0)
    {
        // Invariant formatting keeps '.' as the decimal mark in pos, and doubled braces are
        // literal braces. For kPos (1.5, -2) and no emoticon, the share holds "emoticonUse":0 and
        // "pos":[1.5,-2], with both skills and itemUse false.
        pMaster.Send("sync", FormattableString.Invariant($"{{\"share\":{{\"skill1\":false,\"skill2\":false,\"itemUse\":false,\"emoticonUse\":{iEmoticon},\"pos\":[{kPos.x},{kPos.y}],\"dir\":[0,0]}}}}"));
    }

    static Master StartSyncs()
    {
        Master pMaster = StartRound();
        // Waiting for m_fGamePlayTime above 0 means the round is running before the test moves or
        // syncs anything.
        RunUntil(() => MatchServer.GetInst().m_fGamePlayTime > 0);
        return pMaster;
    }

    [Fact]
    public void SpTilesAndItemBoxesGiveAndTheItemButtonUsesTheItem()
    {
        using Master pMaster = StartSyncs();
        // The tests set the map-object time stamp by hand: at 11 the SP tile can be taken for 6
        // SP, and by 31 it is active again.
        Game.MapObjectTimeStamp(11);
        GameObject pSp = MapObj("sp 1");
        Stand(pSp);
        RunUntil(() => !pSp.activeSelf);
        Assert.Equal(6, Me.GetAcquireSp());
        Game.MapObjectTimeStamp(31);
        Assert.True(pSp.activeSelf);

        ItemBox_obj pBox = MapObj("activeBox 0").GetComponent<ItemBox_obj>();
        Stand(pBox.gameObject);
        RunUntil(() => !pBox.IsEnable());
        while (Me.m_kOwnItem == null)       // a heal or SP from the box: open it again
        {
            // Each pass sets the stamp back to 11 so the box can be opened once more, until the
            // local unit holds an item.
            Game.MapObjectTimeStamp(11);
            RunUntil(() => !pBox.IsEnable());
        }
        Buff pItem = Me.m_kOwnItem;
        // J uses the held item: the hand empties, and the same Buff object shows in the buff list.
        EngineLoop.PressKey(KeyCode.J);
        RunUntil(() => Me.m_kOwnItem == null);
        Assert.Contains(pItem, Me.GetBuffList());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ABushOrTransparencyHidesAUnitButNotFromAScanner()
    {
        using Master pMaster = StartSyncs();
        Unit pOther = Other;
        // The renderer's enabled flag is what these tests read as shown or hidden.
        Renderer pShown = pOther.GetComponent<Renderer>();
        Bush_obj pBush = MapObj("bush 0").GetComponent<Bush_obj>();
        Sync(pMaster, pBush.transform.position);
        RunUntil(() => !pShown.enabled);
        // A unit in a bush records that bush's group number.
        Assert.Equal(pBush.GetGroupNum(), pOther.m_iBushGroup);

        // Scanner shows the hidden unit at once, and it hides again when the 0.5 s buff ends;
        // leaving the bush shows it for good.
        Me.AddBuff(new Buff(Me, Buff.BuffType.Scanner) { m_fDuringTime = 0.5f });
        Assert.True(pShown.enabled);
        RunUntil(() => !pShown.enabled);
        Sync(pMaster, MapManager.GetInst().GetStartPos(pOther.m_pUser.m_iSequence));
        RunUntil(() => pShown.enabled);

        // Transparent hides the unit at once, and it shows again after 0.5 s.
        pOther.AddBuff(new Buff(pOther, Buff.BuffType.Transparent) { m_fDuringTime = 0.5f });
        Assert.False(pShown.enabled);
        RunUntil(() => pShown.enabled);
    }

    [Fact]
    public void ATrapTakesHpAWarpTakesAKeyAndBlocksAreWalls()
    {
        using Master pMaster = StartSyncs();
        Unit pOther = Other;
        float fHp = pOther.GetHp();
        Sync(pMaster, MapObj("trap 0").transform.position);
        RunUntil(() => pOther.GetHp() < fHp);
        // The trap takes exactly 20 HP.
        Assert.Equal(fHp - 20, pOther.GetHp());

        Vector2 kFrom = MapObj("warp 0").transform.position, kTo = MapObj("warp 1").transform.position;
        Stand(MapObj("warp 0"));
        // Standing on warp 0 puts the local unit at warp 1's position.
        RunUntil(() => AABB.V2(Me.m_kStartNetPos) == kTo);
        Wait(0.3f);                         // its one key is used: it stays
        Assert.Equal(kTo, AABB.V2(Me.m_kStartNetPos));
        // Back on warp 0, nothing moves it: 0.3 s later it is still at kFrom, where Stand put it.
        Stand(MapObj("warp 0"));
        Wait(0.3f);
        Assert.Equal(kFrom, AABB.V2(Me.m_kStartNetPos));

        // The tile under every Block_obj must not count as a way.
        foreach (Block_obj pBlock in MapManager.GetInst().m_pMapInst.GetComponentsInChildren<Block_obj>())
        {
            int iX, iY;
            MapManager.GetInst().GetIsoTilePos(pBlock.transform.position, out iX, out iY);
            Assert.False(MapManager.GetInst().IsWay(iX, iY));
        }
    }

    [Fact]
    public void ACurseHitsEveryOtherUnitForItsTime()
    {
        using Master pMaster = StartSyncs();
        ComUnit pBot = Units.OfType<ComUnit>().First();
        // A reverse curse added to a bot lands on every other unit and not on the bot itself.
        pBot.AddBuff(new Buff(pBot, Buff.BuffType.CtrlReverseAll_S) { m_fDuringTime = 1 });
        Assert.All(Units, u => Assert.Equal(u != pBot, u.IsOnBuff(Buff.BuffType.CtrlReverseAll_S)));

        float fX = Me.m_kStartNetPos.x;
        // Right input while reversed moves the local unit left (x drops); once the buff ends, the
        // same input moves it right.
        CNJoystick.SetInput(0.5f, 0);
        Wait(0.5f);
        Assert.True(Me.m_kStartNetPos.x < fX);
        RunUntil(() => !Me.IsOnBuff(Buff.BuffType.CtrlReverseAll_S));
        Assert.DoesNotContain(Units, u => u.IsOnBuff(Buff.BuffType.CtrlReverseAll_S));
        fX = Me.m_kStartNetPos.x;
        Wait(0.3f);
        Assert.True(Me.m_kStartNetPos.x > fX);
    }

    [Fact]
    public void ANetAndALaidTrapStunTheOtherUnit()
    {
        using Master pMaster = StartSyncs();
        Unit pOther = Other;
        // The local unit stands one unit to the left of the other.
        Me.SetPosition(pOther.m_kStartNetPos - new Vector3(1, 0, 0));
        Me.EatItem(new Buff(Me, Buff.BuffType.NetAttack));
        CNJoystick.SetInput(0.1f, 0);       // the net flies the way the unit last moved
        // Moves right for 0.2 s and then stops, which aims the net at the other unit to the right.
        Wait(0.2f);
        CNJoystick.SetInput(0, 0);
        EngineLoop.PressKey(KeyCode.J);
        RunUntil(() => pOther.m_bStun);

        Me.EatItem(new Buff(Me, Buff.BuffType.Trap));
        EngineLoop.PressKey(KeyCode.J);
        // A laid trap shows as a Trap buff on the local unit; when the other unit is synced onto
        // that spot, the buff ends and the other unit is stunned.
        RunUntil(() => Me.IsOnBuff(Buff.BuffType.Trap));
        Vector2 kTrap = Me.m_kStartNetPos;
        // The local unit moves one unit above the other, off the trap it laid.
        Me.SetPosition(pOther.m_kStartNetPos + new Vector3(0, 1, 0));
        Sync(pMaster, kTrap);
        RunUntil(() => !Me.IsOnBuff(Buff.BuffType.Trap));
        Assert.True(pOther.m_bStun);
    }

    [Fact]
    public void EmoticonsShowOnTheUnitHereAndOnTheOtherClient()
    {
        using Master pMaster = StartSyncs();
        GameObject pToggle = GameObject.Find("/SceneMaker/m_pEmoticonToggleBtn");
        pToggle.SendMessage("OnClick");
        Frames(0.1f);
        game_emoticonBtn[] kButtons = pToggle.GetComponentsInChildren<game_emoticonBtn>();
        // The opened toggle holds 12 buttons with exactly one enabled; using that one shows sprite
        // game_emoticon_3 and closes the list.
        Assert.Equal(12, kButtons.Length);
        Assert.Single(kButtons, b => b.GetComponent<UIButton>().enabled).SendMessage("OnClick");
        RunUntil(() => Me.m_pEmoticon.gameObject.activeSelf);
        Assert.Equal("game_emoticon_3", Me.m_pEmoticon.spriteName);
        Assert.Empty(pToggle.GetComponentsInChildren<game_emoticonBtn>());

        // An emoticonUse of 5 in the master's sync shows game_emoticon_5 on the other unit.
        Sync(pMaster, MapManager.GetInst().GetStartPos(Other.m_pUser.m_iSequence), 5);
        RunUntil(() => Other.m_pEmoticon.gameObject.activeSelf);
        Assert.Equal("game_emoticon_5", Other.m_pEmoticon.spriteName);
    }

    // ... and are paid for once: the reward's gold shows the price taken.
    [Fact]
    public void TheReadyItemsSelectedGoIntoTheRoundAndArePaidFor()
    {
        RegisterNewPlayer(UniqueNick());
        GameObject.Find("/SceneMaker").SendMessage("OnPlay");
        Frames(0.5f);
        GameObject.Find("/SceneMaker/QuickStartBtn").SendMessage("OnClick");
        RunUntil(() => Application.loadedLevelName == "Ready");
        using Master pJoiner = new Master();
        // The second socket joins the ready room, so the round can start with two humans.
        RunUntil(() => UserManager.GetInst().GetUserCount() == 2);
        GameObject.Find("/SceneMaker/Items/1").SendMessage("OnClick");     // HP +10 %; not Full SP
        GameObject.Find("/SceneMaker/m_pPlayBtn").SendMessage("OnClick");
        // The joiner's start and standby let the round begin.
        pJoiner.Send("start", "{\"share\":{}}");
        pJoiner.Send("standby", "{}");
        RunUntil(() => Application.loadedLevelName == "Game" && Game.m_pMe != null && Me.GetHp() > 0);
        // A maximum of 110 HP and 0 SP follow from the HP item alone, and the ready item list is
        // emptied once the item applies.
        Assert.Equal(110, Me.GetHpMax());
        Assert.Equal(0, Me.GetAcquireSp());
        Assert.Empty(Me.m_pUser.m_kReadyItemList);

        // Takes all of the local unit's HP, then waits for a non-zero gold adder.
        Me.OffsetHp(-Me.GetHp());
        RunUntil(() => PlayerManager.GetInst().GetGoldAdder() != 0);
        Assert.Equal(5 - 300, PlayerManager.GetInst().GetGoldAdder());     // the reward's gold: 5 won, 300 paid
    }
}
