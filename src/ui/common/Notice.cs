/*
 * Static entry point that loads the confirmation window prefab once, instantiates it on demand
 * under a canvas in the scene, and forwards confirmations, notices and errors to that single
 * window.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ui.common
{
public static class Notice{
private static ConfirmationScreen _prefab;

/// <summary>
/// The prefab is loaded from Resources when the class is first used.
/// </summary>
static Notice()
{ _prefab = Resources.Load<ConfirmationScreen>("GUI/Gui_General_Prefabs/ConfScreen"); }

private static ConfirmationScreen InstWindowAnywhere()
{
    var any = Object.FindObjectsOfType<Canvas>();
    // Prefers the first screen-space overlay canvas; otherwise the first canvas found becomes the
    // parent.
    var screen = (any.Where(c=>c.renderMode == RenderMode.ScreenSpaceOverlay).FirstOrDefault()??any[0]).transform;
    return Object.Instantiate(_prefab, screen.position, screen.rotation, screen);
}
private static ConfirmationScreen _window;
/// <summary>
/// Created on first use and cached; a window destroyed since (for example by a scene load) is
/// created again.
/// </summary>
public static ConfirmationScreen ConfScreen => _window ? _window : (_window = InstWindowAnywhere());

public static void Confirmation(string message, Action onConfirm, Action onDecline = null)
{ ConfScreen.Enable(message, onConfirm, onDecline); }
public static void Message(string msg)
{ ConfScreen.EnableNotice(msg); }
public static void Error(string msg)
{ ConfScreen.EnableError(msg); }}}
