/*
 * Serializable save record that data_manager stores as JSON: currencies, xp, tool parts, quest
 * state, five pet slots and lists of owned ids.
 */
using System.Collections.Generic;

[System.Serializable]
public class _data
{
    public long player_xp;
    public long player_bones;
    public long player_treats;
    public int tool_type;
    public int tool_handle;
    public int tool_head;
    public int tool_doodle;
    public int current_quest_master;
    public int current_quest_id;
    public int current_quest_progress;
    /// <summary>
    /// Arrays start with five slots, one per pet.
    /// </summary>
    public long[] pet_xp = new long[5];
    public long[] pet_kill_count = new long[5];
    public long[] pet_total_yield_count = new long[5];
    public int[] pet_id = new int[5];
    public int[] pet_star_sign = new int[5];
    public List<int> doodles = new List<int>();
    public List<int> containers = new List<int>();
    public List<int> hamsterSouls = new List<int>();
    public List<int> quest_line_all_npc = new List<int>();
}
