/*
 * Plays the SC1 room through the test Client. Status lines come in msgTxt, a card takes a typed
 * amount as well as chips, and rows and columns each cover four cards. A 10-point chip on the
 * drawn card wins 150, the figure the round, the report and its print all check. Round tests force
 * the draw first, then wait in order through acceptance, the LAST CHANCE warning, No More Play,
 * the win and the next round.
 */
using System.Linq;
using SC1;
using Xunit;

namespace Games.Tests
{
    /// <summary>The SC game's jobs and the rules they rest on.</summary>
    public class SCTests
    {
        [Fact]
        public void TheRoundShowsItsMarkClockAndWarningsThenTheDrawnCardAndTheWin()
        {
            using (var c = Client.Short(round: 20))
            {
                GameSC game = c.Open<GameSC>("SC1");
                c.Server.ForceLucky("SC1", "21");
                // Before any bet, the screen shows a room id ending in SC and the version text V
                // 1.0.0.
                Assert.Matches("roomIDTxt: \\d*SC", c.Show());
                Assert.Contains("gameVersion: V 1.0.0", c.Show());
                c.Do("click Chip10", "click 21", "click betBtn");
                c.UntilShown("msgTxt: YOUR BET HAS BEEN ACCEPTED");
                // LAST CHANCE comes first, and No More Play may follow up to 20 seconds later.
                c.UntilShown("msgTxt: LAST CHANCE");
                c.UntilShown("msgTxt: No More Play", 20);
                c.UntilShown("msgTxt: YOU WIN", 20);
                // The drawn 21 shows in the highlight and at the head of the score card, and the
                // 10 staked on it wins 150.
                Assert.Contains("highlight/resultTxt: 21", c.Show());
                Assert.Contains("scoreCard/Result0: 21", c.Show());
                Assert.Contains("winDialog/totalWinTxt: 150", c.Show());
                c.UntilShown("msgTxt: Place your chips", 15);
            }
        }

        [Fact]
        public void CardsTypedAmountsRowsAndColumnsGoOnTheBoardAndUndo()
        {
            using (var c = Client.Short())
            {
                GameSC game = c.Open<GameSC>("SC1");
                // A typed amount replaces what the card holds instead of adding to it: 6000 then
                // 9000 leaves 9000, and 75 after that leaves 75.
                c.Do("click Chip10", "click 00", "type 33/amountField 6000", "type 33/amountField 9000");
                Assert.Equal(9000, game.seatBetDict["33"]);
                c.Do("type 33/amountField 75");
                Assert.Equal(75, game.seatBetDict["33"]);
                // Undoing the one chip on 00 keeps that card's key at 0.
                c.Do("click 00 right");
                Assert.Equal(0, game.seatBetDict["00"]);
                // Row1 puts 10 on each card whose second digit is 1: 01, 11, 21 and 31.
                c.Do("click Row1");
                Assert.Equal(new[] { "01", "11", "21", "31" }, game.seatBetDict.Keys.Where(k => k[1] == '1').OrderBy(k => k));
                // Col2 adds 10 to 21 and to three other cards. In play is then 75 on 33, plus 40
                // for the row and 40 for the column, 155, with 00 adding nothing.
                c.Do("click Col2");
                Assert.Equal(20, game.seatBetDict["21"]);
                Assert.Contains("inplayTxt: 155", c.Show());
                // The column's right click removes only its own 40: in play is back to 115 and 21
                // back to 10.
                c.Do("click Col2 right");
                Assert.Equal(10, game.seatBetDict["21"]);
                Assert.Contains("inplayTxt: 115", c.Show());
            }
        }

        [Fact]
        public void ARowIsRefusedWhenItsFourthCardIsAtTheLimitOrTheBalanceIsShort()
        {
            // The client starts with 20000 points.
            using (var c = Client.Short(20000))
            {
                GameSC game = c.Open<GameSC>("SC1");
                // Card 32 is typed up to the 10000 limit. Row2 includes 32 as its fourth card, so
                // the whole row is refused and 02 is not placed.
                c.Do("type 32/amountField 10000", "click Chip10", "click Row2");
                Assert.Contains("LIMIT REACHED", c.Show());
                Assert.DoesNotContain("02", game.seatBetDict.Keys);
                c.Do("click clearBtn");
                // The deduction leaves 20000 - 19970 = 30, short of the 40 that a four-card row of
                // 10-point chips needs.
                c.Server.Operator("adjust retailer1 19970");
                c.UntilShown("balanceTxt: 30");
                c.Do("click Row0");
                Assert.Contains("NOT ENOUGH POINTS", c.Show());
            }
        }

        [Fact]
        public void ClearDoubleRepeatAndRandomBets()
        {
            using (var c = Client.Short())
            {
                GameSC game = c.Open<GameSC>("SC1");
                // Double turns the 10 on 13 into 20.
                c.Do("click Chip10", "click 13", "click doubleBtn");
                Assert.Equal(20, game.seatBetDict["13"]);
                c.Do("click clearBtn");
                Assert.Empty(game.seatBetDict);
                // Ten 1000 chips cost exactly the 10000 balance, which is allowed without a
                // shortage alert.
                c.Do("click Chip1000", "click Random10");
                Assert.Contains("inplayTxt: 10000", c.Show());
                Assert.DoesNotContain("NOT ENOUGH POINTS", c.Show());
                // Clear first returns the 10000. Random6 with a 10 chip then puts 60 on six cards,
                // and betting it leaves 9940.
                c.Do("click clearBtn", "click Chip10", "click Random6");
                Assert.Equal(6, game.seatBetDict.Count);
                Assert.Contains("inplayTxt: 60", c.Show());
                c.Do("click betBtn");
                c.UntilShown("msgTxt: YOUR BET HAS BEEN ACCEPTED");
                Assert.Contains("balanceTxt: 9940", c.Show());
                // After the bet, Repeat puts the same six cards back on the board.
                c.Do("click repeatBtn");
                Assert.Equal(6, game.seatBetDict.Count);
            }
        }

        [Fact]
        public void BetPrintsTheTicketAndARefusalShows()
        {
            using (var c = Client.Short())
            {
                c.Open<GameSC>("SC1");
                if (!Aptitude.GameController.Instance.printTicket) c.Do("click printToggle");
                c.Do("click Chip10", "click 02", "click betBtn");
                c.UntilShown("msgTxt: YOUR BET HAS BEEN ACCEPTED");
                // Once accepted, the sent chips leave play: in play reads 0 and the balance 9990.
                Assert.Contains("Ticket No : " + c.Server.Tickets.Last().Id, c.Printed().Last());
                Assert.Contains("inplayTxt: 0", c.Show());
                Assert.Contains("balanceTxt: 9990", c.Show());
                c.Do("click 03");
                // The server account is emptied after the chip on 03 is placed, so the server
                // refuses the second send.
                c.Server.Account("retailer1").Balance = 0;
                c.Do("click betBtn");
                c.UntilShown("msgTxt: FAILED TO SAVE BET");
            }
        }

        [Fact]
        public void TheInfoPanelClaimsCancelsAndDetailsTicketsAndPrintsTheReport()
        {
            using (var c = Client.Short(round: 20))
            {
                c.Open<GameSC>("SC1");
                c.Server.ForceLucky("SC1", "00");
                // Two seats make the day's commission fractional in the report.
                c.Do("click Chip10", "click 00", "click 01", "click betBtn");
                c.UntilShown("msgTxt: YOUR BET HAS BEEN ACCEPTED");
                // The won ticket holds two seats, 00 and 01, but only 00 is drawn.
                int won = c.Server.Tickets.Last().Id;
                // This round ends before the bet on 30, so the running ticket belongs to the next
                // round.
                c.UntilShown("msgTxt: Place your chips", 35);
                c.Do("click 30", "click betBtn");
                c.UntilShown("msgTxt: YOUR BET HAS BEEN ACCEPTED");
                int running = c.Server.Tickets.Last().Id;
                c.Do("click infoBtn", "click historyBtn");
                c.UntilShown(won + "H/resultTxt: AH");
                c.Do("click " + won + "H", "click detailsButton");
                c.UntilShown("Child0: AH");
                // Claiming pays the 150 won by the 00 seat.
                c.Do("click claimButton");
                c.UntilShown("msgTxt: TICKET CLAIM SUCCESSFULL");
                c.Do("click infoBtn", "click historyBtn");
                // The rows of the earlier opening stay until the new list has loaded.
                c.Until(() => !Client.Find("historyloadingpanel"));
                c.UntilShown(running + "H/ticketIDTxt: " + running);
                c.Do("click " + running + "H", "click cancelButton");
                c.UntilShown("msgTxt: TICKET CANCELED");
                c.Do("click infoBtn", "click reportBtn");
                // The report shows 150 claimed, and its print carries the same figure.
                c.UntilShown("reportPrefab(Clone)/claimedTxt: 150");
                c.Do("click reportPrintBtn");
                Assert.Contains("Claim Point : 150", c.Printed().Last());
            }
        }
    }
}
