/*
 * Drives the FC1 room end to end through the test Client. Each test opens the game, steers the
 * server with a forced draw, operator commands, a raw extension request or its seeded tickets, and
 * then checks what the screen shows or what was printed. The waits run in the order the round
 * runs, each with its own seconds limit, so every assert after a wait reads a state the round has
 * already reached.
 */
using System.Linq;
using Aptitude;
using FC1;
using Sfs2X.Entities.Data;
using Xunit;

namespace Games.Tests
{
    /// <summary>The FC game's jobs: its round, the ticket replies and its info panel.</summary>
    public class FCTests
    {
        [Fact]
        public void TheRoundCountsDownAndShowsTheDrawAndTheWinThenTheNextRound()
        {
            // The draw is forced once the game is open, and the waits below follow one full round
            // and then the opening of the next.
            using (var c = Client.Short(round: 10, result: 4))
            {
                GameFC game = c.Open<GameFC>("FC1");
                c.Server.ForceLucky("FC1", "38");
                // One snapshot serves all five checks, so they describe the same moment: a balance
                // of 10000, a room id with FC inside it, an hh:mm:ss AM/PM draw clock and four
                // past results, each followed by a space.
                string round = c.Show();
                Assert.Contains("balanceTxt: 10000", round);
                Assert.Matches("roomIDTxt: \\d*FC\\d*", round);
                Assert.Matches("drawTimeTxt: \\d\\d:\\d\\d:\\d\\d [AP]M", round);
                Assert.Matches("lastResultsTxt: (\\d+ ){4}", round);
                Assert.Contains("statusMsgTxt: Place your chips", round);
                c.UntilShown("statusMsgTxt: No More Play");
                // The win can come up to 15 seconds after betting closes, and the draw and win
                // checks after it each read a fresh snapshot.
                c.UntilShown("statusMsgTxt: YOU WIN", 15);
                Assert.Contains("resultTxt: 38", c.Show());
                Assert.Contains("winTxt: 500", c.Show());
                // The forced 38 now leads the last results, which is why the match includes the
                // space after it.
                Assert.Contains("lastResultsTxt: 38 ", c.Show());
                c.UntilShown("statusMsgTxt: Place your chips", 10);
                // When the next round opens, the win field is emptied rather than left at 500.
                Assert.Equal("", game.winTxt.text);
            }
        }

        [Fact]
        public void TicketRepliesAndPushesReachTheScreenAndPrint()
        {
            using (var c = Client.Short(round: 10, result: 4))
            {
                c.Open<GameFC>("FC1");
                // The toggle flips the setting, so it is clicked only when printing is off;
                // without printing, Printed() would have no ticket to check.
                if (!GameController.Instance.printTicket) c.Do("click printToggle");
                // The request is built by hand and sent straight to the server instead of through
                // the board: a bets array with one entry, seat 07 with 20 points.
                var bets = new SFSArray();
                var bet = new SFSObject();
                bet.PutText("seat", "07");
                bet.PutInt("bet", 20);
                bets.AddSFSObject(bet);
                var request = new SFSObject();
                request.PutSFSArray("bets", bets);
                SFSConnect.Instance.SendExtensionRequest("PRINTER_BET", request);
                // Acceptance takes the 20 off the balance, 10000 to 9980, and the printed ticket
                // puts the seat and its stake on one padded line.
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                Assert.Contains("balanceTxt: 9980", c.Show());
                Assert.Contains("07          20", c.Printed().Last());
                // claimall and transfer are operator commands that the server pushes to the
                // client, and each must show its own status line; after claiming, the screen
                // balance equals the server's own figure for the account.
                c.Server.Operator("claimall retailer1");
                c.UntilShown("statusMsgTxt: ALL TICKETS CLAIMED");
                Assert.Contains("balanceTxt: " + c.Server.Account("retailer1").Balance, c.Show());
                c.Server.Operator("transfer retailer1 20");
                c.UntilShown("statusMsgTxt: Rs.20 has been added to your balance.");
                // Auto claim is confirmed by a server message, so the test waits for that message
                // instead of reading the toggle.
                c.Do("click autoClaimToggle");
                c.UntilShown("statusMsgTxt: AUTO CLAIM ENABLED");
            }
        }

        [Fact]
        public void TheInfoPanelOpensOnRulesAndHandlesTodaysTickets()
        {
            using (var c = Client.Short(round: 30, result: 4))
            {
                GameFC game = c.Open<GameFC>("FC1");
                if (!GameController.Instance.printTicket) c.Do("click printToggle");
                // Both tickets come from the server's own FC1 tickets. The first with a win and
                // the first not yet settled are picked by id before the panel opens.
                var seeded = c.Server.Tickets.Where(t => t.Room.Name == "FC1").ToList();
                int won = seeded.First(t => t.Win > 0).Id, running = seeded.First(t => !t.Settled).Id;
                // The info panel opens on its rules page, with the history page hidden.
                c.Do("click infoBtn");
                Assert.True(game.infoPanel.rulesPanel.activeSelf);
                Assert.False(game.infoPanel.historyPanel.activeSelf);
                c.Do("click historyBtn");
                // Each history row is named by its ticket id plus H, so the won ticket's row is
                // found as its id followed by H.
                c.UntilShown(won + "H/resultTxt: DJ - N");
                c.Do("click " + won + "H", "click detailsButton");
                c.UntilShown("Child0: DJ");
                // Claiming from the details view prints the ticket, and the row's status then
                // reads CLAIMED.
                c.Do("click claimButton");
                c.UntilShown("statusMsgTxt: TICKET CLAIM SUCCESSFULL");
                Assert.Contains("Ticket No : " + won, c.Printed().Last());
                c.UntilShown(won + "H/statusTxt: CLAIMED");
                c.Do("click " + running + "H", "click cancelButton");
                c.UntilShown("statusMsgTxt: TICKET CANCELED");
                // After both date pickers go back a day and the list is viewed, the won ticket is
                // no longer listed, and the panel stays open.
                c.Do("click gameHistory0/prevDayBtn", "click gameHistory1/prevDayBtn", "click historyViewBtn");
                c.Until(() => !c.Show().Contains(won + "H"));
                Assert.True(game.infoPanel.gameObject.activeSelf);
                c.Do("click reportBtn");
                // The report counts 500 as claimed, and the printed report carries the same
                // figure.
                c.UntilShown("reportPrefab(Clone)/claimedTxt: 500");
                c.Do("click reportPrintBtn");
                Assert.Contains("Claim Point : 500", c.Printed().Last());
                // The history opens from a closed panel too.
                game.infoPanel.gameObject.SetActive(false);
                // Calling the handler directly must reopen the panel and load the list, which the
                // won ticket's row reappearing shows.
                game.infoPanel.OnHistoryClicked();
                c.UntilShown(won + "H/ticketIDTxt: " + won);
            }
        }
    }
}
