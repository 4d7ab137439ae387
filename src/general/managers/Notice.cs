/*
 * Shows confirm notices. SetGameCanvas must run first to set the parent transform. Warning
 * instantiates the confirm prefab at that transform's position and rotation, then passes the text,
 * callback, header key and toggle key to SetUp.
 */
using data.scriptable;
using general.managers.prefabs;
using ui.notice;
using UnityEngine;
using UnityEngine.Events;
using Utilities;
using Object = UnityEngine.Object;

namespace general.managers
{
    public static class Notice
    {
        private static Transform _noticeRootTf;

        public static void SetGameCanvas( Transform noticeCanvas)
        {
            _noticeRootTf = noticeCanvas;
        }

        public static void Warning(string mainTxt, UnityAction onConfirm, string headerTxt = "t_warning", string toggleKey = "")
        {
            Object.Instantiate(PrefabManager.I.confirmNotice, _noticeRootTf.position, _noticeRootTf.rotation, _noticeRootTf)
                .SetUp( mainTxt, onConfirm, headerTxt, toggleKey);
        }
    }
}
