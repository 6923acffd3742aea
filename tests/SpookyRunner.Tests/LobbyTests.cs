/*
 * Checks the lobby after registration: the level and gold labels, the starting equipment count,
 * and that every lobby button reaches its scene and returns both through OnBack and through the
 * Escape key.
 */
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void LobbyShowsLevelAndGold()
    {
        RegisterNewPlayer(UniqueNick());
        Frames(0.1f);
        Assert.Equal("0", Label("PlayerStatus/LevelLabel"));
        Assert.Equal(SubUtil.GetCommaNum(PlayerManager.GetInst().GetGold()), Label("PlayerStatus/GoldLabel"));
        // GoldLabel uses comma grouping: 1000 gold reads "1,000".
        Assert.Equal("1,000", Label("PlayerStatus/GoldLabel"));
        Assert.Equal(3, PlayerManager.GetInst().GetEquipList().Count);
    }

    [Theory]
    [InlineData("OnPlay", "Mode")]
    [InlineData("OnChar", "Char")]
    [InlineData("OnShop", "Shop")]
    [InlineData("OnMarket", "Market")]
    [InlineData("OnEquip", "Equip")]
    [InlineData("OnPet", "Pet")]
    public void EachSceneOpensAndComesBack(string strHandler, string strScene)
    {
        RegisterNewPlayer(UniqueNick());
        GameObject.Find("/SceneMaker").SendMessage(strHandler);
        Frames(0.5f);
        Assert.Equal(strScene, Application.loadedLevelName);
        GameObject.Find("/SceneMaker").SendMessage("OnBack");
        Frames(0.5f);
        Assert.Equal("SLobby", Application.loadedLevelName);

        GameObject.Find("/SceneMaker").SendMessage(strHandler);
        Frames(0.5f);
        // Escape must return to the lobby just as OnBack does.
        EngineLoop.PressKey(KeyCode.Escape);
        Frames(0.5f);
        Assert.Equal("SLobby", Application.loadedLevelName);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ModeHomeComesBackToLobby()
    {
        RegisterNewPlayer(UniqueNick());
        GameObject.Find("/SceneMaker").SendMessage("OnPlay");
        Frames(0.5f);
        // OnHome from Mode also returns to the lobby.
        GameObject.Find("/SceneMaker").SendMessage("OnHome");
        Frames(0.5f);
        Assert.Equal("SLobby", Application.loadedLevelName);
    }
}
