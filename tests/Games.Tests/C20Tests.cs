/*
 * Drives the Game20C screen in the SYVOLOR room through the Client harness and its scripted
 * server. Each test opens the game and feeds it clicks, typed text, extension requests or operator
 * commands, then waits for or asserts "name: value" lines of c.Show() and the texts of printed
 * tickets. Info-panel rows appear under the ticket id followed by H, so a row's field reads as id
 * + "H/statusTxt". ForceLucky is called before a draw, and the asserts that follow expect the card
 * it was given.
 */
using System.Linq;
using Aptitude;
using Sfs2X.Entities.Data;
using SYVOLOR;
using Xunit;

namespace Games.Tests
{
    /// <summary>The 20C game's jobs: its round, the ticket replies, its info panel and the claim by number.</summary>
    public class C20Tests
    {
        [Fact]
        public void TheRoundCountsDownAndShowsTheDrawAndTheWinThenTheNextRound()
        {
            using (var c = Client.Short(round: 10, result: 4))
            {
                c.Open<Game20C>("SYVOLOR");
                c.Server.ForceLucky("SYVOLOR", "21");
                Assert.Matches("roomIDTxt: \\d*20C\\d*", c.Show());
                Assert.Contains("statusMsgTxt: Place your chips", c.Show());
                c.UntilShown("statusMsgTxt: No More Play");
                c.UntilShown("statusMsgTxt: YOU WIN", 15);
                Assert.Contains("resultTxt: 21", c.Show());
                Assert.Contains("winTxt: 190", c.Show());
                c.UntilShown("statusMsgTxt: Place your chips", 10);
            }
        }

        [Fact]
        public void TicketRepliesAndPushesReachTheScreenAndPrint()
        {
            using (var c = Client.Short(round: 20, result: 4))
            {
                c.Open<Game20C>("SYVOLOR");
                // The toggle flips printing, so it is clicked only when printing is off, since a
                // click while it is on would stop the print the later asserts read.
                if (!GameController.Instance.printTicket) c.Do("click printToggle");
                var bet = new SFSObject();
                bet.PutText("seat", "40");
                bet.PutInt("bet", 30);
                var bets = new SFSArray();
                bets.AddSFSObject(bet);
                var request = new SFSObject();
                request.PutSFSArray("bets", bets);
                // The bet goes straight to the server as a PRINTER_BET request carrying one
                // seat-and-amount object, so no board clicks are involved.
                SFSConnect.Instance.SendExtensionRequest("PRINTER_BET", request);
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                // The last printed ticket holds the seat and its stake on one padded line.
                Assert.Contains("40          30", c.Printed().Last());
                c.Server.Operator("adjust retailer1 70");
                c.UntilShown("statusMsgTxt: Rs.70 has been deducted from your balance.");
                // 9900 is the starting 10000 less the 30 staked and the 70 the operator deducted.
                Assert.Contains("balanceTxt: 9900", c.Show());
                c.Server.Operator("claimall retailer1");
                c.UntilShown("statusMsgTxt: ALL TICKETS CLAIMED");
                // After claimall the screen must match whatever the server's account now holds, so
                // the claimed total need not be worked out here.
                Assert.Contains("balanceTxt: " + c.Server.Account("retailer1").Balance, c.Show());
            }
        }

        [Fact]
        public void TheInfoPanelListsCardsAndClaimsAndCancelsTheSelectedTicket()
        {
            using (var c = Client.Short(round: 30, result: 4))
            {
                Game20C game = c.Open<Game20C>("SYVOLOR");
                c.Server.ForceLucky("SYVOLOR", "12");
                if (!GameController.Instance.printTicket) c.Do("click printToggle");
                var seeded = c.Server.Tickets.Where(t => t.Room.Name == "SYVOLOR" && t.Owner.Name == "retailer1").ToList();
                // First throws if the seeded tickets lack a won, a settled lost or an unsettled
                // one, so the test depends on that seed.
                int won = seeded.First(t => t.Win > 0).Id, lost = seeded.First(t => t.Settled && t.Win == 0).Id, running = seeded.First(t => !t.Settled).Id;
                c.Do("click infoBtn");
                c.UntilShown(won + "H/resultTxt: DK - N");
                Assert.Contains(lost + "H/statusTxt: LOST", c.Show());
                Assert.Contains(won + "H/winTxt: 190", c.Show());
                c.Do("click " + lost + "H");
                // A lost ticket leaves the claim button disabled, so only the won row can be
                // claimed next.
                Assert.False(game.infoPanel.claimButton.interactable);
                c.Do("click " + won + "H");
                Assert.Equal(won.ToString(), game.infoPanel.selectedTicket);
                c.Do("click claimButton");
                c.UntilShown("statusMsgTxt: TICKET CLAIM SUCCESSFULL");
                Assert.Contains("12          10", c.Printed().Last());
                c.UntilShown(won + "H/statusTxt: CLAIMED");
                c.Do("click " + running + "H");
                // Marking the ticket cancelled on the server makes the first cancel fail, and
                // clearing the flag lets the second succeed, so both replies are checked.
                c.Server.Tickets.First(t => t.Id == running).Cancelled = true;
                c.Do("click cancelButton");
                c.UntilShown("statusMsgTxt: TICKET CANCEL FAILED");
                c.Server.Tickets.First(t => t.Id == running).Cancelled = false;
                c.Do("click cancelButton");
                c.UntilShown("statusMsgTxt: TICKET CANCELED");
                c.UntilShown(running + "H/statusTxt: DELETED");
                // After the draw the cancelled ticket has the round's card and every row still shows.
                c.UntilShown("statusMsgTxt: No More Play", 30);
                c.UntilShown("statusMsgTxt: Place your chips", 15);
                c.Do("click infoBtn");
                c.UntilShown(running + "H/resultTxt: DK - N");
                Assert.All(seeded, t => Assert.Contains(t.Id + "H/resultTxt: ", c.Show()));
            }
        }

        [Fact]
        public void ATicketNumberIsClaimedFromTheClaimPopupAndAnEmptyOneIsInvalid()
        {
            using (var c = Client.Short(round: 10, result: 4))
            {
                c.Open<Game20C>("SYVOLOR");
                c.Do("click claimBtn");
                Assert.Contains("statusMsgTxt: INVALID CLAIM", c.Show());
                int won = c.Server.Tickets.First(t => t.Room.Name == "SYVOLOR" && t.Win > 0 && t.Owner.Name == "retailer1").Id;
                c.Do("type ticketField " + won, "click claimBtn");
                c.UntilShown("statusMsgTxt: TICKET CLAIM SUCCESSFULL");
                // 10190 is the starting 10000 plus the 190 the won ticket pays, and the second
                // claim of the same number is then refused as INVALID CLAIM.
                Assert.Contains("balanceTxt: 10190", c.Show());
                c.Do("type ticketField " + won, "click claimBtn");
                c.UntilShown("statusMsgTxt: INVALID CLAIM");
            }
        }
    }
}
