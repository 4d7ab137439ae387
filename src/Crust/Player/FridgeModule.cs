/*
 * Holds the habitat's food rations and anti-radiation medicine and announces every change to
 * either count. Initialize must run first to fetch the player's backpack. TakeFromBackpack then
 * moves all food packs and health packs from the backpack into these stocks. Both counts are kept
 * at zero or above.
 */
using System;
using logic;
using UnityEngine;

namespace Crust.Player
{
    [System.Serializable]
    public class FridgeModule
    {
        [SerializeField]
        private player.PlayerController _playerController;
        [SerializeField]
        private int _rationsCount = 6;
        [SerializeField]
        private int _antiRadCount = 1;
        private VirtualBackpackBase _backpack;
        public event Action<int> OnProvisionsChanged;
        public event Action<int> OnMedChanged;

        public void Initialize()
        {
            _backpack = _playerController.PlayerBackpack;
        }

        public int Provisions
        {
            get => _rationsCount;
            set
            {
                // Negative values are stored as 0, and listeners are told on every set, even when
                // the count is unchanged.
                _rationsCount = Mathf.Max(value, 0);
                OnProvisionsChanged?.Invoke(_rationsCount);
            }
        }

        public int Medicine
        {
            get => _antiRadCount;
            set
            {
                _antiRadCount = Mathf.Max(value, 0);
                OnMedChanged?.Invoke(_antiRadCount);
            }
        }

        public void TakeFromBackpack()
        {
            // The whole stack is moved, not one item; e.g. 3 food packs raise Provisions by 3 and
            // leave none in the backpack.
            if (_backpack.resItems.TryGetValue(world.data.ResMatType.FoodPack, out int food))
            {
                _playerController.PlayerBackpack.RemoveItem(world.data.ResMatType.FoodPack, food);
                Provisions += food;
            }
            if (_backpack.resItems.TryGetValue(world.data.ResMatType.HealthPack, out int med))
            {
                _playerController.PlayerBackpack.RemoveItem(world.data.ResMatType.HealthPack, med);
                Medicine += med;
            }
        }
    }
}
