/*
 * Plays the JJ1 room through the test Client, placing chips by clicking cards, rows, columns and
 * board buttons, then reading back seatBetDict, the in-play and balance texts and the printed
 * tickets. A 10-point chip on the drawn card gives a total win of 110, the figure both the round
 * test and the report test expect. Round tests force the draw first and then wait in order through
 * acceptance, No More Play, the win and the next round's opening, each wait with its own limit.
 */
using System.Linq;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    /// <summary>The JJ game's jobs and the rules they rest on.</summary>
    public class JJTests
    {
        [Fact]
        public void TheWheelStopsOnTheDrawnCardWhichBlinksAndTheWinShows()
        {
            using (var c = Client.Short())
            {
                GameJJ game = c.Open<GameJJ>("JJ1");
                c.Server.ForceLucky("JJ1", "12");
                // A 10-point chip goes on the forced card 12 and is sent, so this round must end
                // in a win.
                c.Do("click Chip10", "click 12", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                c.UntilShown("statusMsgTxt: No More Play");
                // The 10 staked on the drawn card shows as a total win of 110.
                c.UntilShown("statusMsgTxt: YOU WIN", 20);
                Assert.Contains("scoreCard/Result0: 12", c.Show());
                Assert.Contains("winDialog/totalWinTxt: 110", c.Show());
                // After the win the wheel's highlight frame is on, and the card's second child
                // image first takes the bet glow sprite and then the win sprite.
                Assert.True(game.wheelController.highlight.highlightFrame.activeSelf);
                Image card = Client.Find("12").transform.GetChild(1).GetComponent<Image>();
                c.Until(() => card.sprite == game.betGlowSprite);
                c.Until(() => card.sprite == game.winSprite);
                c.UntilShown("statusMsgTxt: Place your chips", 15);
            }
        }

        [Fact]
        public void RowAndColumnBetsCoverTheirCardsAndUndo()
        {
            using (var c = Client.Short())
            {
                GameJJ game = c.Open<GameJJ>("JJ1");
                // With a 10-point chip selected, Row2 puts one chip on each of 02, 12 and 22.
                c.Do("click Chip10", "click Row2");
                Assert.Equal(new[] { "02", "12", "22" }, game.seatBetDict.Keys.OrderBy(k => k));
                // Col1 adds one chip to each of four cards, 12 among them, which now holds 20; in
                // play goes from 30 to 30 + 40 = 70.
                c.Do("click Col1");
                Assert.Equal(20, game.seatBetDict["12"]);
                Assert.Contains("inplayTxt: 70", c.Show());
                Assert.Equal("50", Client.Find("Col1").transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
                // A right click on the column takes back only its own chips: 12 returns to 10 and
                // in play to 70 - 40 = 30.
                c.Do("click Col1 right");
                Assert.Equal(10, game.seatBetDict["12"]);
                Assert.Contains("inplayTxt: 30", c.Show());
                // Undoing the only chip on a card leaves that card's entry at 0 instead of
                // removing its key.
                c.Do("click 00", "click 00 right");
                Assert.Equal(0, game.seatBetDict["00"]);
            }
        }

        [Fact]
        public void ACardStakeStopsAtTheLimitAndAtTheBalance()
        {
            // The client starts with 12000 points, the same in-play total the test ends on.
            using (var c = Client.Short(12000))
            {
                c.Open<GameJJ>("JJ1");
                c.Do("click Chip1000");
                // Ten 1000 chips put 10000 on card 03, and the eleventh click is refused at the
                // per-card limit.
                for (int i = 0; i < 10; i++) c.Do("click 03");
                c.Do("click 03");
                Assert.Contains("alertTxt: LIMIT REACHED", c.Show());
                // Cards 13 and 23 take the last 2000, so card 20 finds no balance left. The
                // refused chip is not added, and in play stays at 12000.
                c.Do("click alertOk", "click 13", "click 23", "click 20");
                Assert.Contains("alertTxt: NOT ENOUGH POINTS", c.Show());
                Assert.Contains("inplayTxt: 12000", c.Show());
            }
        }

        [Fact]
        public void ClearDoubleRandomAndRepeatWorkOnTheCards()
        {
            using (var c = Client.Short())
            {
                GameJJ game = c.Open<GameJJ>("JJ1");
                // Double turns the single 10-point chip on 21 into 20.
                c.Do("click Chip10", "click 21", "click doubleBtn");
                Assert.Equal(20, game.seatBetDict["21"]);
                // Clear empties the board and returns every chip, leaving the balance at 10000.
                c.Do("click clearBtn");
                Assert.Empty(game.seatBetDict);
                Assert.Contains("balanceTxt: 10000", c.Show());
                // After a chip on 10, Random6 leaves six cards with 10 each: six entries and 60 in
                // play.
                c.Do("click 10", "click Random6");
                Assert.Equal(6, game.seatBetDict.Count);
                Assert.Contains("inplayTxt: 60", c.Show());
                c.Do("click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                // Once the bet has been accepted, Repeat puts the same six cards back on the
                // board.
                c.Do("click repeatBtn");
                Assert.Equal(6, game.seatBetDict.Count);
            }
        }

        [Fact]
        public void BetPrintsTheTicketAndABetAfterNoMoreBetsIsRefused()
        {
            // This server runs 12-second rounds and makes every second round a power spin.
            using (var c = new Client(o => { o.RoundSeconds = 12; o.PowerSpinEvery = 2; }))
            {
                c.Open<GameJJ>("JJ1");
                c.Server.ForceLucky("JJ1", "22");
                GameServer.Room room = c.Server.RoomByName("JJ1");
                if (!Aptitude.GameController.Instance.printTicket) c.Do("click printToggle");
                c.Do("click Chip10", "click 11", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                // The printed ticket carries the id of the server's newest ticket.
                Assert.Contains("Ticket No : " + c.Server.Tickets.Last().Id, c.Printed().Last());
                Assert.Contains("balanceTxt: 9990", c.Show());
                // A chip on 00 is placed but never sent before betting closes.
                c.Do("click 00");
                c.UntilShown("statusMsgTxt: No More Play");
                // Waiting until the room stops betting makes sure the next send reaches the server
                // after betting has closed.
                c.Until(() => !room.Betting);
                c.Do("click betBtn");
                c.UntilShown("statusMsgTxt: FAILED TO SAVE BET");
                // The refused send costs nothing: the balance reads 9990, the 10000 start less
                // only the accepted 10 on 11.
                Assert.Contains("balanceTxt: 9990", c.Show());
                c.UntilShown("statusMsgTxt: Place your chips", 30);
                // The forced draw is 22, so the bet on 11 loses and the balance is still 9990 in
                // the next round.
                Assert.Contains("balanceTxt: 9990", c.Show());
                // Rounds alternate between power spins and normal ones: the marker shows the new round's.
                Assert.Equal(room.PowerSpin > 1, c.Show().Contains("bonusTxt: 2X"));
            }
        }

        [Fact]
        public void UnsentChipsGoBackAtTheNextRound()
        {
            using (var c = Client.Short())
            {
                c.Open<GameJJ>("JJ1");
                // A placed chip leaves the shown balance at once, 10000 to 9900, before anything
                // is sent.
                c.Do("click Chip100", "click 02");
                Assert.Contains("balanceTxt: 9900", c.Show());
                c.UntilShown("statusMsgTxt: No More Play");
                c.UntilShown("statusMsgTxt: Place your chips", 30);
                // That chip was never sent, so the new round returns it and the balance is back to
                // 10000.
                Assert.Contains("balanceTxt: 10000", c.Show());
            }
        }

        [Fact]
        public void TheInfoPanelClaimsCancelsAndDetailsTicketsAndPrintsTheReport()
        {
            using (var c = Client.Short(round: 20))
            {
                c.Open<GameJJ>("JJ1");
                c.Server.ForceLucky("JJ1", "01");
                // Each ticket id is read from the server's newest ticket right after that bet is
                // accepted.
                c.Do("click Chip10", "click 01", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                int won = c.Server.Tickets.Last().Id;
                // The winning round must finish before the second bet, so the two tickets belong
                // to different rounds.
                c.UntilShown("statusMsgTxt: Place your chips", 35);
                c.Do("click 22", "click betBtn");
                c.UntilShown("statusMsgTxt: YOUR BET HAS BEEN ACCEPTED");
                int running = c.Server.Tickets.Last().Id;
                c.Do("click infoBtn");
                c.UntilShown(won + "H/resultTxt: JS - N");
                c.Do("click " + won + "H", "click detailsButton");
                c.UntilShown("Child0: JS");
                // Claiming through the details view pays the ticket. Typing the same number into
                // the claim field afterwards is refused as INVALID CLAIM, so a ticket pays only
                // once.
                c.Do("click claimButton");
                c.UntilShown("statusMsgTxt: TICKET CLAIM SUCCESSFULL");
                c.Do("type ticketField " + won, "click claimBtn");
                c.UntilShown("statusMsgTxt: INVALID CLAIM");
                c.Do("click infoBtn");
                // The rows of the earlier opening stay until the new list has loaded.
                c.Until(() => !Client.Find("historyloadingpanel"));
                // The running ticket's row must be present in the reloaded list before it is
                // cancelled.
                c.UntilShown(running + "H/ticketIDTxt: " + running);
                c.Do("click " + running + "H", "click cancelButton");
                c.UntilShown("statusMsgTxt: TICKET CANCELED");
                c.Do("click infoBtn", "click reportBtn");
                // The report's claimed total is the one 110 win.
                c.UntilShown("reportPrefab(Clone)/claimedTxt: 110");
                c.Do("click reportPrintBtn");
                Assert.Contains("Claim Point : 110", c.Printed().Last());
            }
        }
    }
}
