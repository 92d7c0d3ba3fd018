using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chip selector: one button per chip value, made from chipPrefab under this object and named
/// "Chip" + value. curSelectedChip is the value every bet places.
/// </summary>
public class BetChipController_TC : MonoBehaviour
{
    public Button chipPrefab;
    public int[] chipValues = { 1, 5, 10, 50, 100, 500, 1000 };
    public int curSelectedChip;

    Button[] chips;

    public void ResetChips()
    {
        if (chips == null)
        {
            chips = new Button[chipValues.Length];
            for (int i = 0; i < chipValues.Length; i++)
            {
                int index = i;
                chips[i] = Instantiate(chipPrefab, transform);
                chips[i].name = "Chip" + chipValues[i];
                chips[i].transform.GetChild(0).GetComponent<Text>().text = chipValues[i].ToString();
                chips[i].onClick.AddListener(() => SelectChip(index));
            }
        }
        foreach (Button chip in chips)
        {
            chip.transform.localScale = new Vector3(1, 1, 1);
        }
    }

    public void SelectChip(int index)
    {
        ResetChips();
        curSelectedChip = chipValues[index];
        chips[index].transform.localScale = new Vector3(1.2f, 1.2f, 1);
    }
}
