/*
 * Separator with a localized heading. Create instantiates the separator prefab under a parent and
 * calls Setup, which sets the localization entry of the "MainText" child.
 */
using general.managers.prefabs;
using UnityEngine;
using UnityEngine.Localization.Components;
using Utilities;

namespace ui.common.separators
{
    public class TextHeaderSep : MonoBehaviour
    {
        private LocalizeStringEvent _text;

        private RectTransform tf;

        protected void Awake()
        {
            tf = GetComponent<RectTransform>();
            _text = Ext.FindComponentChild<LocalizeStringEvent>(tf, "MainText");
        }
        public void Setup(string content)
        {
            // The content is given as the localization entry key, not as the text that is shown.
            _text.SetEntry(content);
        }
        
        public static void Create(RectTransform parent, string text)
        {
            // Awake runs during Instantiate for an active prefab, so _text is set before Setup.
            var separator = Instantiate(PrefabManager.I.catalogueSeparatorText, parent);
            separator.Setup(text);
        }
    }
}
