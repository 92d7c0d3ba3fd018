/*
 * Drives the lobby shell through the test Client: connecting, logging in, the lobby tabs, the
 * header's buttons and toggles, popups and the pushes the server sends. Most tests start a fresh
 * Client and call Connected or Login before anything else. Tests that check what survives a
 * restart call Player.Quit, Engine.Reset and Player.Build in that order, connect again, and read
 * PlayerPrefs under keys built from Application.identifier. Server-side steps go through c.Server,
 * its options and its operator commands, and each check waits on a screen text or a state through
 * Until or UntilShown.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Aptitude;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    /// <summary>The lobby's jobs: connecting, logging in, the lobby, the header and the server's pushes.</summary>
    public class ShellTests
    {
        [Fact]
        public void ConnectingEnablesTheLoginFields()
        {
            using (var c = new Client())
            {
                // Once connected, the login fields accept input and the retry panel is hidden.
                c.Connected();
                Assert.True(UIManager.Instance.loginPanel.userNameField.interactable);
                Assert.False(UIManager.Instance.retryConnectionPanel.activeSelf);
            }
        }

        [Fact]
        public void WithoutAServerTheRetryPanelThenTheNetworkErrorPanelShow()
        {
            // With start false nothing answers. The client first shows that it is connecting, then
            // within 10 seconds the network error, with the login fields still locked.
            using (var c = new Client(start: false))
            {
                c.UntilShown("Connecting to the server...");
                c.UntilShown("Network error: unable to reach the server", 10);
                Assert.False(UIManager.Instance.loginPanel.userNameField.interactable);
            }
        }

        [Fact]
        public void LoggingInOpensTheLobbyWithTheAccountsGames()
        {
            using (var c = new Client())
            {
                // retailer2 logs in to a balance of 5000.00. The lobby as first shown lists TC1
                // but not STW1, JJ1 appears under Tab0, and SC1 appears in neither view.
                c.Login("retailer2", "abcd");
                string lobby = c.Show();
                Assert.Contains("usernameTxt: Welcome, RETAILER2", lobby);
                Assert.Contains("balChipTxt: 5000.00", lobby);
                Assert.Contains("TC1/label: TC1", lobby);
                Assert.DoesNotContain("STW1", lobby);
                c.Do("click Tab0");
                Assert.Contains("JJ1/label: JJ1", c.Show());
                Assert.DoesNotContain("SC1", c.Show());
            }
        }

        /// <summary>
        /// The cases are empty fields, a wrong password and an unknown user. Each error text is
        /// matched exactly as shown, and the lobby stays in LOGIN.
        /// </summary>
        [Theory]
        [InlineData("", "", "Empty username or password..")]
        [InlineData("retailer1", "bad", "Incorrect pasword")]
        [InlineData("nobody", "x", "Invalid Username")]
        public void EachLoginErrorShowsItsText(string user, string password, string error)
        {
            using (var c = new Client())
            {
                c.Connected();
                c.Do("type userNameField " + user, "type passwordField " + password, "click loginBtn");
                c.UntilShown("errorTxt: " + error);
                Assert.Equal(LobbyState.LOGIN, UIManager.Instance.lobbyState);
            }
        }

        [Fact]
        public void AnAccountLoggedInElsewhereIsRefused()
        {
            // A second connection on the same SFS port logs retailer1 in with a raw one-line JSON
            // login and reads its one-line reply before the client tries the same account.
            using (var c = new Client())
            using (var other = new TcpClient("127.0.0.1", c.Server.Options.SfsPort))
            {
                var w = new StreamWriter(other.GetStream()) { AutoFlush = true };
                w.WriteLine("{\"op\":\"login\",\"zone\":\"GamingSSPHP\",\"user\":\"retailer1\",\"pass\":\"1234\",\"params\":{\"game_version\":[\"t\",\"1.0.0\"]}}");
                new StreamReader(other.GetStream()).ReadLine();
                c.Connected();
                c.Do("type userNameField retailer1", "type passwordField 1234", "click loginBtn");
                c.UntilShown("errorTxt: User already logged In");
            }
        }

        [Fact]
        public void AnOldVersionOpensTheUpdatePanel()
        {
            // The server requires 2.0 while the client is 1.0.0, so the login opens the update
            // panel.
            using (var c = new Client(o => o.MinVersion = "2.0"))
            {
                c.Connected();
                c.Do("type userNameField retailer1", "type passwordField 1234", "click loginBtn");
                c.UntilShown("messageTxt: Version 1.0.0 is out of date.");
                Assert.Equal(LobbyState.UPDATE_PANEL, UIManager.Instance.lobbyState);
            }
        }

        [Fact]
        public void TabMovesToThePasswordAndEnterLogsIn()
        {
            using (var c = new Client())
            {
                c.Connected();
                // The user field starts selected, Tab moves to the password, and Return sends the
                // login.
                Assert.Contains("selected: userNameField", c.Show());
                c.Do("type userNameField retailer1", "key Tab");
                Assert.Contains("selected: passwordField", c.Show());
                c.Do("type passwordField 1234", "key Return");
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.LOBBY);
            }
        }

        [Fact]
        public void RememberMeRefillsTheFieldsAtTheNextStartAndForgetsThemWhenOff()
        {
            using (var c = new Client())
            {
                c.Connected();
                // Remember is switched on before logging in, so the restarted client refills the
                // user field.
                c.Do("click rememberToggle", "type userNameField retailer1", "type passwordField 1234", "click loginBtn");
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.LOBBY);
                c.Player.Quit();
                Engine.Reset();
                c.Player.Build();
                c.Connected();
                Assert.Contains("userNameField: [retailer1]", c.Show());
                // Switching remember off and logging in again removes the password from the stored
                // preference, and the next start shows an empty user field.
                c.Do("click rememberToggle", "click loginBtn");
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.LOBBY);
                Assert.DoesNotContain("1234", PlayerPrefs.GetString(Application.identifier));
                c.Player.Quit();
                Engine.Reset();
                c.Player.Build();
                c.Connected();
                Assert.Contains("userNameField: []", c.Show("loginPanel"));
            }
        }
    
        [Fact]
        public void EachGameOpensFromItsButtonAndShowsItsRound()
        {
            // Each room is paired with the name its game object must have in the container.
            // Substring(4) drops Game to give the expected title, so GameDC_AB gives DC_AB.
            foreach (var game in new[] { ("TC1", "GameTC"), ("STW1", "GameSTW"), ("JJ1", "GameJJ"), ("AB1", "GameDC_AB"), ("SC1", "GameSC"), ("FC1", "GameFC"), ("SYVOLOR", "Game20C") })
                using (var c = new Client())
                {
                    c.Open<MonoBehaviour>(game.Item1);
                    Assert.Equal(game.Item2, UIManager.Instance.gameContainer.transform.GetChild(0).name);
                    Assert.Contains("balanceTxt: 10000", c.Show());
                    Assert.Contains("gameNameTxt: " + game.Item2.Substring(4), c.Show());
                    // The open game hides the front panel.
                    Assert.False(UIManager.Instance.frontPanel.activeSelf);
                }
        }

        [Fact]
        public void EachInfoPanelPagesAHundredTicketsAtATimeAndOutlivesAFailedRequest()
        {
            // Each tuple gives a room, a seat to bet on and a draw for the added tickets.
            foreach (var game in new[] { ("TC1", "7", "437"), ("STW1", "3", "5"), ("JJ1", "12", "20"), ("AB1", "A3", "05"), ("SC1", "12", "30"), ("FC1", "05", "112") })
                using (var c = new Client())
                {
                    c.Open<MonoBehaviour>(game.Item1);
                    // The 105 tickets, ids 900000 to 900104, are added while holding the server's
                    // lock.
                    lock (c.Server.Lock)
                        for (int i = 0; i < 105; i++)
                        {
                            var ticket = new GameServer.Ticket { Id = 900000 + i, Owner = c.Server.Account("retailer1"), Room = c.Server.RoomByName(game.Item1), GameId = 1, DrawTime = "", Lucky = game.Item3, Time = System.DateTime.Now };
                            ticket.Seats.Add((game.Item2, 10, ""));
                            c.Server.Tickets.Add(ticket);
                        }
                    c.Do("click infoBtn", "click historyBtn");
                    // A page holds 100 tickets, newest first: page one runs from 900104 down to
                    // 900005, so 900004 is on page two.
                    c.UntilShown("900104H");
                    Assert.DoesNotContain("900004H", c.Show());
                    // The selected 900104 stays selected while page two is shown.
                    c.Do("click 900104H", "click increaseBtn");
                    c.UntilShown("900004H");
                    Assert.Contains("pageNumberTxt: 2", c.Show());
                    // The selected ticket is not on this page.
                    c.Do("click detailsButton");
                    Assert.False(Client.Find("betDetailsPanel"));
                    c.Do("click decreaseBtn");
                    c.UntilShown("900104H");
                    // Setting GAME_SERVER makes the next history and report requests fail, and
                    // each loading panel must still close.
                    System.Environment.SetEnvironmentVariable("GAME_SERVER", "127.0.0.1:1");
                    c.Do("click historyBtn");
                    c.Until(() => !Client.Find("historyloadingpanel"));
                    c.Do("click reportBtn");
                    c.Until(() => !Client.Find("reportloadingpanel"));
                }
        }

        [Fact]
        public void ARoomTheAccountLacksIsNotAuthorized()
        {
            using (var c = new Client())
            {
                // retailer2's lobby has no SC1, so joining it directly is refused with the
                // NOT_AUTHORIZED alert and the client stays in the lobby.
                c.Login("retailer2", "abcd");
                SFSConnect.Instance.JoinRoom("SC1");
                c.UntilShown("alertTxt: " + Constants.NOT_AUTHORIZED);
                Assert.Equal(LobbyState.LOBBY, UIManager.Instance.lobbyState);
                // A message closes two seconds after it appeared and leaves the alert open.
                PopupManager popups = UIManager.Instance.popupManager;
                popups.ShowPopup(PopupManager.PopupType.MESSAGE, "first");
                c.Player.Wait(1.2);
                // The second message at 1.2 s restarts the two seconds: at 2.4 s the popup is
                // still up, and at 3.6 s, past 1.2 + 2 = 3.2 s, it has closed.
                popups.ShowPopup(PopupManager.PopupType.MESSAGE, "second");
                c.Player.Wait(1.2);
                Assert.True(popups.messagePopup.activeSelf);
                c.Player.Wait(1.2);
                Assert.False(popups.messagePopup.activeSelf);
                Assert.True(popups.alertPopup.activeSelf);
            }
        }

        [Fact]
        public void ThePasswordChangesFromTheHeaderKeyAndHoldsAtTheNextLogin()
        {
            using (var c = new Client())
            {
                c.Login("retailer2", "abcd");
                c.Do("click keyBtn", "click changeButton");
                // Empty fields and a mismatched confirmation are checked with no wait, while a
                // wrong current password waits for the server's reply.
                Assert.Contains("alertTxt: " + Constants.PASSWORD_CHANGED_EMPTY, c.Show());
                c.Do("type curPassword abcd", "type newPassword wxyz", "type confirmPassword wxy", "click changeButton");
                Assert.Contains("alertTxt: " + Constants.PASSWORD_CHANGED_CONF_INVALID, c.Show());
                c.Do("type curPassword bad", "type newPassword wxyz", "type confirmPassword wxyz", "click changeButton");
                c.UntilShown("alertTxt: " + Constants.PASSWORD_CHANGED_INVALID);
                c.Do("type curPassword abcd", "type newPassword wxyz", "type confirmPassword wxyz", "click changeButton");
                // A change the server accepts closes the panel, and logging out and back in with
                // wxyz proves the new password held.
                c.UntilShown("alertTxt: " + Constants.PASSWORD_CHANGED_MSG);
                Assert.False(UIManager.Instance.passwordChangePanel.activeSelf);
                c.Do("click exitBtn");
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.LOGIN);
                c.Login("retailer2", "wxyz");
            }
        }

        [Fact]
        public void TheHeaderTogglesSendAutoClaimAndKeepThePrintChoice()
        {
            using (var c = new Client())
            {
                c.Open<GameTC>("TC1");
                // Setting the toggle sets autoClaim at once and locks the toggle until the
                // server's AUTO CLAIM ENABLED reply, which unlocks it and marks the server
                // account.
                Client.Find("autoClaimToggle").GetComponent<Toggle>().isOn = true;
                Assert.True(GameController.Instance.autoClaim);
                Assert.False(Client.Find("autoClaimToggle").GetComponent<Toggle>().interactable);
                c.UntilShown("statusMsgTxt: AUTO CLAIM ENABLED");
                Assert.True(Client.Find("autoClaimToggle").GetComponent<Toggle>().interactable);
                Assert.True(c.Server.Account("retailer1").AutoClaim);
                // The print choice is stored as 1 or 0 under the identifier plus P, and it is read
                // back after a restart.
                bool print = !GameController.Instance.printTicket;
                c.Do("click printToggle");
                Assert.Equal(print, GameController.Instance.printTicket);
                Assert.Equal(print ? 1 : 0, PlayerPrefs.GetInt(Application.identifier + "P"));
                c.Player.Quit();
                Engine.Reset();
                c.Player.Build();
                c.Connected();
                Assert.Equal(print, GameController.Instance.printTicket);
            }
        }

        [Fact]
        public void OperatorPushesShowTheirNoticesAndAStopEndsTheGame()
        {
            using (var c = new Client())
            {
                c.Open<GameJJ>("JJ1");
                // A 500 transfer and a 200 deduction each show a notice and move the header
                // balance: 10000 to 10500.00, then to 10300.00.
                c.Server.Operator("transfer retailer1 500");
                c.UntilShown("transferTxt: Rs.500 has been transferred to your balance.");
                c.UntilShown("balChipTxt: 10500.00");
                c.Server.Operator("adjust retailer1 200");
                c.UntilShown("transferTxt: Rs.200 has been deducted from your balance.");
                c.UntilShown("balChipTxt: 10300.00");
                // Stopping the room shows the unable-to-connect alert over the login panel.
                c.Server.Operator("stop JJ1");
                c.Until(() => UIManager.Instance.popupManager.alertTxt.text == Constants.UNABLE_TO_CONNECT_SERVER);
                Assert.True(UIManager.Instance.loginPanel.gameObject.activeSelf);
                // The server ends the stopped user's connection; the client reconnects and logs in again.
                c.Until(() => !UIManager.Instance.retryConnectionPanel.activeSelf, 15);
                c.Login();
                Assert.False(UIManager.Instance.retryConnectionPanel.activeSelf);
            }
        }

        [Fact]
        public void ClosingTheGameReturnsToTheLobbyLoggingOutToTheLoginAndExitQuits()
        {
            using (var c = new Client())
            {
                c.Open<GameSTW>("STW1");
                // The test waits until the close button is enabled before clicking it.
                c.Until(() => UIManager.Instance.header.closeGameBtn.interactable);
                c.Do("click closeGameBtn");
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.LOBBY);
                c.Until(() => !Client.Find("GameSTW"));
                // Back in the lobby, the key button shows its enabled sprite.
                Assert.Same(UIManager.Instance.header.enableKeySprite, UIManager.Instance.header.keyBtn.image.sprite);
                // Exit from the lobby logs out, and exit from the login screen quits.
                c.Do("click exitBtn");
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.LOGIN);
                c.Do("click exitBtn");
                Assert.True(Application.isQuitting);
            }
        }

        [Fact]
        public void ALostConnectionReconnects()
        {
            using (var c = new Client())
            {
                c.Login();
                var options = c.Server.Options;
                // Stopping the server puts the client into RECONNECTING. A new server with the
                // same options is then started, and the client connects to it.
                c.Server.Stop();
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.RECONNECTING);
                Assert.Contains("Connecting to the server...", c.Show());
                c.Server = new GameServer.Server(options);
                c.Server.Start();
                c.Connected();
            }
        }

        [Fact]
        public void ALagOverFiveSecondsInAGameIsANetworkError()
        {
            // Every pong arrives 6000 ms late, over the five-second allowance, so the game falls
            // to NETWORK_ERROR within 25 seconds.
            using (var c = new Client(o => { o.PongDelayMs = 6000; o.RoundSeconds = 60; }))
            {
                c.Open<GameTC>("TC1");
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.NETWORK_ERROR, 25);
                Assert.True(UIManager.Instance.networkErrorPanel.activeSelf);
            }
        }

        [Fact]
        public void ATicketIsClaimedByItsNumberFromTheClaimPopup()
        {
            using (var c = new Client())
            {
                c.Open<FC1.GameFC>("FC1");
                // An empty ticket field is refused as INVALID CLAIM.
                c.Do("click claimBtn");
                Assert.Contains("statusMsgTxt: INVALID CLAIM", c.Show());
                // An FC1 ticket on the server with a win is claimed by its number, and the header
                // balance becomes 10000 plus exactly that win.
                int won = c.Server.Tickets.First(t => t.Room.Name == "FC1" && t.Win > 0).Id;
                c.Do("type ticketField " + won, "click claimBtn");
                c.UntilShown("statusMsgTxt: TICKET CLAIM SUCCESSFULL");
                Assert.Contains("balChipTxt: " + (10000 + c.Server.Tickets.First(t => t.Id == won).Win) + ".00", c.Show());
            }
        }
    }
}
