/*
 * Manages the local player's pet and its abilities, and reacts only on the owning client. Scroll
 * input cycles the equipped slot through 0–4 and swaps pets through the equip and unequip
 * coroutines, which toggle the animator flag, the displayed pet model and the ability UI. An
 * ability key checks the pet's ability set and the player's SP, spends the SP, puts the pet away,
 * and then activates the ability at once for type 1. For type 0 it only sets an animator trigger,
 * and onTriggerActionAbility activates the ability when called. Update then steps a ready, active,
 * cooldown state machine, re-equipping the pet when the active time runs out and showing both
 * timers on the sliders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Unity.Netcode;

public class player_ability_manager : NetworkBehaviour
{
    /// <summary>
    /// Ability picked by the last successful trigger; the timers and onTriggerActionAbility read it
    /// later.
    /// </summary>
    private ability ability_ref;
  

    /// <summary>
    /// Countdown timers in seconds for the current state, both taken from ability_ref when an
    /// ability starts.
    /// </summary>
    private float cooldownTime;
    private float activeTime;


    /// <summary>
    /// In ready, ability input is accepted; in active, pet scrolling is blocked; in cooldown, only
    /// the timer runs.
    /// </summary>
    private enum abilityState
    {
        ready,
        active,
        cooldown
    }

    private abilityState state;

    [Header("Pet Equiping")]
    public float petEquipTime = 1f;

    public float petUnequipTime = 1f;


    public bool iS_A_PetEquiped;
    /// <summary>
    /// Slot index into save_manager's pet_id list, cycled within 0–4; the pet id stored there in
    /// turn indexes ability_sets_ and displayPets.
    /// </summary>
    public int currentPetEquiped;
    [Header("Setup")]
    public Slider[] ab_ui_slider;
    public TMP_Text[] ab_ui_txt;


    public GameObject[] displayPets;

    public Animator animator;
    public ability_set[] ability_sets_;

    public Transform ability_spawn_point;
    public Transform camera_;

    /// <summary>
    /// Scratch values carried from input to the trigger, and from the trigger to
    /// onTriggerActionAbility.
    /// </summary>
    private int temporary_which_ability;
    private int temporary_pet_id;

    private int temporary_ab_type;
    private ability_set temporary_pet_ability_set;
    private Input_ac_manager playerControls;

    private void Start()
    {
        // Only the owner creates and binds controls, so on other copies playerControls stays null,
        // which OnDestroy checks for.
        if (!IsOwner)
        {
            return;
        }
        playerControls = new Input_ac_manager();
        playerControls.Enable();
        playerControls.Player.scrollPetRight.performed += Input_onScrollRight;
        playerControls.Player.scrollPetLeft.performed += Input_onScrollLeft;
        playerControls.Player.unequip_pets.performed += Input_onUnEquipPet;

        playerControls.Player.petAb1.performed += Input_petAb1;
        playerControls.Player.petAb2.performed += Input_petAb2;
        playerControls.Player.petAb3.performed += Input_petAb3;
        playerControls.Player.petAb4.performed += Input_petAb4;
    }

    public override void OnDestroy()
    {
        if (playerControls != null)
        {
            playerControls.Disable();
        }
        base.OnDestroy();
    }

    private void Input_onScrollRight(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (state == abilityState.active)
        {
            return;
        }

        // A right scroll steps the slot down with wraparound: 0 becomes 4, and 3 becomes 2.
        if (currentPetEquiped == 0)
        {
            currentPetEquiped = 4;
        }
        else
        {
            currentPetEquiped -= 1;
        }

        StartCoroutine(equip_pet());
    }
    private void Input_onScrollLeft(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        if (state == abilityState.active)
        {
            return;
        }

        // A left scroll steps the slot up, and 4 wraps to 0.
        if (currentPetEquiped == 4)
        {
            currentPetEquiped = 0;
        }
        else
        {
            currentPetEquiped += 1;
        }

        StartCoroutine(equip_pet());
    }
    private void Input_onUnEquipPet(UnityEngine.InputSystem.InputAction.CallbackContext obj)
    {
        StartCoroutine(unequip_pet(false, false));
    }

    /// <summary>
    /// Each key stores its ability index, 0 to 3, before taking the shared trigger path.
    /// </summary>
    void Input_petAb1(UnityEngine.InputSystem.InputAction.CallbackContext obj) { temporary_which_ability = 0; triggerAbility(); }
    void Input_petAb2(UnityEngine.InputSystem.InputAction.CallbackContext obj) { temporary_which_ability = 1; triggerAbility(); }
    void Input_petAb3(UnityEngine.InputSystem.InputAction.CallbackContext obj) { temporary_which_ability = 2; triggerAbility(); }
    void Input_petAb4(UnityEngine.InputSystem.InputAction.CallbackContext obj) { temporary_which_ability = 3; triggerAbility(); }

    void triggerAbility()
    {
        // An ability can only start from ready, so a key pressed during active or cooldown is
        // dropped.
        if (state != abilityState.ready)
        {
            return;
        }

        trigger_ready_state_ability();

    }

    void trigger_ready_state_ability()
    {
        temporary_pet_id = save_manager.instance.local_data.pet_id[currentPetEquiped];
        temporary_pet_ability_set = ability_sets_[temporary_pet_id];
        // A pet with fewer abilities than the key index does nothing; for example, a set with two
        // abilities ignores the third and fourth keys.
        if (temporary_which_ability >= temporary_pet_ability_set.abs.Length)
        {
            return;
        }

        ability_ref = ability_sets_[save_manager.instance.local_data.pet_id[currentPetEquiped]].abs[temporary_which_ability];
        temporary_ab_type = ability_sets_[save_manager.instance.local_data.pet_id[currentPetEquiped]].abs[temporary_which_ability].type;


        // A cost equal to the current SP is allowed and leaves 0.
        if (ability_ref.sp_cost > GetComponent<player_health_manager>().sp)
        {
            return;
        }
        GetComponent<player_health_manager>().sp -= ability_ref.sp_cost;

        // Passing isAbDequip as true keeps the sliders visible so they can show the timers while
        // the pet is away.
        StartCoroutine(unequip_pet(false, true));

        if (temporary_ab_type == 0)
        {
            animator.SetTrigger(temporary_pet_ability_set.abs_anim[temporary_which_ability]);
        }
        if (temporary_ab_type == 1)
        {
            ability_ref.Activate(ability_spawn_point.position, camera_, OwnerClientId);
        }

        state = abilityState.active;
        activeTime = ability_ref.activeTime;
        cooldownTime = ability_ref.cooldownTime_;

        // All four sliders show the same active timer.
        for (int i = 0; i < 4; i++)
        {
            ab_ui_slider[i].maxValue = activeTime;
        }
    }

    private void Update()
    {
        if (!IsOwner)
        {
            return;
        }
        switch (state)
        {
            case abilityState.ready:

                break;

            case abilityState.active:
                active_logic();
                break;

            case abilityState.cooldown:
                cooldown_logic();
                break;
        }

    }



    private void active_logic()
    {
        // When the time runs out, the pet is re-equipped and cooldown starts from a full timer.
        // Example: activeTime 2 and cooldown 5 block new abilities for about 7 s.
        if (activeTime > 0)
        {
            activeTime -= Time.deltaTime;
            for (int i = 0; i < 4; i++)
            {
                ab_ui_slider[i].value = activeTime;
            }
        }
        else
        {
            StartCoroutine(equip_pet());
            state = abilityState.cooldown;
            cooldownTime = ability_ref.cooldownTime_;
            for (int i = 0; i < 4; i++)
            {
                ab_ui_slider[i].maxValue = cooldownTime;
            }
        }
    }

    private void cooldown_logic()
    {
        if (cooldownTime > 0)
        {
            cooldownTime -= Time.deltaTime;
            for (int i = 0; i < 4; i++)
            {
                ab_ui_slider[i].value = cooldownTime;
            }
        }
        else
        {
            state = abilityState.ready;
            for (int i = 0; i < 4; i++)
            {
                ab_ui_slider[i].value = 0;
            }
        }
    }


    /// <summary>
    /// Activates the current ability; for types other than 0 and 1 nothing happens.
    /// </summary>
    public void onTriggerActionAbility()
    {
        if (temporary_ab_type == 0)
        {
            ability_ref.Activate(ability_spawn_point.position, camera_, OwnerClientId);
        }
        if (temporary_ab_type == 1)
        {
            ability_ref.Activate(ability_spawn_point.position, camera_, OwnerClientId);
        }
    }

    IEnumerator equip_pet()
    {
        // If a pet is already out, the call is handed to unequip_pet with a callback that
        // re-enters this coroutine after petUnequipTime. Switching pets is therefore unequip,
        // wait, then equip.
        if (iS_A_PetEquiped)
        {
            StartCoroutine(unequip_pet(true, false));
        }
        else
        {
            animator.SetBool("equip_pet", true);

            change_display_pet(currentPetEquiped);

            // Shows and labels one slider for each ability of the newly equipped pet.
            for (int i = 0; i < ability_sets_[save_manager.instance.local_data.pet_id[currentPetEquiped]].abs.Length; i++)
            {
                ab_ui_slider[i].gameObject.SetActive(true);
                ab_ui_txt[i].text = ability_sets_[save_manager.instance.local_data.pet_id[currentPetEquiped]].abs[i].name_;
            }

            iS_A_PetEquiped = true;
            yield return new WaitForSeconds(petEquipTime);
        }
    }

    void change_display_pet(int cur_pet_equiped)
    {
        for (int i = 0; i < displayPets.Length; i++)
        {
            displayPets[i].SetActive(false);
        }

        // displayPets is indexed by the stored pet id, not by the slot.
        displayPets[save_manager.instance.local_data.pet_id[cur_pet_equiped]].SetActive(true);

    }
    IEnumerator unequip_pet(bool equip_call_back, bool isAbDequip)
    {
        animator.SetBool("equip_pet", false);

        

        // The flag is cleared at once, before the wait, so a chained equip_pet later takes the
        // equip branch.
        iS_A_PetEquiped = false;
        if (!isAbDequip)
        {
            for (int i = 0; i < 4; i++)
            {
                ab_ui_slider[i].gameObject.SetActive(false);
            }
        }
        yield return new WaitForSeconds(petUnequipTime);

        if (equip_call_back)
        {
            StartCoroutine(equip_pet());
        }
    }

}
