/*
 * Plays time-based tweens on UniTask, one step per frame. Most routines count a remaining time
 * down by Time.deltaTime and turn it into progress t = 1 - remaining / aniTime. They shape t with
 * an EasingTool curve or pass it to a callback, then write the result to a Transform,
 * RectTransform, CanvasGroup, Image, TMP text or delegate. AnimateText instead waits fixed
 * intervals. After its loop each routine assigns the exact end value (AniScale only if its
 * Transform still exists), so uneven frame times never leave a target short. Only AnimateAsync and
 * AnimateText take a cancellation token.
 */
using System;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Utility.Tools.Easing;
using core;
using TMPro;

namespace Utility.Tools
{
    public class AniTool
    {
        /// <summary>
        /// Sends onChange 0, waits a frame, reports progress each frame, waits one more frame, then
        /// sends 1 and calls onFinish. Progress is updated after each callback, so reports lag a
        /// frame: aniTime 0.5 at steady 0.125 s frames yields 0, 0, 0, 0.25, 0.5, then 1. With
        /// aniTime of zero or less only 0 and 1 are sent. A cancelled token ends the task at the
        /// next await, so the final 1 and onFinish never run.
        /// </summary>
        public static async UniTask AnimateAsync(float aniTime, Action<float> onChange,
            CancellationToken token = default, Action onFinish = null)
        {
            float value = 0;
            float currentTime = aniTime;
            onChange?.Invoke(0);
            await UniTask.NextFrame(token);
            while (currentTime > 0)
            {
                onChange?.Invoke(value);
                value = 1 - (currentTime / aniTime);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame(token);
            }

            await UniTask.NextFrame(token);
            onChange?.Invoke(1);
            onFinish?.Invoke();
        }


        /// <summary>
        /// Reveals one more character every aniTime / length seconds, so the whole string takes
        /// about aniTime: 2 s over "Hello" adds a letter every 0.4 s. An empty string skips the
        /// loop and is assigned directly.
        /// </summary>
        public static async UniTask AnimateText(float aniTime, string text, TMP_Text displayText,
            CancellationToken token = default)
        {
            StringBuilder sb = new StringBuilder();
            char[] charArray = text.ToCharArray();
            int length = charArray.Length;
            for (int i = 0; i < length; i++)
            {
                sb.Append(charArray[i]);
                displayText.text = sb.ToString();
                await UniTask.WaitForSeconds(aniTime / length,  cancellationToken: token);
            }

            displayText.text = text;
        }


        /// <summary>
        /// Instance method, unlike the static helpers. It scales tf by GlobalValues.V3One times the
        /// EaseOutBack value of progress, with the same one-frame lag as AnimateAsync, then snaps
        /// to V3One.
        /// </summary>
        public async UniTask AnimateButtonAppear(float aniTime, Transform tf)
        {
            float value = 0;
            float currentTime = aniTime;
            while (currentTime > 0)
            {
                tf.localScale = GlobalValues.V3One * EasingTool.Ease(value, EasingType.EaseOutBack);
                value = 1 - (currentTime / aniTime);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame();
            }

            tf.localScale = GlobalValues.V3One;
        }


        /// <summary>
        /// The int cast truncates each eased value toward zero, so 2.7 shows as 2; only the last
        /// assignment guarantees endValue is shown exactly.
        /// </summary>
        public async UniTask AnimateValueText(TMP_Text text, int startValue, int endValue, float aniTime)
        {
            float value = 0;
            float currentTime = aniTime;
            while (currentTime > 0)
            {
                text.text = ((int)EasingTool.Lerp((float)startValue, (float)endValue, value, EasingType.EaseInOutSine)).ToString();
                value = 1 - (currentTime / aniTime);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame();
            }

            text.text = endValue.ToString();
        }

        /// <summary>
        /// Computes (1 + sin(πt) / 2) · strength: over t from 0 to 1 it rises from strength at both
        /// ends to 1.5 · strength at t = 0.5.
        /// </summary>
        public static float SineArc(float t, float strength = 1f)
        {
            return (1f + Mathf.Sin(t * Mathf.PI) / 2f) * strength;
        }
    }

    public static class AniToolsExt
    {
        /// <summary>
        /// The start scale is set before the loop. The null checks use Unity's overloaded ==, so a
        /// Transform destroyed mid-tween stops the loop instead of throwing.
        /// </summary>
        public static async UniTask AniScale(this Transform tf, Vector3 start, Vector3 end, float aniTime,
            EasingType easing)
        {
            float value = 0;
            float currentTime = aniTime;
            if (tf == null) return;
            tf.localScale = start;
            while (currentTime > 0)
            {
                if (tf == null) break;
                tf.localScale = EasingTool.Lerp(start, end, value, easing);
                value = 1 - (currentTime / aniTime);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame();
            }

            if (tf != null) tf.localScale = end;
        }

        /// <summary>
        /// local picks localEulerAngles over world eulerAngles; nothing is written before the loop,
        /// so the first loop frame writes progress 0.
        /// </summary>
        public static async UniTask AniEuler(this Transform tf, Vector3 start, Vector3 end, float aniTime,
            EasingType easing, bool local = false)
        {
            float value = 0;
            float currentTime = aniTime;
            while (currentTime > 0)
            {
                if (!local) tf.eulerAngles = EasingTool.Lerp(start, end, value, easing);
                else tf.localEulerAngles = EasingTool.Lerp(start, end, value, easing);
                value = 1 - (currentTime / aniTime);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame();
            }

            if (!local) tf.eulerAngles = end;
            else tf.localEulerAngles = end;
        }

        public static async UniTask AniPosition(this Transform tf, Vector3 start, Vector3 end, float aniTime,
            EasingType easing, bool local = false)
        {
            float value = 0;
            float currentTime = aniTime;
            while (currentTime > 0)
            {
                if (!local) tf.position = EasingTool.Lerp(start, end, value, easing);
                else tf.localPosition = EasingTool.Lerp(start, end, value, easing);
                value = 1 - (currentTime / aniTime);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame();
            }

            if (!local) tf.position = end;
            else tf.localPosition = end;
        }

        /// <summary>
        /// Here t is computed before the write, so there is no one-frame lag: aniTime 0.5 at 0.125
        /// s frames writes t = 0, 0.25, 0.5, 0.75, then end.
        /// </summary>
        public static async UniTask AniAlpha(this CanvasGroup cg, float start, float end, float aniTime,
            EasingType easing)
        {
            float currentTime = aniTime;
            while (currentTime > 0)
            {
                float t = 1 - (currentTime / aniTime);
                cg.alpha = EasingTool.Lerp(start, end, t, easing);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame();
            }

            cg.alpha = end;
        }

        public static async UniTask AniAnchorPos(this RectTransform rt, Vector2 start, Vector2 end, float aniTime,
            EasingType easing)
        {
            float currentTime = aniTime;
            while (currentTime > 0)
            {
                float t = 1 - (currentTime / aniTime);
                rt.anchoredPosition = EasingTool.Lerp(start, end, t, easing);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame();
            }

            rt.anchoredPosition = end;
        }

        public static async UniTask AniSizeDelta(this RectTransform rt, Vector2 start, Vector2 end, float aniTime,
            EasingType easing)
        {
            float currentTime = aniTime;
            while (currentTime > 0)
            {
                float t = 1 - (currentTime / aniTime);
                rt.sizeDelta = EasingTool.Lerp(start, end, t, easing);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame();
            }

            rt.sizeDelta = end;
        }

        /// <summary>
        /// The eased t goes through Color.LerpUnclamped, so a curve leaving [0,1] pushes channels
        /// past the endpoints instead of clamping.
        /// </summary>
        public static async UniTask AniColor(this Image img, Color start, Color end, float aniTime, EasingType easing)
        {
            float currentTime = aniTime;
            while (currentTime > 0)
            {
                float t = EasingTool.Ease(1 - (currentTime / aniTime), easing);
                img.color = Color.LerpUnclamped(start, end, t);
                currentTime -= Time.deltaTime;
                await UniTask.NextFrame();
            }

            img.color = end;
        }
    }
}
