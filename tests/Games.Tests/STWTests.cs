/*
 * Plays the STW1 room through the test Client. Its board holds ten single seats, 0 to 9, plus even
 * and odd buttons, and the tests check seatBetDict, the in-play and balance texts and the printed
 * tickets. A 10 chip on the drawn seat wins 90, and that win stays out of the balance until the
 * ticket is claimed from the info panel. Round tests force the draw, then wait in order through
 * acceptance, No More Play, the win and the next round.
 */
using System.Linq;
using GameServer;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    /// <summary>The STW game's jobs and the rules they rest on.</summary>
    public class STWTests
    {
        [Fact]
        public void TheWheelStopsOnTheDrawAndTheWinShowsThenTheNextRoundOpens()
        {
            using (var c = Client.Short())
            {
                GameSTW game = c.Open<GameSTW>("STW1");
                c.Server.ForceLucky("STW1", "3");
                c.Do("click Chip10", "click 3", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                c.UntilShown("statusMsgTxt: No More Play");
                // Once betting closes, the button blocker covers the board.
                Assert.True(game.buttonBlocker.activeSelf);
                c.UntilShown("statusMsgTxt: YOU WIN", 20);
                string result = c.Show();
                Assert.Contains("highlight/resultTxt: 3", result);
                Assert.Contains("scoreCard/Result0: 3", result);
                // The 10 chip on seat 3 wins 90.
                Assert.Contains("winDialog/totalWinTxt: 90", result);
                c.UntilShown("statusMsgTxt: Place your chips", 15);
                // The next round still shows 9990, because the 90 win is not added to the balance
                // by the round itself.
                Assert.Contains("balanceTxt: 9990", c.Show());
            }
        }

        [Fact]
        public void ChipsOnSeatsFollowInPlayAndBalanceWithinLimitAndBalance()
        {
            // The client starts with 20000 points.
            using (var c = Client.Short(20000))
            {
                c.Open<GameSTW>("STW1");
                // Each 1000 chip moves from balance to in play: two seats give 2000 in play and
                // 18000 left.
                c.Do("click Chip1000", "click 4", "click 5");
                Assert.Contains("inplayTxt: 2000", c.Show());
                Assert.Contains("balanceTxt: 18000", c.Show());
                // Nine more chips bring seat 4 to 10000, its limit, so the next click is refused.
                for (int i = 0; i < 9; i++) c.Do("click 4");
                Assert.Contains("4/valueTxt: 10000", c.Show("4"));
                c.Do("click 4");
                Assert.Contains("alertTxt: LIMIT REACHED", c.Show());
                // The balance is now 18000 - 9000 = 9000, and the 8500 deduction leaves 500, short
                // of a 1000 chip.
                c.Server.Operator("adjust retailer1 8500");
                c.UntilShown("balanceTxt: 500");
                c.Do("click alertOk", "click 6");
                Assert.Contains("alertTxt: NOT ENOUGH POINTS", c.Show());
                // A deduction beyond the balance and the chips in play is still taken, after the
                // chips come back.
                c.Server.Operator("adjust retailer1 12000");
                // The 500 balance plus the 11000 in play makes 11500, so the 12000 deduction ends
                // at -500.
                c.UntilShown("balanceTxt: -500");
            }
        }

        [Fact]
        public void EvenAndOddBetsLandOnTheirSeatsAndUndoWithTheRestOfTheBoard()
        {
            using (var c = Client.Short())
            {
                GameSTW game = c.Open<GameSTW>("STW1");
                // Even puts one 10 chip on each of the five even seats.
                c.Do("click Chip10", "click evenBtn");
                Assert.Equal(new[] { "0", "2", "4", "6", "8" }, game.seatBetDict.Keys.OrderBy(k => k));
                // Undoing seat 2 leaves its key at 0.
                c.Do("click 2 right");
                Assert.Equal(0, game.seatBetDict["2"]);
                // Odd adds 10 to each of the five odd seats, then Double doubles every seat: (4 ×
                // 10 + 5 × 10) × 2 = 180 in play, with seat 1 at 20.
                c.Do("click oddBtn", "click doubleBtn");
                Assert.Equal(20, game.seatBetDict["1"]);
                Assert.Contains("inplayTxt: 180", c.Show());
                // Clear returns all 180, so in play is 0 and the balance 10000.
                c.Do("click clearBtn");
                Assert.Contains("inplayTxt: 0", c.Show());
                Assert.Contains("balanceTxt: 10000", c.Show());
                c.Do("click 7", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                // Repeat restores the last sent bet, 10 on seat 7.
                c.Do("click repeatBtn");
                Assert.Equal(10, game.seatBetDict["7"]);
            }
        }

        [Fact]
        public void AnOddSeatAtItsLimitDoesNotBlockAnEvenBet()
        {
            using (var c = Client.Short(20000))
            {
                GameSTW game = c.Open<GameSTW>("STW1");
                c.Do("click Chip1000");
                // Ten 1000 chips fill seat 1 to its 10000 limit.
                for (int i = 0; i < 10; i++) c.Do("click 1");
                // Even still goes through, one 1000 chip per even seat, because none of those
                // seats is at its limit.
                c.Do("click evenBtn");
                Assert.Equal(1000, game.seatBetDict["4"]);
                // Odd is refused because seat 1 would go past its limit, even though the remaining
                // 5000 would pay for it.
                c.Do("click oddBtn");
                Assert.Contains("alertTxt: LIMIT REACHED", c.Show());
            }
        }

        [Fact]
        public void AGameStartedAgainKeepsTenSeats()
        {
            using (var c = Client.Short())
            {
                GameSTW game = c.Open<GameSTW>("STW1");
                // Initialising the open game a second time and waiting a tenth of a second must
                // still leave ten single-seat buttons, not twenty.
                game.InitGame("STW1");
                c.Player.Wait(0.1);
                Assert.Equal(10, game.singleBtnContainer.childCount);
            }
        }

        [Fact]
        public void BetSendsThePrintedTicketAndARefusedOneShowsTheFailureAndTheBalance()
        {
            using (var c = Client.Short())
            {
                c.Open<GameSTW>("STW1");
                if (!Aptitude.GameController.Instance.printTicket) c.Do("click printToggle");
                c.Do("click Chip10", "click 7", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                Assert.Contains("Ticket No : " + c.Server.Tickets.Last().Id, c.Printed().Last());
                c.Do("click 8");
                // The server balance is set to 5 after the chip on 8 is placed, so the send is
                // refused and the screen then shows the server's 5.
                c.Server.Account("retailer1").Balance = 5;
                c.Do("click betBtn");
                c.UntilShown("statusMsgTxt: FAILED TO SAVE BET");
                Assert.Contains("balanceTxt: 5", c.Show());
            }
        }

        [Fact]
        public void TheInfoPanelClaimsCancelsAndDetailsTicketsAndPrintsTheReport()
        {
            using (var c = Client.Short(round: 20))
            {
                c.Open<GameSTW>("STW1");
                c.Server.ForceLucky("STW1", "2");
                c.Do("click Chip10", "click 2", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                int won = c.Server.Tickets.Last().Id;
                // A chip left unsent beside the winning ticket comes back once at the new round.
                c.Do("click 5");
                // The 10 on seat 2 was sent and the 10 on seat 5 was not, so the new round's
                // balance is 10000 - 10 = 9990.
                c.UntilShown("statusMsgTxt: Place your chips", 35);
                Assert.Contains("balanceTxt: 9990", c.Show());
                c.Do("click 9", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                int running = c.Server.Tickets.Last().Id;
                c.Do("click infoBtn");
                // The won ticket is listed as UNCLAIMED until it is claimed.
                c.UntilShown(won + "H/statusTxt: UNCLAIMED");
                c.Do("click " + won + "H", "click detailsButton");
                // The ticket details list the bet as Single : 2.
                c.UntilShown("Single : 2");
                c.Do("click claimButton");
                c.UntilShown("statusMsgTxt: TICKET CLAIM SUCCESSFULL");
                // Once claimed, the ticket is refused when its number is typed into the claim
                // field.
                c.Do("type ticketField " + won, "click claimBtn");
                c.UntilShown("statusMsgTxt: INVALID CLAIM");
                c.Do("click infoBtn");
                // The rows of the earlier opening stay until the new list has loaded.
                c.Until(() => !Client.Find("historyloadingpanel"));
                c.UntilShown(running + "H/ticketIDTxt: " + running);
                c.Do("click " + running + "H", "click cancelButton");
                c.UntilShown("statusMsgTxt: TICKET CANCELED");
                c.Do("click infoBtn", "click reportBtn");
                // The report's claimed total is the one 90 win.
                c.UntilShown("reportPrefab(Clone)/claimedTxt: 90");
                c.Do("click reportPrintBtn");
                Assert.Contains("Claim Point : 90", c.Printed().Last());
            }
        }
    }
}
