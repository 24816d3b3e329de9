/*
 * Routes animation events to effects. The slash event plays its sound and particles, then has the
 * root's player_action_manager resolve hits. The block event only plays effects, and the ability
 * event hands off to ab_manager.
 */
using UnityEngine;

public class animation_action_manager : MonoBehaviour
{
    [Header("Slash-Setup")]
    public ParticleSystem slash_fx;
    public AudioClip slash_sfx;

    [Header("Block-Setup")]
    public ParticleSystem block_fx;
    public AudioClip block_sfx;
    [Header("References")]
    public player_ability_manager ab_manager;

    public void call_slash_fx()
    {
        
        play_SFX.instance.play_sfx(slash_sfx);
        slash_fx.Play();
        // The component is looked up on the root object on every slash, so the root must carry a
        // player_action_manager.
        transform.root.GetComponent<player_action_manager>().call_hits();
    }

    public void call_block_fx()
    {
        play_SFX.instance.play_sfx(block_sfx);
        block_fx.Play();
    }

    ///==================================================================ability-end
    public void onAnimationTriggerAction()
    {
        ab_manager.onTriggerActionAbility();        
    }
}
