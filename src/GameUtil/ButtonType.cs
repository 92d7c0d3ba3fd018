/*
 * Names the kinds of betting-table buttons as a single enumeration.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUtil
{
    public enum ButtonType
    {
        CLEAR, REPEAT, DOUBLE, INFO, ODD, EVEN, TRIPLE, BET
    }
}
