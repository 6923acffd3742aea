using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The tutorial: a first game against one AI on tuto_map, which the lobby starts for a player who has not played it.
public class TutorialTests : GameTest
{
    static game_sceneMaker Game { get { return GameObject.Find("/SceneMaker").GetComponent<game_sceneMaker>(); } }
    static Unit Me { get { return Game.m_pMe; } }
    /// <summary>
    /// Single: the tutorial has exactly one AI.
    /// </summary>
    static ComUnit Com { get { return Game.m_kCharList.Select(o => o.GetComponent<Unit>()).OfType<ComUnit>().Single(); } }
    static bool Touchable { get { return GameObject.Find("/SceneMaker/m_pTutorialPanel/touchIcon").activeSelf; } }
    /// <summary>
    /// This is null while the notice box is hidden, so no Text(n) matches then.
    /// </summary>
    static string Notice { get { return GameObject.Find("/SceneMaker/m_pTutorialPanel/noticeBg").activeSelf ? Label("/SceneMaker/m_pTutorialPanel/noticeBg/Label") : null; } }
    static string Text(string strKey) { return LanguageManager.GetInst().GetText(strKey); }
    static string Text(int iStep) { return Text("TUTORIALTEXT_" + iStep); }

    // A new player registers and the lobby opens the tutorial's first notice.
    static void StartTutorial()
    {
        Register(UniqueNick());
        // The lobby starts the tutorial by itself for a new player.
        RunUntil(() => Application.loadedLevelName == "Game" && Notice == Text(0));
    }

    // The tutorial's arrows on the map and its objects.
    static int Arrows()
    {
        // Only the active arrow clones are counted.
        return MapManager.GetInst().m_pMapInst.GetComponentsInChildren<Transform>().Count(t => t.name == "m_pArrow(Clone)" && t.gameObject.activeInHierarchy);
    }

    static void Touch()
    {
        GameObject.Find("/SceneMaker").SendMessage("TuturialNextStepTouch");
        EngineLoop.Frame(FRAME_TIME);
    }

    // Touches the notices as they come until the step's own shows.
    static void TouchTo(int iStep)
    {
        // Each touch waits for the touch icon. The loop stops untouched once the step's notice
        // shows, leaving the next Touch to dismiss it.
        for (RunUntil(() => Touchable); Notice != Text(iStep); RunUntil(() => Touchable)) Touch();
    }

    static string Tile(Unit pUnit)
    {
        int iX, iY;
        MapManager.GetInst().GetIsoTilePos(pUnit.m_kStartNetPos, out iX, out iY);
        return iX + "," + iY;
    }

    // Holds the joystick towards the target until the condition holds or a notice stops the player.
    static void Walk(Func<Vector2> kTarget, Func<bool> isThere)
    {
        RunUntil(() =>
        {
            // The stick is scaled to 0.9, short of a full push.
            Vector2 kDir = (kTarget() - AABB.V2(Me.m_kStartNetPos)).normalized * 0.9f;
            CNJoystick.SetInput(kDir.x, kDir.y);
            // A walk also stops when a notice wants a touch, so it never runs past a step.
            return isThere() || Touchable;
        });
        // Releasing the stick stops the unit.
        CNJoystick.SetInput(0, 0);
    }

    static void WalkTo(int x, int y)
    {
        Walk(() => MapManager.GetInst().GetTileCenterPos(x, y), () => Tile(Me) == x + "," + y);
    }

    [Fact]
    public void TheFirstStartPlaysTheTutorialToItsRewardOnce()
    {
        StartTutorial();
        TouchTo(110);
        Assert.True(Me.IsTagger());
        Assert.Equal(1, Arrows());                      // over checkpoint 1
        Touch();
        WalkTo(6, 22);                                  // checkpoint 1
        TouchTo(130);
        Assert.Equal(8, Arrows());                      // over the SP orbs
        TouchTo(150);
        Touch();
        foreach (int x in new[] { 5, 6, 7, 8 }) WalkTo(x, 28);    // six SP orbs
        WalkTo(8, 30);
        WalkTo(7, 30);
        TouchTo(170);
        Touch();
        WalkTo(9, 24);                                  // checkpoint 2
        TouchTo(190);
        Touch();
        WalkTo(10, 21);                                 // the good box
        TouchTo(220);
        Touch();
        WalkTo(12, 24);                                 // checkpoint 3, then the AI opens the curse box
        TouchTo(260);
        Assert.True(Me.IsOnBuff(Buff.BuffType.SightDecreaseAll_S));
        TouchTo(290);
        Assert.False(Me.IsOnBuff(Buff.BuffType.SightDecreaseAll_S));
        Touch();
        Assert.True(Com.IsOnTransparent());
        WalkTo(14, 28);                                 // checkpoint 4
        TouchTo(310);
        Touch();
        WalkTo(15, 30);                                 // the net
        TouchTo(370);
        Touch();
        // The stick points at the AI at half push while J is pressed.
        Vector2 kAim = (AABB.V2(Com.m_kStartNetPos) - AABB.V2(Me.m_kStartNetPos)).normalized * 0.5f;
        CNJoystick.SetInput(kAim.x, kAim.y);
        EngineLoop.PressKey(KeyCode.J);
        TouchTo(400);
        CNJoystick.SetInput(0, 0);
        Assert.True(Com.m_bStun);
        Touch();
        // The condition is never true, so the walk ends only when the tag's notice asks for a
        // touch.
        Walk(() => AABB.V2(Com.m_kStartNetPos), () => false);   // the tag
        TouchTo(430);
        Assert.True(Com.IsTagger());
        Touch();
        WalkTo(13, 42);                                 // checkpoint 6
        TouchTo(450);
        Touch();
        WalkTo(14, 44);                                 // the curse box
        TouchTo(490);
        Touch();
        WalkTo(15, 42);                                 // checkpoint 7
        TouchTo(510);
        Touch();
        WalkTo(16, 40);                                 // the bush
        TouchTo(550);
        Assert.True(Com.m_isOut);
        Touch();
        RunUntil(() => GameObject.Find("/SceneMaker/m_pResultPanel/resultBg/rankImg").GetComponent<UISprite>().spriteName == "lobby_medal1");

        GameObject.Find("/SceneMaker").SendMessage("ExitBtn");
        RunUntil(() => Application.loadedLevelName == "SLobby" && PlayerManager.GetInst().GetEquipList().Count > 0);
        // The start gold plus the one-time reward.
        Assert.Equal(SubUtil.GetCommaNum(StandIn.WebServer.StartGold + StandIn.WebServer.OnceRewardGold), Label("PlayerStatus/GoldLabel"));
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial", 0));

        // After a restart the lobby stays in SLobby for a second, so the tutorial does not start
        // again.
        Restart();
        EngineLoop.LoadScene("Login");
        RunUntil(() => Application.loadedLevelName == "SLobby" && PlayerManager.GetInst().GetEquipList().Count > 0);
        Frames(1);
        Assert.Equal("SLobby", Application.loadedLevelName);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ACheckpointOutOfOrderPushesBackAndADeathComesBack()
    {
        StartTutorial();
        TouchTo(110);
        Touch();
        // In the tutorial a unit that dies comes back in, at 25 HP.
        RunUntil(() => Me.m_isOut);                     // the tagger's HP runs out
        RunUntil(() => Notice == Text("TUTORIAL_DIE"));
        Assert.False(Me.m_isOut);
        Assert.Equal(25, Me.GetHp());
        Touch();
        Assert.Null(Notice);

        WalkTo(6, 22);
        TouchTo(150);
        Touch();
        WalkTo(9, 24);                                  // checkpoint 2 before the SP orbs
        Assert.Equal(Text(160), Notice);
        Assert.Equal("8,25", Tile(Me));                 // one tile back up-left
        Touch();
        Assert.Null(Notice);
        Assert.Empty(EngineLoop.Errors);
    }
}
