/*
 * Declares enumerations for input device, game selection, UI panels and lobby flow states; they
 * hold no logic, so their meaning rests on the code that switches on them.
 */
using UnityEngine;

namespace Aptitude
{
    public enum InputType
    {
        MOUSE,
        KEYBOARD

    };
    public enum GameType
    {
        TC1,
        STW1,
        JJ1,
        FC1,
        SC1,
        DC_AB1,
        SYVOLOR
    }

    public enum PanelType
    {
        Login,
        Lobby,
        Loader,
        RetryConnection,
        NetworkError,
        Update,
        Bulletin,
        Password
    }

    public enum LobbyState
    {
        LOBBY,
        LOGIN,
        SIGN_UP,
        UPDATE_PANEL,
        NETWORK_ERROR,
        RECONNECTING,
        LOADING,
        IN_GAME,
        STOPPED
    }
}
