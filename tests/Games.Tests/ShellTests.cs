using System.IO;
using System.Net.Sockets;
using Aptitude;
using UnityEngine;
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
                c.Connected();
                Assert.True(UIManager.Instance.loginPanel.userNameField.interactable);
                Assert.False(UIManager.Instance.retryConnectionPanel.activeSelf);
            }
        }

        [Fact]
        public void WithoutAServerTheRetryPanelThenTheNetworkErrorPanelShow()
        {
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
                c.Do("click rememberToggle", "type userNameField retailer1", "type passwordField 1234", "click loginBtn");
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.LOBBY);
                c.Player.Quit();
                Engine.Reset();
                c.Player.Build();
                c.Connected();
                Assert.Contains("userNameField: [retailer1]", c.Show());
                c.Do("click rememberToggle", "click loginBtn");
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.LOBBY);
                c.Player.Quit();
                Engine.Reset();
                c.Player.Build();
                c.Connected();
                Assert.Contains("userNameField: []", c.Show("loginPanel"));
            }
        }
    }
}
