using UnityEngine;
using UnityEngine.UI;

namespace SC1
{
    /// <summary>
    /// The status line of the SC game.
    /// </summary>
    public class InstructionPanel_SC : MonoBehaviour
    {
        public Text msgTxt;
    }
}
