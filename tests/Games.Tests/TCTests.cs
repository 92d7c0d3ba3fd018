/*
 * Drives the TC game end to end through a Client harness. Each test opens TC1 and sends UI actions
 * with Do. It reads the rendered text with Show, waits for text with UntilShown and checks server
 * state such as tickets, forced results and account balances. Clients from Short() start at 10000,
 * as the clear and cancel checks show. The figures cross-check each other: a 10 chip pays 90 on a
 * single seat, 900 on a two-digit seat and, by difference, 9000 on a three-digit seat.
 */
using System.Linq;
using Aptitude;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    /// <summary>The TC game's jobs and the rules they rest on.</summary>
    public class TCTests
    {
        [Fact]
        public void TheRoundSpinsToTheDrawAndShowsTheWinThenTheNextRoundOpens()
        {
            using (var c = Client.Short())
            {
                GameTC game = c.Open<GameTC>("TC1");
                // Forcing 437 before betting fixes the round's result, so the chips on 7, 37 and
                // 437 all win.
                c.Server.ForceLucky("TC1", "437");
                Assert.Contains("statusMsgTxt: Place your chips", c.Show());
                c.Do("click Chip10", "click 7", "click 37", "click TabBtn4", "click 437", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                c.UntilShown("statusMsgTxt: No More Play");
                // Between No More Play and the result the blocker is active, which keeps board
                // clicks away from the seats while the draw runs.
                Assert.True(game.buttonBlocker.activeSelf);
                // The draw can outlast the default wait, so this wait allows 20.
                c.UntilShown("statusMsgTxt: YOU WIN", 20);
                string result = c.Show();
                Assert.Contains("outerHightlight/Child0: 4", result);
                Assert.Contains("innerHightlight/Child0: 7", result);
                Assert.Contains("scoreCard/Result0: 437", result);
                // 9990 is 90 for seat 7, plus 900 for 37, plus 9000 for 437, each from a 10 chip.
                Assert.Contains("winDialog/totalWinTxt: 9990", result);
                Assert.Contains("GameTC/winTxt: 9990", result);
                // The single-bet slot shows only seat 7's share of the win.
                Assert.Equal("90", game.winSingleBetSlotInfoUI.transform.Find("WinTxt").GetComponent<Text>().text);
                c.UntilShown("statusMsgTxt: Place your chips", 15);
                // Once the next round opens the blocker is down again, so the board takes chips.
                Assert.False(game.buttonBlocker.activeSelf);
            }
        }

        [Fact]
        public void ChipsOnEachBoardFollowInPlayAndBalanceWithinLimits()
        {
            using (var c = Client.Short())
            {
                c.Open<GameTC>("TC1");
                c.Do("click Chip100", "click 7", "click 37", "click TabBtn4", "click 437");
                // Three 100 chips put 300 in play and leave 10000 − 300 = 9700.
                Assert.Contains("inplayTxt: 300", c.Show());
                Assert.Contains("balanceTxt: 9700", c.Show());
                Assert.Contains("437/valueTxt: 100", c.Show("437"));
                // Nine more clicks bring 437 from 100 to 1000, which is still accepted without an
                // alert.
                for (int i = 0; i < 9; i++) c.Do("click 437");
                Assert.Contains("437/valueTxt: 1000", c.Show("437"));
                Assert.DoesNotContain("LIMIT", c.Show());
                // An eleventh 100 would pass 1000, so it is refused and the seat keeps 1000.
                c.Do("click 437");
                Assert.Contains("alertTxt: LIMIT REACHED", c.Show());
                Assert.Contains("437/valueTxt: 1000", c.Show("437"));
            }
        }

        [Fact]
        public void AChipBeyondTheBalanceIsRefused()
        {
            using (var c = Client.Short(150))
            {
                c.Open<GameTC>("TC1");
                // With Short(150), seat 7 takes 100 and leaves 50, so a second 100 on 8 is refused
                // and 8 gets no value text.
                c.Do("click Chip100", "click 7", "click 8");
                Assert.Contains("alertTxt: NOT ENOUGH POINTS", c.Show());
                Assert.Contains("inplayTxt: 100", c.Show());
                Assert.DoesNotContain("8/valueTxt", c.Show("8"));
            }
        }

        [Fact]
        public void ClearDoubleAndRepeatWorkOnTheBoard()
        {
            using (var c = Client.Short())
            {
                c.Open<GameTC>("TC1");
                // 7 and 07 are separate seats, so 10 on each is 20, and doubling gives 40 in play
                // and 20 on seat 7.
                c.Do("click Chip10", "click 7", "click 07", "click doubleBtn");
                Assert.Contains("inplayTxt: 40", c.Show());
                Assert.Contains("7/valueTxt: 20", c.Show("7"));
                // Clearing returns every chip, so in play drops to 0 and the balance is back to
                // 10000.
                c.Do("click clearBtn");
                Assert.Contains("inplayTxt: 0", c.Show());
                Assert.Contains("balanceTxt: 10000", c.Show());
                c.Do("click 5", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                // After an accepted bet, repeat puts the last ticket's chips back on the board.
                c.Do("click repeatBtn");
                Assert.Contains("5/valueTxt: 10", c.Show("5"));
                Assert.Contains("inplayTxt: 10", c.Show());
            }
        }

        [Fact]
        public void RandomAndRowBetsPlaceOnTheirSeatsAndUndo()
        {
            using (var c = Client.Short())
            {
                GameTC game = c.Open<GameTC>("TC1");
                // Left5 places the chip on five seats with two-character keys, so 5 × 10 = 50 in
                // play.
                c.Do("click Chip10", "click Left5");
                Assert.True(5 == game.seatBetDict.Count(s => s.Key.Length == 2), c.Show());
                Assert.Contains("inplayTxt: 50", c.Show());
                // The board is cleared first so that only the row's chips remain, and the row is
                // hovered before it is clicked.
                c.Do("click clearBtn", "hover DOUBLEGroups/R3", "click DOUBLEGroups/R3");
                // The R3 row covers the ten keys "30" to "39", compared in sorted order.
                Assert.Equal(Enumerable.Range(30, 10).Select(i => i.ToString()), game.seatBetDict.Keys.OrderBy(k => k));
                // Ten seats at 10 each make 100 on the total play display.
                Assert.Equal("100", GameTC.totalPlayInfoUI.transform.Find("WinTxt").GetComponent<Text>().text);
                // A right click takes the row's chips off. The keys stay in seatBetDict with value
                // 0.
                c.Do("click DOUBLEGroups/R3 right");
                Assert.All(game.seatBetDict.Values, v => Assert.Equal(0, v));
                Assert.Contains("inplayTxt: 0", c.Show());
                // On the second tab, the C4 triple group puts the chip on seat 294.
                c.Do("click TabBtn2", "click TRIPLEGroups/C4");
                Assert.Contains("294/valueTxt: 10", c.Show("294"));
            }
        }

        [Fact]
        public void AGameStartedAgainKeepsOneListenerAndOneSeatListEach()
        {
            using (var c = Client.Short())
            {
                GameTC game = c.Open<GameTC>("TC1");
                // The same game object is started a second time, and a second spawn request is
                // sent before play.
                game.InitGame("TC1");
                GameController.Instance.SendSpawnRequest();
                c.UntilShown("statusMsgTxt: Place your chips");
                // The double is counted once, so seat 7 goes from 10 to exactly 20.
                c.Do("click Chip10", "click 7", "click doubleBtn");
                Assert.Contains("7/valueTxt: 20", c.Show("7"));
                c.Do("click 37", "click Left5");
                // 70 in play leaves 10000 − 70 = 9930, so each click is counted once after the
                // restart.
                Assert.Contains("inplayTxt: 70", c.Show());
                Assert.Contains("balanceTxt: 9930", c.Show());
            }
        }

        [Fact]
        public void BetSendsThePrintedTicketAndARefusedTicketShowsTheFailure()
        {
            using (var c = Client.Short())
            {
                c.Open<GameTC>("TC1");
                // The toggle flips the setting, so it is clicked only when printing is off.
                if (!GameController.Instance.printTicket) c.Do("click printToggle");
                c.Do("click Chip10", "click 7", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                Ticket ticket = c.Server.Tickets.Last();
                Assert.Contains("Ticket No : " + ticket.Id, c.Printed().Last());
                // The printed line pairs seat 7 with its stake of 10.
                Assert.Contains("7           10", c.Printed().Last());
                c.Do("click 8");
                // With the retailer account at 0, the server refuses the next bet.
                c.Server.Account("retailer1").Balance = 0;
                c.Do("click betBtn");
                c.UntilShown("statusMsgTxt: FAILED TO SAVE BET");
                // A refused bet prints nothing, so only the first slip exists.
                Assert.Single(c.Printed());
            }
        }

        [Fact]
        public void TheInfoPanelListsTodaysTicketsAndCancelsOneOfTheRunningRound()
        {
            using (var c = Client.Short(round: 20))
            {
                GameTC game = c.Open<GameTC>("TC1");
                c.Do("click Chip10", "click 7", "click 437", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                int id = c.Server.Tickets.Last().Id;
                c.Do("click infoBtn");
                // History rows are named by the ticket id followed by "H".
                c.UntilShown(id + "H/ticketIDTxt: " + id);
                c.Do("click " + id + "H", "click detailsButton");
                c.UntilShown("Single : 7");
                Assert.Contains("Triple :437", c.Show());
                // While the ticket's round is still running, its claim button stays disabled.
                Assert.False(Client.Find("claimButton").GetComponent<Button>().interactable);
                c.Do("click cancelButton");
                c.UntilShown("statusMsgTxt: TICKET CANCELED");
                // Cancelling refunds the 20 staked on 7 and 437.
                Assert.Contains("balanceTxt: 10000", c.Show());
                c.UntilShown(id + "H/statusTxt: DELETED");
                // Both date pickers step back a day before the history is viewed, so today's
                // ticket drops out of the list.
                c.Do("click gameHistory0/prevDayBtn", "click gameHistory1/prevDayBtn", "click historyViewBtn");
                c.Until(() => !c.Show().Contains(id + "H"));
                // Changing the history view leaves the info panel open.
                Assert.True(game.infoPanel.gameObject.activeSelf);
            }
        }

        [Fact]
        public void AWonTicketIsClaimedFromTheHistoryAndALostOneIsRefused()
        {
            using (var c = Client.Short())
            {
                c.Open<GameTC>("TC1");
                // With 111 forced, the bet on seat 1 wins and the bet on seat 2 loses.
                c.Server.ForceLucky("TC1", "111");
                c.Do("click Chip10", "click 1", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                int won = c.Server.Tickets.Last().Id;
                c.Do("click 2", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                int lost = c.Server.Tickets.Last().Id;
                // The wait of up to 25 lets the draw finish and the next round open, so both
                // tickets are settled.
                c.UntilShown("statusMsgTxt: Place your chips", 25);
                c.Do("click infoBtn");
                c.UntilShown(won + "H/statusTxt: UNCLAIMED");
                c.Do("click " + lost + "H");
                Assert.False(Client.Find("claimButton").GetComponent<Button>().interactable);
                // Claiming by typing the lost ticket's id is refused as well as the disabled
                // button.
                c.Do("type ticketField " + lost, "click claimBtn");
                c.UntilShown("statusMsgTxt: INVALID CLAIM");
                c.Do("click " + won + "H", "click claimButton");
                c.UntilShown("statusMsgTxt: TICKET CLAIM SUCCESSFULL");
                c.UntilShown(won + "H/statusTxt: CLAIMED");
                // 10000 − 20 staked + 90 won = 10070.
                Assert.Contains("balanceTxt: " + (10000 - 20 + 90), c.Show());
            }
        }

        [Fact]
        public void ThePayslipShowsTheBoardAndTheReportIsViewedAndPrinted()
        {
            using (var c = Client.Short())
            {
                // Another game's prizes, opened first, do not price TC1's seats.
                c.Open<FC1.GameFC>("FC1");
                // The game can only be closed once its close button becomes interactable.
                c.Until(() => UIManager.Instance.header.closeGameBtn.interactable);
                c.Do("click closeGameBtn");
                // The wait lasts until the lobby is back and no GameFC object remains, before TC1
                // is entered.
                c.Until(() => UIManager.Instance.lobbyState == LobbyState.LOBBY && !Client.Find("GameFC"));
                c.Do("click Tab1");
                c.Enter<GameTC>("TC1");
                c.Do("click Chip10", "click 7", "click 37", "click infoBtn", "click paySlipBtn");
                c.UntilShown("seatTxt: 37");
                // A 10 chip on the two-digit seat 37 shows a win of 900. The FC1 prizes do not
                // change this.
                Assert.Contains("paySlipPrefab(Clone)/winTxt: 900", c.Show());
                c.Do("click reportBtn");
                c.UntilShown("reportPrefab(Clone)/playTxt: ");
                c.Do("click reportViewBtn");
                // The print button is used only after it becomes interactable, once the report
                // view has loaded.
                c.Until(() => Client.Find("reportPrintBtn").GetComponent<Button>().interactable);
                c.Do("click reportPrintBtn");
                Assert.Contains("RETAILER SALE REPORT", c.Printed().Last());
            }
        }
    }
}
