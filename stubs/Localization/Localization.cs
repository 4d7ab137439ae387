// Engine stand-in: the Localization package as the game's scripts use it. String tables are not shipped,
// so a localized string gives its entry key.
using System;
using UnityEngine;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        public string TableReference;
        public string TableEntryReference;

        public string GetLocalizedString() => TableEntryReference ?? "";
        public override string ToString() => GetLocalizedString();
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>Shows the entry key on the text component of the same object, which is how the game's prefabs
    /// wire the event's updated string in the inspector.</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] private LocalizedString m_StringReference = new();

        public LocalizedString StringReference
        {
            get => m_StringReference;
            set
            {
                m_StringReference = value ?? new LocalizedString();
                RefreshString();
            }
        }

        public void SetEntry(string entryName)
        {
            m_StringReference.TableEntryReference = entryName;
            RefreshString();
        }

        public void RefreshString()
        {
            var text = GetComponent<TMPro.TMP_Text>();
            if (text != null) text.text = m_StringReference.GetLocalizedString();
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    /// <summary>The namespace the game's scripts import; they call nothing of it.</summary>
    public static class LocalizationSettings { }
}
