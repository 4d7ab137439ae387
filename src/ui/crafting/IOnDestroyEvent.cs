/*
 * Exposes a parameterless OnDestroyEvent for subscribers to hook.
 */
using System;

namespace ui.crafting
{
    public interface IOnDestroyEvent
    {
        event Action OnDestroyEvent;
    }
}
