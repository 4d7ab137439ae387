/*
 * Kills the player once when a radiation fraction reaches 1 or an oxygen fraction reaches 0,
 * comparing approximately so values very close to the limit also count.
 */
using System;
using UnityEngine;
using Utilities;

namespace Crust.Player
{
    public class PlayerHealthModule
    {
        private bool _playerDead;
        public event Action OnPlayerDeath;

        public void CheckHealthRad(float t)
        {
            if(t.Approx( 1f))
                // Die
                KillPlayer();
        }

        public void CheckHealthOxi(float t)
        {
            if(t.Approx(0f) )
                // Die
                KillPlayer();
        }

        private void KillPlayer()
        {
            // Later triggers are ignored, so OnPlayerDeath fires at most once per instance.
            if(_playerDead)
                return;
            _playerDead = true;
            OnPlayerDeath?.Invoke();
        }
    }
}
