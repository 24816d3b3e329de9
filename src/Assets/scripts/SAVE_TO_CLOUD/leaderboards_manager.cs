/*
 * Reads and writes Unity Leaderboards scores. Each ID in board_ids is paired by index with a text
 * field in boards_txt, and a check fills every field with a ranked list.
 */
using Unity.Services.Leaderboards;
using TMPro;
using UnityEngine;
using Newtonsoft.Json;

public class leaderboards_manager : MonoBehaviour
{
    public static leaderboards_manager instance;

    [Header("Setup")]
    public string[] board_ids;
    public TMP_Text[] boards_txt;

    private void Awake()
    {
        instance = this;
    }

    public void onLeaderBoardCheck()
    {
        for (int i = 0; i < board_ids.Length; i++)
        {
            // DisplayScores is async void, so the boards are requested together and each field
            // fills when its own reply arrives.
            DisplayScores(i);
        }
    }
    public async void addScoreToLeaderboard(string leader_board_id, long count)
    {
        var scoreResponse = await LeaderboardsService.Instance.AddPlayerScoreAsync(leader_board_id, count);

        // The response is turned into JSON only so that it can be logged.
        string serializedScore = Newtonsoft.Json.JsonConvert.SerializeObject(scoreResponse);
        Debug.Log(serializedScore);
    }
    async void DisplayScores(int board_picked)
    {
        var scoresResponse = await LeaderboardsService.Instance.GetScoresAsync(board_ids[board_picked]);

        string board_text = "";

        for (int i = 0; i < scoresResponse.Results.Count; i++)
        {
            // Ranks are numbered from 1 in the order the service returns them, for example "1.
            // name: 250". No results leave the field empty.
            board_text += $"{i + 1}. {scoresResponse.Results[i].PlayerName}: {scoresResponse.Results[i].Score}\n";
        }
        Debug.Log(board_text);
        boards_txt[board_picked].text = board_text;
    }
}
