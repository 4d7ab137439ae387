/*
 * Holds four static lock objects, one each of GenLock, UiLock, PlayerMovementLock and
 * PlayerInteractionsLock, so callers can lock or unlock all of them in one call and pass the ones
 * to leave alone as exceptions.
 */
using core.x.prop;
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using Random = UnityEngine.Random;

namespace Utility.Lockers
{
    public class GenLock : LockerBase { }
    public class PlayerMovementLock : LockerBase { }
    public class PlayerInteractionsLock : LockerBase { }

    public static class Locker
    {
        private static LockerBase[] _lockers;
        public static readonly GenLock Main = new();
        public static readonly UiLock Ui = new();
        public static readonly PlayerInteractionsLock Interactions = new();
        public static readonly PlayerMovementLock Movement = new();
        
        static Locker()
        {
            // Static field initializers run before this body, so the array holds the four ready
            // instances, and its order is the order in which Lock and Unlock are called.
            _lockers = new LockerBase[] { Main, Ui, Movement, Interactions };
        }
    
        /// <summary>
        /// With no arguments, exceptions is an empty array, so every locker is locked.
        /// </summary>
        static public void LockAll(params LockerBase[] exceptions)
        {
            foreach (var locker in _lockers)
                if (!exceptions.Contains(locker))
                    locker.Lock();
        }
    
        static public void UnlockAll(params LockerBase[] exceptions)
        {
            foreach (var locker in _lockers)
                if (!exceptions.Contains(locker))
                    locker.Unlock();
        }
    }
    public class UiLock : LockerBase
    {
    }
}
