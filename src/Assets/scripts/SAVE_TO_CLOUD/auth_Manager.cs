/*
 * Drives the sign-in panel for Unity Authentication with username and password, sign-up, or a
 * Discord OpenID Connect token. Any successful sign-in or sign-up runs begin_. begin_ stores the
 * username, hands the player's name and ID to manager, refreshes the leaderboards and starts the
 * save manager's sequences. Username and password errors appear in the panel for a set time, and
 * Discord errors are only logged.
 */
using Unity.Services.Authentication;
using Unity.Services.Core;
using TMPro;
using UnityEngine;
using System.Threading.Tasks;

public class auth_Manager : MonoBehaviour
{
    [Header("Setup-UI")]
    public GameObject sign_in_panel;
    public TMP_Text error_msg_txt;
    [Header("U&P Login")]
    public TMP_InputField username_input;
    public TMP_InputField password_input;
    [Header("Discord Login")]
    public TMP_InputField discord_token_input;
    [Header("Other")]
    public float error_Msg_Dur = 5f;

    /// <summary>
    /// Unity Services must be initialised before AuthenticationService is used. If a session is
    /// already signed in, the panel is hidden, but begin_ is not run from here.
    /// </summary>
    private async void Start()
    {
        await UnityServices.InitializeAsync();
        bool isSignedIn = AuthenticationService.Instance.IsSignedIn;

        if (PlayerPrefs.HasKey("usr_name"))
        {
            username_input.text = PlayerPrefs.GetString("usr_name");
        }
        if (PlayerPrefs.HasKey("usr_pas"))
        {
            password_input.text = PlayerPrefs.GetString("usr_pas");
        }
        if (isSignedIn)
        {
            sign_in_panel.SetActive(false);
        }
    }
    #region buttons
    /// <summary>
    /// These button handlers are async void wrappers, because UI events cannot await a Task.
    /// </summary>
    public async void create_account()
    {
        await signUpWithUsernameAndPassword(username_input.text, password_input.text);
    }
    public async void sign_in()
    {
        await signInWithUsernameAndPassword(username_input.text, password_input.text);
    }
    public async void sign_in_with_discord()
    {
        await signInWithDiscord(discord_token_input.text);
    }
    public void sign_out()
    {
        signOut();
    }
    #endregion
    async Task signInWithUsernameAndPassword(string username, string password)
    {
        try
        {
            await AuthenticationService.Instance.SignInWithUsernamePasswordAsync(username, password);
            Debug.Log("Signed-In");
            begin_();
            sign_in_panel.SetActive(false);
        }
        catch (AuthenticationException ex)
        {
            _showErrorMessage(ex.Message);
        }
        catch (RequestFailedException ex)
        {
            _showErrorMessage(ex.Message);
        }
    }
    async Task signInWithDiscord(string discordAccessToken)
    {
        try
        {
            await AuthenticationService.Instance.SignInWithOpenIdConnectAsync("oidc-discord", discordAccessToken);
            Debug.Log("User successfully signed in with Discord!");
            Debug.Log("Player ID: " + AuthenticationService.Instance.PlayerId);
            begin_();
            sign_in_panel.SetActive(false);
        }
        catch (AuthenticationException ex)
        {
            Debug.LogError("Authentication error: " + ex.Message);
        }
        catch (RequestFailedException ex)
        {
            Debug.LogError("Request failed: " + ex.Message);
        }
    }
    async Task signUpWithUsernameAndPassword(string username, string password)
    {
        try
        {
            await AuthenticationService.Instance.SignUpWithUsernamePasswordAsync(username, password);
            // The display name is set to the same text as the username right after the account is
            // created, before begin_ runs.
            await AuthenticationService.Instance.UpdatePlayerNameAsync(username);
            begin_();

            sign_in_panel.SetActive(false);
        }
        catch (AuthenticationException ex)
        {
            _showErrorMessage(ex.Message);
        }
        catch (RequestFailedException ex)
        {
            _showErrorMessage(ex.Message);
        }
    }
    void signOut()
    {
        try
        {
            AuthenticationService.Instance.SignOut(true);
            Debug.Log("Signed-Out");
        }
        catch (AuthenticationException ex)
        {
            _showErrorMessage(ex.Message);
        }
        catch (RequestFailedException ex)
        {
            _showErrorMessage(ex.Message);
        }
    }
    /// <summary>
    /// Only the username is kept for prefilling the field in Start. Any password kept earlier under
    /// usr_pas is deleted.
    /// </summary>
    void save_credentials()
    {
        PlayerPrefs.SetString("usr_name", username_input.text);
        PlayerPrefs.DeleteKey("usr_pas"); //the password is not kept in plain PlayerPrefs: a kept one from before is removed
    }
    public void _showErrorMessage(string errorMsg)
    {
        error_msg_txt.text = errorMsg;
        // The message clears after error_Msg_Dur seconds, which is 5 by default.
        Invoke(nameof(hide_error), error_Msg_Dur);
    }
    void hide_error()
    {
        error_msg_txt.text = "";
    }
    void begin_() {
        save_credentials();
        // A missing username becomes an empty string rather than null.
        manager.instance.playerUsername = AuthenticationService.Instance.PlayerInfo.Username ?? "";
        manager.instance.player_ID = AuthenticationService.Instance.PlayerId;
        // Runs after the player ID is set and before the save sequences start.
        leaderboards_manager.instance.onLeaderBoardCheck();
        save_manager.instance.Start_Sequences();
    }


}
