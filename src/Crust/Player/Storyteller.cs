/*
 * Drives a keyed chain of story messages. Initialize indexes the storyboard and shows "Start" two
 * seconds later; each message pauses the runner and locks all but UI input until the frame's
 * callback either shows NextKey or ends the chain. Keys starting "FLAG_" set flags rather than
 * show text, and CheckFlags turns a fully set flag group into its trigger message. Zones
 * registered through SubscribePoi receive an on-screen pointer when a message names their key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crust.Story;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Utilities;
using Utility.Lockers;

namespace Crust.Player
{
    [Serializable]
    public class Storyteller : IDisposable
    {
        [SerializeField] ScenarioFrame _frame;
        [SerializeField] StoryboardStorage _storyboard;
        [SerializeField] ui.trackers.PoiPinPoint _pointerPrefab;
        [SerializeField] private Transform _trackerCanvas;
        public static Storyteller Instance;

        private Dictionary<string, StoryMessage>
            _messageDict = new Dictionary<string, StoryMessage>();

        private Dictionary<string, ui.trackers.PoiPinPoint> _pointers = new Dictionary<string, ui.trackers.PoiPinPoint>();
        private Dictionary<string, PoiZone> _poiZones = new Dictionary<string, PoiZone>();
        private HashSet<string> _flags = new HashSet<string>();

        public void Initialize()
        {
            Instance = this;
            _messageDict.Clear();
            _pointers.Clear();
            _poiZones.Clear();
            // Dictionary.Add throws on a repeated key, so storyboard message keys must be unique.
            foreach (var message in _storyboard.Messages) _messageDict.Add(message.Key, message);
            DelayedStart();
        }

        private async UniTask DelayedStart()
        {
            await UniTask.WaitForSeconds(2);
            DisplayMessage("Start");
        }

        public void DisplayMessage(string messageKey)
        {
            // Example: "FLAG_Door" adds the flag "Door" and shows nothing; Replace strips every
            // occurrence of the prefix, not just the leading one.
            if (messageKey.StartsWith("FLAG_"))
            {
                _flags.Add(messageKey.Replace("FLAG_", ""));
                CheckFlags();
                return;
            }

            if (!_messageDict.TryGetValue(messageKey, out var message))
            {
                Debug.LogError($"Cannot find story message {messageKey}");
                return;
            }

            Locker.LockAll();
            Locker.Ui.Unlock();
            general.Runner.Instance.Pause();

            _frame.Show(message.Header, message.Message, () =>
            {
                // A chain ends on an empty NextKey or a flag key, and only then are the locks, the
                // pause and the frame undone, so a chain of messages keeps the game paused from
                // first to last.
                if (string.IsNullOrEmpty(message.NextKey) || message.NextKey.StartsWith("FLAG_"))
                {
                    Locker.UnlockAll();
                    general.Runner.Instance.Unpause();
                    _frame.Hide();
                    if (message.NextKey.StartsWith("FLAG_"))
                    {
                        _flags.Add(message.NextKey.Replace("FLAG_", ""));
                        CheckFlags();
                    }

                    return;
                }

                DisplayMessage(message.NextKey);
            });

            foreach (var ptr in message.PointerKeys)
            {
                ActivatePoi(ptr);
            }
        }

        private void CheckFlags()
        {
            foreach (var flagEvent in _storyboard.FlagEvents)
            {
                // Counts how many of the event's flags are set; for flags A and B with only A set,
                // met is 1 of 2 and the event does not fire.
                int met = 0;
                foreach (var flag in flagEvent.Flags)
                {
                    if (_flags.Contains(flag))
                        met++;
                }

                if (met == flagEvent.Flags.Length)
                {
                    // The matched flags are consumed so this event cannot fire again until all of
                    // them are set anew.
                    foreach (var flag in flagEvent.Flags)
                    {
                        _flags.Remove(flag);
                    }

                    DisplayMessage(flagEvent.Trigger);
                }
            }
        }

        void ActivatePoi(string poiKey)
        {
            // A key that already has a pointer is ignored, so each zone gets at most one pointer.
            if (_pointers.Keys.Contains(poiKey))
                return;

            var tgt = _poiZones[poiKey].Tf;
            var poi = UnityEngine.Object.Instantiate(_pointerPrefab, _trackerCanvas.position, Quaternion.identity, _trackerCanvas);
            poi.SetTarget(tgt);
            poi.Show();
            _pointers.Add(poiKey, poi);
            _poiZones[poiKey].Activate();
        }

        public void SubscribePoi(PoiZone poiZone)
        {
            _poiZones.Add(poiZone._poiKey, poiZone);
        }

        public void Dispose()
        {
            Instance = null;
        }

        public void DisablePoi(string poiKey)
        {
            // Hides and then destroys the pointer but leaves its key in _pointers, so a later
            // ActivatePoi for the same key returns early.
            var tracker = _pointers[poiKey];
            tracker.Hide(() => UnityEngine.Object.Destroy(tracker.gameObject));
        }
    }
}
