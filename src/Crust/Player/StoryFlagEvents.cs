/*
 * Serializable pairing of a set of flag strings with one trigger string.
 */
using System;

namespace Crust.Player
{
    [Serializable]
    public struct StoryFlagEvents
    {
        public string[] Flags;
        public string Trigger;
    }
}
