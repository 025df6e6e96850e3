/*
 * Outcomes of a user lookup: PASS_UserFound, or a FAIL_ reason.
 */
namespace Craft_World
{
    public enum AuthenticationState
    {
        FAIL_UserNotFound,
        FAIL_EmptyGamerTag,
        FAIL_ShutDown,
        FAIL_NotReady,
        FAIL_Offline,
        PASS_UserFound,
        FAIL_NoInputInTextBox,
        FAIL_ServerStillOffline,
    }
}
