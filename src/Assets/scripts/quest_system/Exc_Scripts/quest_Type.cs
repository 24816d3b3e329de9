//the kinds of quest goal (quest_goal.quest_type)
public enum quest_Type
{
    bone_gather,
    specific_bone_gather,
    mobs_kill,
    specific_mob_kill,
    hamptersoul_find
}
