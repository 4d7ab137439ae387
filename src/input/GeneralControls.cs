/*
 * Builds an input action asset in code with two maps, player and Menu, and exposes typed accessors
 * for their actions. The constructor creates every map and action and keeps them in readonly
 * fields. PlayerActions and MenuActions are views that hold only the wrapper and read those fields
 * through it, so every view reaches the same actions. The constructor enables nothing; actions
 * respond only after Enable is called on the wrapper, on a map view, or on the asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace input
{
    /// <summary>
    /// The wrapper the engine generates from the game's input actions: map "player" (Movement,
    /// LightToggle, CamRotation, Click) and map "Menu" (MenuToggle, HelpToggle).
    /// </summary>
    public class GeneralControls : IInputActionCollection, IDisposable
    {
        public InputActionAsset asset { get; }

        public GeneralControls()
        {
            // Movement and CamRotation are Value actions that carry a reading, while LightToggle,
            // Click and both Menu actions are Buttons. No bindings are added, so no device control
            // is tied to any action here.
            asset = ScriptableObject.CreateInstance<InputActionAsset>();
            m_player = asset.AddActionMap("player");
            m_player_Movement = m_player.AddAction("Movement", InputActionType.Value);
            m_player_LightToggle = m_player.AddAction("LightToggle", InputActionType.Button);
            m_player_CamRotation = m_player.AddAction("CamRotation", InputActionType.Value);
            m_player_Click = m_player.AddAction("Click", InputActionType.Button);
            m_Menu = asset.AddActionMap("Menu");
            m_Menu_MenuToggle = m_Menu.AddAction("MenuToggle", InputActionType.Button);
            m_Menu_HelpToggle = m_Menu.AddAction("HelpToggle", InputActionType.Button);
        }

        /// <summary>
        /// Every action is disabled before the asset is destroyed, so none stays enabled after
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            asset.Disable();
            UnityEngine.Object.Destroy(asset);
        }

        /// <summary>
        /// Yields actions map by map in creation order: Movement, LightToggle, CamRotation and
        /// Click, then MenuToggle and HelpToggle.
        /// </summary>
        public IEnumerator<InputAction> GetEnumerator()
        {
            foreach (var map in asset.actionMaps)
            foreach (var action in map.actions)
                yield return action;
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Enable() => asset.Enable();
        public void Disable() => asset.Disable();

        // player
        private readonly InputActionMap m_player;
        private readonly InputAction m_player_Movement;
        private readonly InputAction m_player_LightToggle;
        private readonly InputAction m_player_CamRotation;
        private readonly InputAction m_player_Click;

        public struct PlayerActions
        {
            private readonly GeneralControls m_Wrapper;
            public PlayerActions(GeneralControls wrapper) { m_Wrapper = wrapper; }
            public InputAction Movement => m_Wrapper.m_player_Movement;
            public InputAction LightToggle => m_Wrapper.m_player_LightToggle;
            public InputAction CamRotation => m_Wrapper.m_player_CamRotation;
            public InputAction Click => m_Wrapper.m_player_Click;
            public InputActionMap Get() => m_Wrapper.m_player;
            public void Enable() => Get().Enable();
            public void Disable() => Get().Disable();
            public bool enabled => Get().enabled;
        }

        /// <summary>
        /// Returns a new view on each access; because it holds only the wrapper reference, any copy
        /// reads and toggles the same map and actions.
        /// </summary>
        public PlayerActions player => new(this);

        // Menu
        private readonly InputActionMap m_Menu;
        private readonly InputAction m_Menu_MenuToggle;
        private readonly InputAction m_Menu_HelpToggle;

        public struct MenuActions
        {
            private readonly GeneralControls m_Wrapper;
            public MenuActions(GeneralControls wrapper) { m_Wrapper = wrapper; }
            public InputAction MenuToggle => m_Wrapper.m_Menu_MenuToggle;
            public InputAction HelpToggle => m_Wrapper.m_Menu_HelpToggle;
            public InputActionMap Get() => m_Wrapper.m_Menu;
            public void Enable() => Get().Enable();
            public void Disable() => Get().Disable();
            public bool enabled => Get().enabled;
        }

        public MenuActions Menu => new(this);
    }
}
