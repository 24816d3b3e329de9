/*
 * Keeps one persistent object that publishes the game's Discord rich presence: a details line, a
 * large image with hover text, and an elapsed time counted from startup. Awake keeps the first
 * instance across scene loads and destroys later duplicates. Start creates the Discord client
 * without requiring Discord to be running. Each frame, Update pumps the SDK callbacks and
 * LateUpdate republishes the activity; any exception in either destroys the object, ending
 * presence updates.
 */
using Discord;
using System;
using UnityEngine;

public class discord_controller : MonoBehaviour
{
    public static bool instanceExists;
    public Discord.Discord discord;

    public long applicationID;

    [Space]
    public string details = "Exploring The Wilderness";

    [Space]
    public string largeImage = "game_icon_full";
    public string largeText = "Pomeranian Pack Simulator";

    private long time;

    private void Awake()
    {
        if (!instanceExists)
        {
            instanceExists = true;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            if (FindObjectsOfType(GetType()).Length > 1)
            {
                Destroy(gameObject);
            }
        }
    }

    private void Start()
    {
        discord = new Discord.Discord(applicationID, (UInt64)CreateFlags.NoRequireDiscord);
        // Captured once, since the surviving object persists, so elapsed time runs from its first
        // Start.
        time = DateTimeOffset.Now.ToUnixTimeMilliseconds();
    }

    private void Update()
    {
        try
        {
            discord.RunCallbacks();
        }
        catch
        {
            Destroy(gameObject);
        }
    }

    private void LateUpdate()
    {
        updateStatus();
    }

    private void updateStatus()
    {
        try
        {
            var activityManager = discord.GetActivityManager();

            var activity = new Discord.Activity
            {
                Details = details,
                Assets =
                {
                    LargeImage = largeImage,
                    LargeText = largeText,
                },
                Timestamps =
                {
                    Start = time
                },
            };
            activityManager.UpdateActivity(activity, (res) => { });
        }
        catch
        {
            Destroy(gameObject);
        }
    }
}
