/*
 * Serializable story entry that links to a following entry by key and lists point-of-interest keys
 * to reveal when it is shown.
 */
using System;
using UnityEngine;

namespace Crust.Player
{
    [Serializable]
    public struct StoryMessage
    {
        public string Key;
        public string Header;
        [TextArea] public string Message;
        public string NextKey;
        public string[] PointerKeys;

        /// <summary>
        /// Copies every field from message except Key, which takes s instead.
        /// </summary>
        public StoryMessage(StoryMessage message, string s)
        {
            Key = s;
            Header = message.Header;
            Message = message.Message;
            NextKey = message.NextKey;
            PointerKeys = message.PointerKeys;
        }
    }
}
