/*
 * Declares the callback contract a game implements. It holds lifecycle calls such as init, clear
 * and stop, and one handler per server reply; some handlers receive parsed values and some the raw
 * SmartFoxServer object. Three enumerations beside it name device mode, spin phase and round
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using Sfs2X.Entities.Data;

namespace GameUtil
{
    /// <summary>
    /// Having no access modifier, the interface is internal to this assembly, and its members are
    /// implicitly public.
    /// </summary>
    interface GameCentre
    {
        int gameTimeR { get; }

        string gameNameR { get; }

        #region Callback

        void StopGame();

        void UpdateGameTimer(int seconds,bool hideTimer);

        void ClearGame();

        void InitGame(string gameID);
        void UpdateAdjustPointResponse(int aPoint);

        void UpdateTransferPointResponse(int tPoint);

        /// <summary>
        /// Delivers the whole starting snapshot in one call; the power-spin pair and spin history
        /// arrive again later through the lucky and reset handlers.
        /// </summary>
        void UpdateInitResponse(int balance, int inplay, string roomID, int gameTime, string rules, int singleBetLimit, int doubleBetLimit, int tripleBetLimit, bool powerSpinMode, int powerSpinValue, List<SpinHistory> spinHistory, bool gameStarted,string spinID,string nextSpin);

        void UpdateLuckyResponse(string luckyNumber, bool hasWin, int winAmount, TotalWinAmount TWA, List<SpinHistory> spinHistory, int bal, string gID,bool powerSpinM,int powerSpinV);

        /// <summary>
        /// Passes the command name and raw SFSObject unparsed, so decoding is left to the
        /// implementer; the stop and not-claimed handlers follow the same shape.
        /// </summary>
        void UpdateCheckNetworkResponse(string cmd, SFSObject obj);

        void UpdateStopResponse(string cmd, SFSObject obj);

        void UpdateBonusResponse(bool powerMode, int powerValue);

        void UpdateResetResponse(string roomID, int gameTime, bool powerM, int powerV,string spinID,string nextSpin);

        void UpdateBetSavedResponse(GameHistory ticketData, int balance, string ticketID,string nextSpinHis);

        void UpdateClaimTicketResponse(string ticketID, int bal);

        void UpdateAutoClaimResponse(bool autoC);

        void UpdateClaimTodayTicketResponse(int bal);

        void UpdateNotClaimedResponse(string cmd, SFSObject obj);

        void UpdateDeleteResponse(string tid, int balance);

        void UpdateBetResponse(int bal, int betInplay);

        void UpdateStopBettingResponse();

        void UpdateBetNotSavedResponse();

        void UpdateClearResponse(int bal, int betInplay);

        void UpdateBettingResponse(ISFSObject dt, int bal, int betInplay);

        void UpdateDoubleResponse(int bal, int betInplay, ISFSArray seatsChipsDoubeArr);

        void SendClaimRequest(string data);

        #endregion
    }

    public enum GameDeviceType
    {
        PRINT,
        NORMAL
    }

    public enum GameSpinState
    {
        SESSION,
        SPINNING
    }

    public enum GameState
    {
        INITIATED,
        COUNTDOWN,
        WAITING_TO_END_TIME,
        SPINNING,
        SHOWING_RESULT,
        STOP_BETTING,
        STOP_COUNTDOWN
    }
}
