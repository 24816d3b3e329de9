/*
 * Trades all bones for treats at one treat per three bones, then saves and posts the new treat
 * total to a leaderboard.
 */
using Unity.Netcode;
using UnityEngine;

public class currency_exchange_npc : MonoBehaviour
{
    public void exchange_bones()
    {
        // Integer division runs first and the remainder is lost when bones reset, so 10 bones give
        // 3 treats.
        save_manager.instance.local_data.player_treats += Mathf.RoundToInt(save_manager.instance.local_data.player_bones / 3);
        save_manager.instance.local_data.player_bones = 0;
        save_manager.instance.save_only_();

        leaderboards_manager.instance.addScoreToLeaderboard("mtc", save_manager.instance.local_data.player_treats);
    }
}
