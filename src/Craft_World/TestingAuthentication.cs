/*
 * Checks a typed player name against a fixed list of allowed names and reports the outcome as an
 * AuthenticationState, with a display message for each state.
 */
using System;
using System.Collections.Generic;

namespace Craft_World
{
    public class TestingAuthentication
    {
        public static TestingAuthentication GET = new TestingAuthentication();

        private static string[] UserNames = new string[]{     
            "TesterOne",
            "TesterTwo",
            "TesterThree",
            "TesterFour"
        };

        public static string AuthenticatedPlayerTag = "PLEASE_SIGN_IN";

        private static bool IsStarted = false;

        public static bool ThisBuildIsShutDown = false;
        public static bool ServerNotFound = false;

        /// <summary>
        /// Text shown to the player for each outcome of Authenticate.
        /// </summary>
        public static Dictionary<AuthenticationState, string> AuthenticationMessages = new Dictionary<AuthenticationState,string>() { 
            {AuthenticationState.FAIL_EmptyGamerTag, "Not Null or Empty"},
            {AuthenticationState.FAIL_UserNotFound, "User not found."},
            {AuthenticationState.PASS_UserFound, "User found."},
            {AuthenticationState.FAIL_NotReady, "Not shutup yet, hold on."},
            {AuthenticationState.FAIL_NoInputInTextBox, "Please enter an in game name."},
            {AuthenticationState.FAIL_ServerStillOffline, "The closed beta hasn't begun yet. Hold on."}
        };

        public static void Startup()
        {

        }

        public static AuthenticationState Authenticate(string in_GamerTag)
        {
            // The tag is stored before any check, so it keeps the last input even when
            // authentication fails.
            AuthenticatedPlayerTag = in_GamerTag;

            if (IsStarted == false)
            {
                return AuthenticationState.FAIL_NotReady;
            }

            // Checked after readiness. It also keeps a null tag from reaching ToLowerInvariant
            // below.
            if (string.IsNullOrEmpty(in_GamerTag))
            {
                return AuthenticationState.FAIL_EmptyGamerTag;
            }

            for (int A = 0; A < UserNames.Length; A++)
            {
                // Case-insensitive match, so "testerone" passes as "TesterOne". A match also sets
                // ThisBuildIsShutDown back to false.
                if (UserNames[A].ToLowerInvariant() == AuthenticatedPlayerTag.ToLowerInvariant())
                {
                    ThisBuildIsShutDown = false;
                    return AuthenticationState.PASS_UserFound;
                }
            }

            return AuthenticationState.FAIL_UserNotFound;
        }
    }
}
