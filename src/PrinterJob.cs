/*
 * Builds plain-text slips and writes each one as its own .txt file in PrintFolder. CreateData lays
 * out a ticket slip from a GameHistory: a header, one seat and play line per bet in the single,
 * double, triple and group lists, then the totals. CreateReportData passes ready-made text
 * straight through. Both end in Spool, which creates the folder and names the file from the clock
 * plus a static counter shared by every instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using GameUtil;

/// <summary>
/// Lays out ticket and report slips and spools each job as a text file in the print folder under
/// Application.persistentDataPath, where the printer driver picks it up.
/// </summary>
public class PrinterJob : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances and never reset while the program runs. Spool raises it before use,
    /// so the first job gets 1 and two jobs written in the same millisecond still get different
    /// names.
    /// </summary>
    static int jobNo;

    internal static string PrintFolder
    {
        get { return Path.Combine(Application.persistentDataPath, "print"); }
    }

    /// <summary>
    /// A ticket slip; index is its place in a batch of slips printed together.
    /// </summary>
    public void CreateData(GameHistory ticket, PrintType printType, int index = 0)
    {
        StringBuilder slip = new StringBuilder();
        slip.AppendLine("              For Amusement Only");
        slip.AppendLine("       " + Aptitude.UIManager.Instance.gameName + "  " + Title(printType));
        slip.AppendLine("Retailer Name : " + Aptitude.GameController.Instance.userName);
        slip.AppendLine("Ticket No : " + ticket.ticketId);
        slip.AppendLine("Game ID : " + ticket.gameId);
        slip.AppendLine("Draw Time : " + ticket.DrawTime);
        slip.AppendLine("Ticket Time : " + ticket.ticketTime);
        slip.AppendLine("Seat        Play");
        // A null list is swapped for an empty one, so a missing bet type prints no lines instead
        // of throwing.
        foreach (List<Bets> bets in new[] { ticket.BetS, ticket.BetD, ticket.BetT })
        {
            foreach (Bets bet in bets ?? new List<Bets>())
            {
                // PadRight(12) matches the 12 characters before Play in the header. Seat A5 gets
                // ten spaces and then its chips; a seat longer than 12 characters pushes its chips
                // to the right.
                slip.AppendLine(bet.seatNo.PadRight(12) + bet.chips);
            }
        }
        foreach (GroupBets bet in ticket.GroupBs ?? new List<GroupBets>())
        {
            slip.AppendLine(bet.seatNo.PadRight(12) + bet.chips);
        }
        slip.AppendLine("Total Play : " + ticket.playedChips);
        // Saved and reprinted tickets leave out Win Point, while claims, cancels and any other
        // type print it.
        if (printType != PrintType.BETSAVED && printType != PrintType.REPRINT)
        {
            slip.AppendLine("Win Point : " + ticket.winChips);
        }
        // The index keeps slips of one batch apart; for example, the second claim slip of ticket
        // 100234 is named CLAIM-100234-1.
        Spool(printType + "-" + ticket.ticketId + "-" + index, slip.ToString());
    }

    public void CreateReportData(string report)
    {
        Spool("REPORT", report);
    }

    static string Title(PrintType printType)
    {
        switch (printType)
        {
            case PrintType.CLAIM: return "CLAIM";
            case PrintType.AUTO_CLAIM: return "AUTO CLAIM";
            case PrintType.ALL_CLAIM: return "ALL CLAIM";
            case PrintType.CANCEL: return "CANCELLED";
            case PrintType.REPRINT: return "REPRINT";
            default: return "TICKET";
        }
    }

    static void Spool(string job, string text)
    {
        Directory.CreateDirectory(PrintFolder);
        string file = System.DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + (++jobNo) + "-" + job + ".txt";
        File.WriteAllText(Path.Combine(PrintFolder, file), text);
        Debug.Log("Print job " + file);
    }
}
