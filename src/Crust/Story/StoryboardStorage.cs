/*
 * Asset that stores story messages and flag events for other code to read. In the editor, outside
 * play mode, each message with a null or empty key is replaced by a new message built from it with
 * a random 12-character key, so new entries get an identifier automatically.
 */
using UnityEngine;
using Utilities;
using Utilities.random;

namespace Crust.Story
{
    [CreateAssetMenu(fileName = "Storyboard", menuName = "Scriptables/Storyboard", order = 0)]
    public class StoryboardStorage : ScriptableObject
    {
        [SerializeField]
        private Player.StoryMessage[] _messages;
        [SerializeField]
        private Player.StoryFlagEvents[] _flagEvents;
        
        public Player.StoryFlagEvents[] FlagEvents => _flagEvents;
        public Player.StoryMessage[] Messages => _messages;

        private void OnValidate()
        {
            if(Application.isPlaying) return;
            for (var i = 0; i < _messages.Length; i++)
            {
                if (_messages[i].Key.IsNullOrEmpty())
                {
                    // Written back into the array so the asset keeps the generated key.
                    _messages[i] = new Player.StoryMessage(_messages[i], RandId.G(12));
                }
            }
        }
    }
}
