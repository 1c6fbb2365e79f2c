/*
 * Drives the GreenChakri scene through OpenGame and checks the screen text at object paths against
 * the server's answers and printed log. A typical test waits with UntilBetting for an open round,
 * issues click, rclick and key commands, and asserts the chip values, balance and notices that
 * follow. The users differ as the assertions show: 1001 starts with 100000 and 90 in winnings,
 * 1002 holds 20, and 1003's login check is refused.
 */
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class GreenChakriTests : GameTest
{
    [Fact]
    public void OpensWithResultsWheelWinningsAndTheDefaultChip()
    {
        OpenGame("1001");
        Until(() => Shown("totalWinText") == "90");
        Assert.Equal("100000", Shown("balanceText"));
        Assert.Equal("FUN1001", Shown("useridText"));
        Assert.Equal(new[] { "2", "6", "4", "8", "1", "5", "5", "2", "9", "0" }, ShownAll("resultHolders/ResBox(Clone)/resText"));
        Assert.Equal(new[] { "1x", "1x", "1x", "1x", "2x", "1x", "1x", "4x", "1x", "1x" }, ShownAll("resultHolders/ResBox(Clone)/rexEx"));
        // 72deg agrees with the 36 degrees per number checked later, with 2 as the first result
        // shown.
        Assert.Equal("<wheel> 72deg", Shown("SpinObj"));
        Assert.NotNull(Shown("chip2/glow"));
        Assert.Single(Player.ScreenText().Split('\n'), line => line.Contains("/glow"));
        Assert.True(server.Printed("joinRoom {\"roomId\":\"GreenChakri\""));
    }

    [Fact]
    public void ChoosingAChipMovesTheLight()
    {
        OpenGame("1001");
        Do("click chip50");
        Assert.NotNull(Shown("chip50/glow"));
        Assert.Null(Shown("chip2/glow"));
    }

    [Fact]
    public void BetsByClickAndKeyUpToTheLimit()
    {
        OpenGame("1001");
        UntilBetting();
        // Each bet uses the default chip of 2: 100000 - 2 - 2 = 99996, and the total is 4.
        Do("click 3", "key 5");
        Assert.Equal("2", Shown("3/playValueText"));
        Assert.Equal("2", Shown("5/playValueText"));
        Assert.Equal("99996", Shown("balanceText"));
        Assert.Equal("4", Shown("totalPlayText"));
        // With chip1000, number 3 goes 2, 1002, 2002, 3002, 4002, and the fifth click is refused.
        Do("click chip1000", "click 3", "click 3", "click 3", "click 3", "click 3");
        Assert.Equal("4002", Shown("3/playValueText"));
        Assert.Equal("Bet Limit Over", Shown("betInfoText"));
    }

    [Fact]
    public void BetsAreRefusedPastTheBalanceAndInAClosedRound()
    {
        OpenGame("1002");
        UntilBetting();
        // User 1002 holds 20, so a 50 chip is refused and nothing is placed.
        Do("click chip50", "click 1");
        Assert.Equal("Insufficient Balance", Shown("betInfoText"));
        Assert.Null(Shown("1/playValueText"));
        Until(() => Shown("betInfoText") == "No More Bet Please");
        // Once betting has closed even a 2 chip is refused, and the balance stays 20.
        Do("click chip2", "click 1");
        Assert.Null(Shown("1/playValueText"));
        Assert.Equal("20", Shown("balanceText"));
    }

    [Fact]
    public void RightClickTakesABetBack()
    {
        OpenGame("1001");
        UntilBetting();
        // Two chips of 2 with one taken back leave 2 on the number and 100000 - 2 = 99998.
        Do("click 4", "click 4", "rclick 4");
        Assert.Equal("2", Shown("4/playValueText"));
        Assert.Equal("99998", Shown("balanceText"));
    }

    [Fact]
    public void OkSubmitsTheBets()
    {
        OpenGame("1001");
        UntilBetting();
        Do("click chip10", "click 6", "click btnBetOk");
        Until(() => Shown("betInfoText") == "Bet Submit Success");
        // Both the screen and the server's point must show 100000 - 10 once the submitted bet is
        // charged.
        Until(() => Shown("balanceText") == "99990" && (string)server.Post("getUserByUserid", "userid", "1001")["point"] == "99990");
        Assert.Null(Shown("6/playValueText"));
    }

    [Fact]
    public void InfoClearsTheBets()
    {
        OpenGame("1001");
        UntilBetting();
        Do("click 8", "click btnInfo");
        Assert.Null(Shown("8/playValueText"));
        Until(() => Shown("balanceText") == "100000" && Shown("totalPlayText") == "0");
    }

    [Fact]
    public void ARoundCountsDownSpinsToTheResultAndPaysTheWin()
    {
        OpenGame("1001");
        UntilBetting();
        // A 2 chip goes on each of the ten numbers, 20 in all, so the win checked below does not
        // depend on the result number.
        Do("click 0", "click 1", "click 2", "click 3", "click 4", "click 5", "click 6", "click 7", "click 8", "click 9", "click btnBetOk");
        Until(() => Shown("betInfoText") == "Bet Submit Success");
        // Betting closes when the timer reads 10; the timer light is gone by 04, when btnInfo is
        // also shown off.
        Until(() => Shown("timerText") == "10");
        Assert.Equal("No More Bet Please", Shown("betInfoText"));
        Assert.NotNull(Shown("timerLight"));
        Until(() => Shown("timerText") == "04");
        Assert.Null(Shown("timerLight"));
        Assert.Equal("(off)", Shown("btnInfo").Split(' ').Last());
        // Only the log written after this mark is searched, so a sound4 from an earlier round
        // cannot satisfy the check.
        int mark = Log.Length;
        Until(() => Shown("gameSpinAnimationImage") != null);
        Until(() => Shown("gameSpinBonusImage") != null);
        var result = server.Post("getResults", "gm_id", "9", "record", "1")[0];
        int number = int.Parse((string)result["result_no"]);
        // Result 0 leaves the wheel unrotated; otherwise it turns 36 degrees per number, so 7
        // gives 252deg.
        Assert.Equal(number == 0 ? "<wheel>" : "<wheel> " + 36 * number + "deg", Shown("SpinObj"));
        Assert.Contains("Sound: sound4", Log.Substring(mark));
        string ex = (string)result["ex"];
        Assert.Equal(ex == "2" ? "<twoEx>" : ex == "4" ? "<fourEx>" : "<oneEx>", Shown("gameSpinBonusImage"));
        Until(() => Shown("resultHolders/ResBox(Clone)/resText") == number.ToString() && Shown("btnInfo") == "<button>");
        // The 90 already won plus 18 times the result's ex, with an empty ex counting as 1: ex 4
        // gives 90 + 72 = 162.
        int win = 90 + 18 * (ex == "" ? 1 : int.Parse(ex));
        Until(() => Shown("totalWinText") == win.ToString());
        Assert.Equal(win.ToString(), (string)server.Post("checkWin", "ur_id", "1")["code"]);
        Until(() => Shown("betInfoText") == "Place your chip");
        Assert.Equal("00", Shown("timerText"));
    }

    [Fact]
    public void ClaimAddsTheWinnings()
    {
        OpenGame("1001");
        Until(() => Shown("totalWinText") == "90");
        Do("click btnClaim");
        // Claiming moves the 90 into the balance: 100000 + 90 = 100090.
        Until(() => Shown("totalWinText") == "0" && Shown("balanceText") == "100090");
        Assert.True(server.Printed("drawClaimAll/ {\"gm_id\":\"9\",\"ur_id\":\"1\"}"));
    }

    [Fact]
    public void CloseLeavesTheRoomForTheLobby()
    {
        OpenGame("1001");
        Do("click btnClose");
        UntilScene("Dashboard", 3);
        Until(() => server.Printed("leaveRoom {\"roomId\":\"GreenChakri\""));
        // The socket disconnect is awaited after leaveRoom, within 3 seconds.
        Until(() => server.Printed("disconnect "), 3);
    }

    [Fact]
    public void RefusedLoginCheckGoesToLogin()
    {
        Player.SignIn("1003");
        // User 1003 is refused even when the game scene is loaded directly, without the lobby.
        Load("GreenChakri");
        UntilScene("Login", 3);
    }

    [Fact]
    public void NewLoginFromAnotherDeviceLogsOut()
    {
        OpenGame("1001");
        // A second socket client joins the room and sends NewLogin for user 1001; each send waits
        // until the server prints it, so the scene is checked only after the event has reached the
        // server.
        var other = new Dpoch.SocketIO.SocketIO($"ws://127.0.0.1:{server.port}/socket.io/?EIO=4&transport=websocket", 30000, 300000);
        other.Connect();
        other.Emit("joinRoom", JObject.Parse("{\"roomId\":\"GreenChakri\",\"message\":\"join\"}"));
        void NewLogin(string device)
        {
            var login = new RoomData { roomId = "GreenChakri", message = JsonConvert.SerializeObject(new Response { code = "1001", message = device }) };
            other.Emit("NewLogin", JObject.FromObject(login));
            Until(() => server.Printed("NewLogin " + JsonConvert.SerializeObject(login)));
        }
        // The game's own device identifier keeps the scene; another device sends it to Login and
        // forgets the saved user.
        NewLogin(SystemInfo.deviceUniqueIdentifier);
        Wait(1);
        Assert.Equal("GreenChakri", Scene);
        NewLogin("another-device");
        UntilScene("Login", 3);
        Assert.Null(new LocalStorage().getUsers());
    }

    [Fact]
    public void NetworkOffReturnsToTheLobbyWithTheNotice()
    {
        OpenGame("1001");
        Do("net off");
        UntilScene("Dashboard", 3);
        Assert.NotNull(Shown("dialogHolder/netPopupMessage(Clone)"));
    }

    [Fact]
    public void SocketClosedReturnsToTheLobbyWithTheNotice()
    {
        OpenGame("1001");
        // The server stops mid-game; GameTest.Dispose later disposes it again.
        server.Dispose();
        UntilScene("Dashboard", 5);
        Assert.NotNull(Shown("dialogHolder/netPopupMessage(Clone)"));
    }

    [Fact]
    public void FocusLostAndQuitSendStatusZero()
    {
        OpenGame("1001");
        AssertPauseAndQuitSendStatusZero();
    }

    [Fact]
    public void TimeFormatConverterGivesAmPm()
    {
        // Invariant culture fixes the AM/PM designators; input that does not parse as a time gives
        // the message text instead.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal("01:05 PM", GreenChakriManager.TimeFormatConverter.ConvertToAMPM("13:05:00"));
        Assert.Equal("Invalid Time Format", GreenChakriManager.TimeFormatConverter.ConvertToAMPM("1 pm"));
    }
}
