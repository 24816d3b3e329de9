/*
 * Runs a networked text chat. The chat key binding focuses the input field. Send prefixes the
 * username and routes the message through a server RPC, or straight to the client RPC when already
 * on the server. Each client then appends the received line to chat_txt. Only the owning instance
 * subscribes to the shared static event, and Update fades the chat background toward 0.7 alpha
 * while the hide timer runs and toward zero after it ends.
 */
using System.Text.RegularExpressions;
using TMPro;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class communication_manager : NetworkBehaviour
{
    public static communication_manager instance;

    public bool isTyping = false;

    [Header("Setup")]
    public GameObject chatUI;
    public TMP_Text chat_txt;
    public TMP_InputField inputField;

    private float timer_for_hide = -1;
    private Color img_color;

    /// <summary>
    /// Static, so the client RPC invoked on any instance reaches the handler registered by the
    /// locally owned one.
    /// </summary>
    private static event System.Action<string> OnMessage;
    private Input_ac_manager act;

    private void Awake()
    {
        instance = this;

        act = new Input_ac_manager();
        act.Enable();

        act.UI.Chat.performed += Input_onChat;
    }

    private void Start()
    {
       img_color = chatUI.GetComponent<Image>().color;
    }

    private void Input_onChat(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        open_chat();
    }

    public void open_chat()
    {
        inputField.Select();

        // Seconds the background stays faded in before it starts fading out again.
        timer_for_hide = 25;
        isTyping = true;
    }

    public override void OnNetworkSpawn() // Start
    {
        if (!IsOwner)
            return;

        OnMessage += HandleNewMessage;
    }

    private void Update()
    {
        if (!IsOwner)
            return;

        if(timer_for_hide > 0)
        {
            timer_for_hide -= Time.deltaTime;
            // Moves 5% of the remaining gap each frame, so the fade speed depends on frame rate.
            img_color.a = Mathf.Lerp(chatUI.GetComponent<Image>().color.a, 0.7f, 0.05f);
            chatUI.GetComponent<Image>().color = img_color;
        } else if (timer_for_hide <= 0)
        {
            img_color.a = Mathf.Lerp(chatUI.GetComponent<Image>().color.a, 0f, 0.05f);
            chatUI.GetComponent<Image>().color = img_color;
        }
    }

    public override void OnDestroy()
    {
        act.UI.Chat.performed -= Input_onChat;
        act.Disable();

        if (IsOwner)
            OnMessage -= HandleNewMessage;

        base.OnDestroy();
    }

    private void HandleNewMessage(string message)
    {
        chat_txt.text += message;
    }

    public void Send(string message)
    {
        if (!IsOwner)
            return;

        // Control is restored before the blank check, so submitting an empty message still
        // unfreezes the player and locks the cursor.
        EventSystem.current.SetSelectedGameObject(null);
        isTyping = false;
        Cursor.lockState = CursorLockMode.Locked;
        manager.instance.player_camera_mov_ref.isFrozen = false;
        manager.instance.player_mov_script_ref.isFrozen = false;

        if (string.IsNullOrWhiteSpace(message))
            return;

        if (!IsServer)
        {
            Debug.Log("Client-Chat-Call");

            sendMessage_ServerRpc("[" + manager.instance.playerUsername + "]: " + message);
        }
        else if (IsServer)
        {
            Debug.Log("Server-Chat-Call");

            handleMessageOnClients_ClientRpc("[" + manager.instance.playerUsername + "]: " + message);
        }

        inputField.text = "";
    }

    [ServerRpc]
    void sendMessage_ServerRpc(string message)
    {
        handleMessageOnClients_ClientRpc(message);
    }

    [ClientRpc]
    void handleMessageOnClients_ClientRpc(string message)
    {
        // The leading newline puts each message on its own line in chat_txt.
        OnMessage?.Invoke("\n" + as_plain_text(message));
    }

    private static string as_plain_text(string message)
    {
        // Null becomes empty, so the client appends only a newline.
        if (message == null)
            return "";

        string inner = Regex.Replace(message, "</(noparse)", "</\u200B$1", RegexOptions.IgnoreCase);
        return "<noparse>" + inner + "</noparse>";
    }
}
