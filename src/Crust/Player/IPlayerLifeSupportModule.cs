/*
 * Declares two life-support events: a float value change and death.
 */
using System;

namespace Crust.Player
{
    public interface IPlayerLifeSupportModule
    {
        event Action<float> OnValueTempChange;
        event Action OnDeath;
    }
}
