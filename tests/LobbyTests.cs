/*
 * Drives the Dashboard scene: saved player data and its refresh from the server, the game button's
 * delay, logout, the refused login of user 1003, the one-time connection notice, status on pause
 * and resume, and the list printed to the log.
 */
using UnityEngine;
using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void OpensWithTheSavedPlayerRefreshedFromTheServer()
    {
        Screen.SetResolution(2960, 1440, true);
        Player.SignIn("1001");
        var saved = new LocalStorage().getUsers();
        saved.point = "7";
        new LocalStorage().saveUsers(saved);
        // With the network off the saved point 7 is shown; once back on, the server's 100000
        // replaces it on screen and in storage.
        Do("net off");
        Load("Dashboard");
        Assert.Equal("7", Shown("balanceText"));
        Assert.Equal("FUN1001", Shown("useridText"));
        Assert.Equal("<background> scale 1.08x0.94", Shown("BGS"));
        Do("net on");
        Load("Dashboard");
        Until(() => Shown("balanceText") == "100000" && Status("1001") == "1");
        Assert.Equal("100000", new LocalStorage().getUsers().point);
    }

    [Fact]
    public void GreenChakriButtonOpensTheGameAfterOneSecond()
    {
        OpenLobby("1001");
        Do("click btnGreenChakri");
        // At 0.7 seconds the lobby is still shown; the game follows within one more second.
        Wait(0.7);
        Assert.Equal("Dashboard", Scene);
        UntilScene("GreenChakri", 1);
    }

    [Fact]
    public void LogoutForgetsThePlayer()
    {
        OpenLobby("1001");
        Wait(1);
        Do("click btnLogout");
        UntilScene("Login", 3);
        Assert.Null(new LocalStorage().getUsers());
    }

    [Fact]
    public void RefusedLoginCheckGoesToLogin()
    {
        OpenLobby("1003");
        UntilScene("Login", 3);
    }

    [Fact]
    public void ConnectionLostNoticeShowsOnce()
    {
        Player.SignIn("1001");
        // The saved net message makes the notice appear once; the next load shows none.
        new LocalStorage().saveNetMessage("yes");
        Load("Dashboard");
        Assert.NotNull(Shown("dialogHolder/netPopupMessage(Clone)"));
        Load("Dashboard");
        Assert.Null(Shown("dialogHolder/netPopupMessage(Clone)"));
    }

    [Fact]
    public void PauseAndQuitSendStatusZeroAndResumeOne()
    {
        OpenLobby("1001");
        AssertPauseAndQuitSendStatusZero();
        Do("resume");
        Until(() => Status("1001") == "1");
    }

    [Fact]
    public void TestComponentPrintsTheList()
    {
        OpenLobby("1001");
        // The list is written to standard error, which Log captures.
        Assert.Contains("{\"id\":\"9\",\"name\":\"Name 9\",\"age\":\"Age 9\",\"hobby\":\"Hobby 9\"}]", Log);
        Assert.Contains("Age 0\n", Log.Replace("\r", ""));
    }
}
