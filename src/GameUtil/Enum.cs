/*
 * Holds enumerations for timer format, sound cues, random-bet extent and print actions; none carry
 * behavior.
 */
using UnityEngine;

namespace GameUtil
{
    public enum TimeFormat
    {
        SEC,
        MIN_SEC
    }

    public enum Music
    {
        PLACE_BETS,
        WHEEL_SPIN,
        FINAL_CHANCE,
        WIN,
        COIN_ANIMATION,
        NO_MORE_BET,
        CHIPS,
        BUTTON,
        UNDO,
        WHEEL_STOP,
        /// <summary>
        /// The trailing comma after the last member is allowed in C# enum declarations.
        /// </summary>
        INFO_BTN,
    };

    public enum RandomBet
    {
        FULL,
        PARTIAL,
        NONE
    }

    public enum PrintType
    {
        NONE,
        ALL_CLAIM,
        AUTO_CLAIM,
        BETSAVED,
        REPRINT,
        CLAIM,
        CANCEL
    }

}
