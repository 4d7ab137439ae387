/*
 * Returns the member name of a ResMatType value, or its number when no member matches.
 */
using world.data;

namespace logic.crafting.data
{
    public static class ResMatTypeExt
    {
        public static string ParseToString(this ResMatType matType) => matType.ToString();
    }
}
