/*
 * Test generator whose output follows the inspector value each frame, clamped to
 * 0..maxGeneratedPower, raising OnPowerChange only when the clamped value changes.
 */
using UnityEngine;

namespace world.power
{
    public class SolarPowerGenTest : PowerGenerator
    {
        [Range(0, 40)]
        [SerializeField] public int currentTestPower;

        private int _oldGeneratedPower;

        protected override void Init() { }

        private void LateUpdate()
        {
            CurrentGeneratedPower = currentTestPower;
            if (CurrentGeneratedPower == _oldGeneratedPower) return;

            _oldGeneratedPower = CurrentGeneratedPower;
            InvokeOnPowerChange();
        }
    }
}
