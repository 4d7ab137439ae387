/*
 * Disposable backpack UI animation exposing appear and toggle as coroutine enumerators.
 */
using System;
using System.Collections;

namespace ui.inventory.ani
{
    public interface IBackPackUiAni: IDisposable
    {
        IEnumerator Appear_C(bool isShown = true);
        IEnumerator Toggle_C();
    }
}
