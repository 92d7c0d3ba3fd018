using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cell of the payslip: the seat, what is staked on it and what it wins.
/// </summary>
public class PaySlipItem_TC : MonoBehaviour
{
    public Text seatTxt;
    public Text chipTxt;
    public Text winTxt;

    public void UpdatePaySlip(string seat, int chip, int winPrize)
    {
        seatTxt.text = seat;
        chipTxt.text = chip.ToString();
        winTxt.text = winPrize.ToString();
    }
}
