/*
 * Holds the game's input actions in two groups: the player controls and a UI chat action. Each
 * action is made from only a name, so it carries no bindings in this code. Enable and Disable
 * switch every action on or off together by walking the array that actions() builds.
 */
using UnityEngine.InputSystem;

//the class Unity's Input System generates from the game's input actions (maps Player and UI)
public class Input_ac_manager
{
    public PlayerActions Player = new PlayerActions();
    public UIActions UI = new UIActions();

    public void Enable()
    {
        foreach (InputAction action in actions())
        {
            action.Enable();
        }
    }

    public void Disable()
    {
        foreach (InputAction action in actions())
        {
            action.Disable();
        }
    }

    /// <summary>
    /// Builds a new array on each call that lists all fifteen actions by hand. An action added to
    /// PlayerActions or UIActions but not listed here is never enabled or disabled by Enable and
    /// Disable.
    /// </summary>
    InputAction[] actions() => new InputAction[] { Player.movement, Player.camera, Player.jump, Player.unlockMouse, Player.interact, Player.fire1,
        Player.scrollPetRight, Player.scrollPetLeft, Player.unequip_pets, Player.petAb1, Player.petAb2, Player.petAb3, Player.petAb4, Player.menu, UI.Chat };

    public class PlayerActions
    {
        public InputAction movement = new InputAction("movement");
        public InputAction camera = new InputAction("camera");
        public InputAction jump = new InputAction("jump");
        public InputAction unlockMouse = new InputAction("unlockMouse");
        public InputAction interact = new InputAction("interact");
        public InputAction fire1 = new InputAction("fire1");
        public InputAction scrollPetRight = new InputAction("scrollPetRight");
        public InputAction scrollPetLeft = new InputAction("scrollPetLeft");
        public InputAction unequip_pets = new InputAction("unequip_pets");
        public InputAction petAb1 = new InputAction("petAb1");
        public InputAction petAb2 = new InputAction("petAb2");
        public InputAction petAb3 = new InputAction("petAb3");
        public InputAction petAb4 = new InputAction("petAb4");
        public InputAction menu = new InputAction("menu");
    }

    public class UIActions
    {
        public InputAction Chat = new InputAction("Chat");
    }
}
