/*
 * Names the ways a player can die, with IsAlive as a further value.
 */
namespace Crust.Player
{
    public enum DeathCause
    {
        BatteryDied,
        NoFood,
        TooMuchRad,
        NoOxygen,
        SuitBatteryDied,
        IsAlive
    }
}
