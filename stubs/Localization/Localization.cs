// Engine stand-in: the Localization package as the game's scripts use it. String tables are not shipped,
// so a localized string gives its entry key.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString
    {
        public string TableReference;
        public string TableEntryReference;

        public LocalizedString() { }
        public LocalizedString(string tableReference, string entryReference)
        {
            TableReference = tableReference;
            TableEntryReference = entryReference;
        }

        public bool IsEmpty => string.IsNullOrEmpty(TableEntryReference);
        public object[] Arguments { get; set; }
        public event Action<string> StringChanged;

        public void SetReference(string table, string entry)
        {
            TableReference = table;
            TableEntryReference = entry;
            RefreshString();
        }

        public string GetLocalizedString() => TableEntryReference ?? "";
        public string GetLocalizedString(params object[] arguments) => GetLocalizedString();
        public void RefreshString() => StringChanged?.Invoke(GetLocalizedString());
        public override string ToString() => GetLocalizedString();
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>Raises OnUpdateString with the entry key; the text component on the same object shows it, which
    /// is the inspector's wiring of OnUpdateString in the game's prefabs.</summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        [Serializable] public class UnityEventString : UnityEvent<string> { }

        [SerializeField] private LocalizedString m_StringReference = new();
        [SerializeField] private UnityEventString m_UpdateString = new();

        public UnityEventString OnUpdateString { get => m_UpdateString; set => m_UpdateString = value; }

        public LocalizedString StringReference
        {
            get => m_StringReference;
            set
            {
                m_StringReference = value ?? new LocalizedString();
                RefreshString();
            }
        }

        public void SetTable(string tableReference) => m_StringReference.TableReference = tableReference;

        public void SetEntry(string entryName)
        {
            m_StringReference.TableEntryReference = entryName;
            RefreshString();
        }

        public void RefreshString()
        {
            var s = m_StringReference.GetLocalizedString();
            var text = GetComponent<TMPro.TMP_Text>();
            if (text != null) text.text = s;
            m_UpdateString.Invoke(s);
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        public static string SelectedLocale { get; set; } = "ru";
    }
}
