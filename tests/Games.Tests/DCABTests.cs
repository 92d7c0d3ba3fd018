/*
 * Drives the GameDC_AB board in the AB1 room through the Client harness and checks the stakes in
 * game.seatBetDict, the screen lines and the server's tickets. Seats are named A or B plus a
 * digit, or two digits for a pair. R plus a digit stands for the ten pairs starting with that
 * digit, and a click with "right" takes a seat's stake away. A chip sets what a click stakes,
 * while typing into a seat's amountField replaces its stake. In the draw the first digit stops the
 * outer wheel and the second the inner one, so the matching B, A and pair seats win.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    /// <summary>The AB1 (andar-bahar with a double board) game's jobs and the rules they rest on.</summary>
    public class DCABTests
    {
        [Fact]
        public void TheWheelsStopOnTheDrawAndItsThreeSeatsWin()
        {
            using (var c = Client.Short())
            {
                GameDC_AB game = c.Open<GameDC_AB>("AB1");
                c.Server.ForceLucky("AB1", "47");
                c.Do("click Chip10", "click A7", "click B4", "click 47", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                c.UntilShown("statusMsgTxt: No More Play");
                c.UntilShown("statusMsgTxt: YOU WIN", 20);
                string result = c.Show();
                Assert.Contains("outerHightlight/Child0: 4", result);
                Assert.Contains("innerHightlight/Child0: 7", result);
                Assert.Contains("scoreCard/Result0: 47", result);
                // 1080 is 90 each for A7 and B4 plus 900 for 47, so a single seat pays nine times
                // and a pair ninety times its 10 stake, and andarWinTxt shows the A part.
                Assert.Contains("winDialog/totalWinTxt: 1080", result);
                Assert.Contains("winDialog/andarWinTxt: 90", result);
                Assert.Equal("Win", Client.Find("A7").GetComponent<UnityEngine.Animator>().state);
                c.UntilShown("statusMsgTxt: Place your chips", 15);
                // The Animator plays the win during the result and is disabled once the next round
                // opens.
                Assert.False(Client.Find("A7").GetComponent<UnityEngine.Animator>().enabled);
            }
        }

        [Fact]
        public void ChipsTypedAmountsAndRowsGoOnTheBoardsAndUndo()
        {
            using (var c = Client.Short())
            {
                GameDC_AB game = c.Open<GameDC_AB>("AB1");
                c.Do("click Chip10", "click A1", "click B2", "type 33/amountField 250");
                Assert.Equal(250, game.seatBetDict["33"]);
                // 270 is 10 for A1, 10 for B2 and the typed 250, and typing 40 next replaces the
                // 250, giving 60.
                Assert.Contains("inplayTxt: 270", c.Show());
                c.Do("type 33/amountField 40");
                Assert.Contains("inplayTxt: 60", c.Show());
                c.Do("click R5");
                // R5 stakes each of the ten pairs 50 to 59, and no other key begins with 5.
                Assert.Equal(Enumerable.Range(50, 10).Select(i => i.ToString()), game.seatBetDict.Keys.Where(k => k[0] == '5').OrderBy(k => k));
                c.Do("click R5 right");
                Assert.DoesNotContain("55", game.seatBetDict.Keys);
                c.Do("click A1 right");
                Assert.DoesNotContain("A1", game.seatBetDict.Keys);
                // 50 is B2's 10 plus 33's 40, so the right click on R5 took back the whole row and
                // not just 55, and A1 is gone too.
                Assert.Contains("inplayTxt: 50", c.Show());
            }
        }

        [Fact]
        public void ATypedAmountReplacesTheStakeWithinTheLimit()
        {
            using (var c = Client.Short())
            {
                GameDC_AB game = c.Open<GameDC_AB>("AB1");
                c.Do("type 12/amountField 4000", "type 12/amountField 4500");
                Assert.Equal(4500, game.seatBetDict["12"]);
                c.Do("type 12/amountField 5001");
                Assert.Contains("alertTxt: LIMIT REACHED", c.Show());
                // Andar and Bahar seats are single seats, under the single limit.
                c.Do("click alertOk", "type A3/amountField 5500");
                Assert.Equal(5500, game.seatBetDict["A3"]);
                c.Do("type 13/amountField 6000");
                // 4500 on 12 and 5500 on A3 already use the whole 10000 balance, so 6000 on 13
                // fails on points.
                Assert.Contains("alertTxt: NOT ENOUGH POINTS", c.Show());
            }
        }

        [Fact]
        public void ClearDoubleTripleRepeatAndRandomBets()
        {
            using (var c = Client.Short())
            {
                GameDC_AB game = c.Open<GameDC_AB>("AB1");
                c.Do("click Chip10", "click B9", "click doubleBtn");
                Assert.Equal(20, game.seatBetDict["B9"]);
                c.Do("click tripleUpBtn");
                // tripleUpBtn triples the current stake, so the 20 that doubleBtn made of the
                // chip's 10 becomes 60.
                Assert.Equal(60, game.seatBetDict["B9"]);
                c.Do("click clearBtn");
                Assert.Contains("balanceTxt: 10000", c.Show());
                c.Do("click Random10");
                Assert.Equal(10, game.seatBetDict.Count);
                Assert.DoesNotContain("NOT ENOUGH", c.Show());
                c.Do("click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                c.Do("click repeatBtn");
                Assert.Equal(10, game.seatBetDict.Count);
            }
        }

        [Fact]
        public void TripleAndRandomBetsStayWithinTheBalance()
        {
            // The balance lines below bear out a balance of 100 here, which ten random seats at 10
            // use exactly, and Random10 must not go past it.
            using (var c = Client.Short(100))
            {
                GameDC_AB game = c.Open<GameDC_AB>("AB1");
                c.Do("click Chip10", "click Random10");
                Assert.Equal(10, game.seatBetDict.Count);
                Assert.DoesNotContain("NOT ENOUGH POINTS", c.Show());
                c.Do("click clearBtn", "click Chip50", "click A0", "click tripleUpBtn");
                // Tripling A0's 50 would need 100 more with only 50 left, so the stake stays 50
                // and NOT ENOUGH POINTS shows.
                Assert.Equal(50, game.seatBetDict["A0"]);
                Assert.Contains("balanceTxt: 50", c.Show());
                Assert.Contains("statusMsgTxt: NOT ENOUGH POINTS", c.Show());
            }
        }

        [Fact]
        public void BetPrintsTheTicketWithoutUndoneSeatsAndARefusalShows()
        {
            using (var c = Client.Short())
            {
                c.Open<GameDC_AB>("AB1");
                if (!Aptitude.GameController.Instance.printTicket) c.Do("click printToggle");
                c.Do("click Chip10", "click 61", "click 62", "click 62 right", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                var ticket = c.Server.Tickets.Last();
                // The right click on 62 removed it before betting, so the server's ticket holds
                // only 61.
                Assert.Equal(new[] { "61" }, ticket.Seats.Select(s => s.seat));
                Assert.Contains("Ticket No : " + ticket.Id, c.Printed().Last());
                c.Do("click 63");
                // With the server balance set to 0 the next bet is refused there, and the client
                // shows FAILED TO SAVE BET.
                c.Server.Account("retailer1").Balance = 0;
                c.Do("click betBtn");
                c.UntilShown("statusMsgTxt: FAILED TO SAVE BET");
            }
        }

        [Fact]
        public void TheInfoPanelShowsThePayslipAndHandlesTickets()
        {
            using (var c = Client.Short(round: 20))
            {
                c.Open<GameDC_AB>("AB1");
                c.Server.ForceLucky("AB1", "05");
                c.Do("click Chip10", "click A5", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                int won = c.Server.Tickets.Last().Id;
                c.UntilShown("statusMsgTxt: Place your chips", 35);
                c.Do("click B3", "click 71", "click infoBtn", "click paySlipBtn");
                c.UntilShown("seatTxt: B3");
                // The payslip shows what each chosen seat would win on its 10 stake: 90 for B3 and
                // 900 for the pair 71.
                Assert.Contains("paySlipPrefab(Clone)/winTxt: 90\n", c.Show());
                Assert.Contains("winTxt: 900", c.Show());
                c.Do("click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                int running = c.Server.Tickets.Last().Id;
                c.Do("click infoBtn", "click historyBtn");
                c.UntilShown(won + "H/statusTxt: UNCLAIMED");
                c.Do("click " + won + "H", "click cancelButton");
                // The won ticket is settled, so cancelButton gives no cancel message at all, while
                // claiming it works next.
                Assert.DoesNotContain("TICKET CANCEL", c.Show());
                c.Do("click claimButton");
                c.UntilShown("statusMsgTxt: TICKET CLAIM SUCCESSFULL");
                c.Do("click infoBtn", "click historyBtn");
                // The rows of the earlier opening stay until the new list has loaded.
                c.Until(() => !Client.Find("historyloadingpanel"));
                c.UntilShown(running + "H/ticketIDTxt: " + running);
                c.Do("click " + running + "H", "click cancelButton");
                c.UntilShown("statusMsgTxt: TICKET CANCELED");
                c.Do("click infoBtn", "click reportBtn");
                // The report's claimed total of 90 is the A5 win claimed above, nine times its 10
                // stake, and the printed report repeats it.
                c.UntilShown("reportPrefab(Clone)/claimedTxt: 90");
                c.Do("click reportPrintBtn");
                Assert.Contains("Claim Point : 90", c.Printed().Last());
            }
        }
    }
}
