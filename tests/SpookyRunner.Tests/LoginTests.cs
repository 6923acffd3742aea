using UnityEngine;
using Xunit;

public class LoginTests : GameTest
{
    [Fact]
    public void LoginSceneShowsItsBuild()
    {
        EngineLoop.LoadScene("Login");
        Frames(0.1f);
        Assert.Equal("Spooky Runner ver 1.6.4.0 Test Build(" + BuildSequenceNum.sequence + ")", Label("/SceneMaker/m_pPanel1/buildInfo"));
        Assert.Empty(EngineLoop.Errors);
    }
}
