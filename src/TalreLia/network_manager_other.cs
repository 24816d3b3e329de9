/*
 * Starts a Netcode for GameObjects session as host, dedicated server or client, then hides the
 * menu objects and shows the gameplay UI. Awake stores the static instance and scans the command
 * line, so launching with -runserver starts a server with no menu input. Host and server both load
 * the scene picked by gameMode, while the client only sets the address and connects.
 */
using TMPro;
using Unity.Netcode;
using UnityEngine;

public class network_manager_other : NetworkBehaviour
{
    public static network_manager_other instance;

    [Header("Settings")]
    public int maxPlayers = 100;
    public int gameMode = 0;

    public string[] scenes;

    [Header("Setup")]
    public TMP_InputField ip_input;

    public GameObject[] ui_list;
    public GameObject gameplay_ui;

    [Header("To-Disable")]
    public GameObject server_warning;

    private void Awake()
    {
        instance = this;

        setup_args();
    }

    private void setup_args()
    {
        var args = System.Environment.GetCommandLineArgs();
        foreach (string arg in args)
        {
            if (arg == "-runserver")
            {
                server_start();
            }
        }
    }

    public void host_start()
    {
        NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Address = ip_input.text;
        NetworkManager.StartHost();

        // gameMode indexes scenes directly, so it must stay within the array's bounds.
        NetworkManager.Singleton.SceneManager.LoadScene(scenes[gameMode], UnityEngine.SceneManagement.LoadSceneMode.Single);

        disableUI();
    }

    public void server_start()
    {
        NetworkManager.StartServer();
        NetworkManager.Singleton.SceneManager.LoadScene(scenes[gameMode], UnityEngine.SceneManagement.LoadSceneMode.Single);

        // Only the server path turns on server_warning.
        server_warning.SetActive(true);

        disableUI();
    }

    public void client_start(string ip)
    {
        NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>().ConnectionData.Address = ip;
        NetworkManager.StartClient();

        disableUI();
    }

    public void client_start_btn()
    {
        client_start(ip_input.text);
    }

    public void disableUI()
    {
        for (int i = 0; i < ui_list.Length; i++)
        {
            ui_list[i].SetActive(false);
        }

        gameplay_ui.SetActive(true);
    }
}
