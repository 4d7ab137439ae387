/*
 * Holds one public lock flag; Lock and Unlock set it directly, without counting nested calls.
 */
namespace Utility.Lockers
{
    public abstract class LockerBase
    {
        public bool Locked { get; private set; }

        public void Lock() => Locked = true;
        public void Unlock() => Locked = false;
    }
}
