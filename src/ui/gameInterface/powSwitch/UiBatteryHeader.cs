/*
 * Top-of-screen quest headers that slide in and out and tie UI to player modules. The abstract
 * base counts open menu layers from Awake to OnDestroy and animates the panel between y 520 and
 * -120. It uses one cancellation token so a new animation stops the running one, destroys the
 * object after hiding, and disposes whatever subclasses add to Disposers. The battery header
 * routes fill, supply and remaining-time observers through disposable subscription objects into a
 * DebugPowerSwitch gauge. The fridge header shows provision and medicine counts with Russian noun
 * forms, and the sleep header lets the player accept or decline sleeping once.
 */
using System.Security.Cryptography;
using Crust;
using UnityEngine;
using UnityEngine.UI;
using Crust.UI;
using TMPro;
using UnityEngine.Serialization;
using Utilities;
using Utilities.tools;
using Utility.Tools;
using Object = UnityEngine.Object;

namespace ui.gameInterface.powSwitch
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Cysharp.Threading.Tasks;
    using Utility.Tools.Easing;
    using ui.inventory;
    using ui.crafting;
    using ui.common;

    [RequireComponent(typeof(RectTransform))]
    public abstract class UiQuestHeader : MonoBehaviour
        , IAppearHideToggle, IOnDestroyEvent, IUiOffset
    {
        protected RectTransform _rtf;

        /// <summary>
        /// One source for both directions: Appear, Hide and Toggle cancel it before starting their
        /// own animation.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        private bool _isShown;

        private bool _destroyed;
        const float ANI_TIME = .25f;

        protected List<IDisposable> Disposers = new List<IDisposable>();

        protected abstract void Init();

        private void Awake()
        {
            _rtf = GetComponent<RectTransform>();
            Init();
            // Paired with the decrement in OnDestroy, so each live header counts once in
            // MenuSubUi.MenuLayer.
            MenuSubUi.MenuLayer++;

        }

        public void Appear()
        {
            if (_destroyed)
                return;

            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();
            _isShown = true;

            AniTool.AnimateAsync(ANI_TIME, Appear, _tokenSource.Token);
        }

        private void Appear(float t)
        {
            // Progress t from AnimateAsync: t=0 places the header at y 520 and t=1 at y -120,
            // eased in.
            _rtf.anchoredPosition = Vector2.right * 0f
                                    + Vector2.up * Mathf.Lerp(520f, -120f, t.Ease(EasingType.EaseInCirc));
        }

        public void Hide()
        {
            if (_destroyed)
                return;

            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();

            HideAsync(_tokenSource.Token);
        }

        private async UniTask HideAsync(CancellationToken tokenSourceToken)
        {
            // Destroying after the await means the object goes only once the slide-up finishes;
            // _destroyed then makes later Appear and Hide calls do nothing.
            await AniTool.AnimateAsync(ANI_TIME, Hide, tokenSourceToken);

            Destroy(gameObject);
            _destroyed = true;
        }

        private void Hide(float t)
        {
            // Hiding starts at y -120, where Appear ends, and slides up.
            _rtf.anchoredPosition = Vector2.right * 0f
                                    + Vector2.up * Mathf.Lerp(-120f, 520f, t.Ease(EasingType.EaseOutCirc));
        }

        public void Toggle()
        {
            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();


            // A header not yet shown appears; a shown one hides.
            if (!_isShown)
            {
                _isShown = true;
                AniTool.AnimateAsync(ANI_TIME, Appear, _tokenSource.Token);
                return;
            }

            HideAsync(_tokenSource.Token);
        }

        public event Action OnDestroyEvent;

        public void Offset(float pad)
        {
        }

        private void OnDestroy()
        {
            // Fires OnDestroyEvent before disposing, so its listeners run while the subscriptions
            // are still in place.
            OnDestroyEvent?.Invoke();
            Disposers.DisposeAll();
            MenuSubUi.MenuLayer--;
        }
    }

    public class UiBatteryHeader : UiQuestHeader
    {
        [SerializeField]
        private Image[] _fillImages;

        [SerializeField]
        private Button _mainButton;

        [SerializeField]
        private GameObject _buttonPlaceholder;

        [SerializeField]
        private TMP_Text _placeholderText;

        private DebugPowerSwitch _fillLogic;

        private float _fillT;
        private bool _supplyState;

        private string _textMessage;

        private int _time;

        private GenericSubscriptionCall<float> _fillCall = new GenericSubscriptionCall<float>();
        private GenericSubscriptionCall<int> _secondsCall = new GenericSubscriptionCall<int>();
        private GenericSubscriptionCall<bool> _turnCall = new GenericSubscriptionCall<bool>();

        private bool _inited;

        protected override void Init()
        {
            // Guarded because SetUp also calls Init, and the base Awake may already have run it.
            if (_inited)
                return;

            _fillLogic = new DebugPowerSwitch(_rtf, _fillImages);

            // Each call stores its new value, then redraws the whole gauge from all three stored
            // values.
            _fillCall.OnCall += f =>
            {
                _fillT = f;
                _fillLogic.SetValues(GetFillValues(), _supplyState, GetTimeFormatted());
            };
            _secondsCall.OnCall += i =>
            {
                _time = i;
                var message = GetTimeFormatted();
                _fillLogic.SetValues(GetFillValues(), _supplyState, GetTimeFormatted());
            };

            _turnCall.OnCall += b =>
            {
                _supplyState = b;
                _placeholderText.text = b ? "Заряжается" : "Зарядить";

                _fillLogic.SetValues(GetFillValues(), _supplyState, GetTimeFormatted());
            };

            // Listed in Disposers so the base OnDestroy disposes them, after which late observer
            // notifications are ignored.
            Disposers.Add(_fillCall);
            Disposers.Add(_secondsCall);
            Disposers.Add(_turnCall);


            _inited = true;
        }

        /// <summary>
        /// While supplied, the text is a fixed connected label; otherwise it is the remaining
        /// seconds formatted with hours, minutes and seconds. Either string goes to SetValues as
        /// custom text, replacing the amount counts when it is non-empty.
        /// </summary>
        private string GetTimeFormatted()
        {
            if (_supplyState)
            {
                _textMessage = "Подключено";

                return _textMessage;
            }

            return _textMessage = Utility.Tools.TimeTool.FormatTime(_time, 
                Utility.Tools.TimeFormatType.Seconds 
                | Utility.Tools.TimeFormatType.Minutes
                | Utility.Tools.TimeFormatType.Hours,true,true);
        }

        /// <summary>
        /// Supplied means full; otherwise the 0..1 fill is scaled to thousandths and truncated, so
        /// 0.4567 gives (456, 1000).
        /// </summary>
        private (int, int) GetFillValues()
        {
            if (_supplyState)
                return (1000, 1000);

            return ((int)(_fillT * 1000), 1000);
        }

        public void SetUp(Crust.Player.IBatteryState batState)
        {
            Init();
            batState.FillObserver.Subscribe(_fillCall);
            batState.SupplyObserver.Subscribe(_turnCall);
            batState.TimeObserver.Subscribe(_secondsCall);

            // Applies the current value once, then follows later changes through OnCanCharge.
            CanChargeLogic(batState.CanCharge);
            batState.OnCanCharge += CanChargeLogic;

            _mainButton.onClick.AddListener(batState.Charge);

            // Undoes every subscription made here when the header is destroyed.
            Disposers.AddDisposer(() =>
            {
                batState.FillObserver.Unsubscribe(_fillCall);
                batState.SupplyObserver.Unsubscribe(_turnCall);
                batState.TimeObserver.Unsubscribe(_secondsCall);

                batState.OnCanCharge -= CanChargeLogic;
            });
        }

        private void CanChargeLogic(bool batStateCanCharge)
        {
            // The placeholder shows when charging isn't possible or supply is already on;
            // _supplyState is read as it stands at this call.
            _buttonPlaceholder.SetActive(!batStateCanCharge || _supplyState);
        }
    }

    /// <summary>
    /// Adapter from the observers' ISubscription&lt;T&gt; to a plain event; after Dispose it drops
    /// its handlers and ignores further values.
    /// </summary>
    public class GenericSubscriptionCall<T> : Utility.Tools.ISubscription<T>, IDisposable
    {
        public event Action<T> OnCall;

        public void OnChanged(T newValue)
        {
            if (_disposed)
                return;

            OnCall?.Invoke(newValue);
        }

        private bool _disposed;

        public void Dispose()
        {
            _disposed = true;
            OnCall = null;
        }
    }

    public class UiQuestFridgeHeader : UiQuestHeader
    {
        [SerializeField]
        private TMP_Text _provisionDays;

        [SerializeField]
        private TMP_Text _medCount;

        [SerializeField]
        private Button _transferButton;

        protected override void Init()
        {
        }

        public void SetUp(Crust.Player.FridgeModule fridge)
        {
            // Shows the current counts, then follows changes; the disposer unhooks both events on
            // destroy.
            UpdProvisions(fridge.Provisions);
            fridge.OnProvisionsChanged += UpdProvisions;

            UpdMed(fridge.Medicine);
            fridge.OnMedChanged += UpdMed;

            _transferButton.onClick.AddListener(fridge.TakeFromBackpack);

            Disposers.AddDisposer(() =>
            {
                fridge.OnProvisionsChanged -= UpdProvisions;

                fridge.OnMedChanged -= UpdMed;
            });
        }

        private void UpdProvisions(int count)
        {
            // A rich-text size tag enlarges the number, and the matching noun form goes on the
            // next line.
            _provisionDays.text =
                $"<size=60>{count}</size>\n" +
                $"{RussianDays(count)}";
        }

        private void UpdMed(int count)
        {
            _medCount.text =
                $"<size=60>{count}</size>\n" +
                $"{RussianCount(count)}";
        }

        /// <summary>
        /// Picks the noun form for 1, for 2 to 4, or for other counts, with 11 to 14 always taking
        /// the last one. Counts of 10 or more reduce to their lower digits: 21 has d=2, so 21 % 10
        /// = 1 gives the form for 1. 112 has d=11 &gt; 10, so div becomes 100, and 12 gives the 11
        /// to 14 form. Zero and negative counts get the last form.
        /// </summary>
        private string RussianDays(int count)
        {
            if (count > 10 && count < 15)
                return "дней";
            if (count >= 10)
            {
                int div = 10;
                var d = count / 10;

                while (d > 10)
                {
                    div *= 10;
                    d = count / div;
                }

                count %= div;
                return RussianDays(count);
            }

            if (count > 1 && count < 5)
                return "дня";
            if (count == 1)
                return "день";
            return "дней";
        }

        /// <summary>
        /// Same reduction as RussianDays, with the noun forms for a count of pieces.
        /// </summary>
        private string RussianCount(int count)
        {
            if (count > 10 && count < 15)
                return "штук";
            if (count >= 10)
            {
                int div = 10;
                var d = count / 10;

                while (d > 10)
                {
                    div *= 10;
                    d = count / div;
                }

                count %= div;
                return RussianCount(count);
            }

            if (count > 1 && count < 5)
                return "штуки";
            if (count == 1)
                return "штука";
            return "штук";
        }
    }

    public class UiSleepHeader : UiQuestHeader
    {
        [SerializeField]
        Button _decline, _accept;

        protected override void Init()
        {
            _decline.onClick.AddListener(HideUi);
        }

        private bool _activated;

        public void SetUp(Crust.Player.ScenarioManager scenarioManager)
        {
            // _activated makes accept call Sleep at most once and blocks it after a decline.
            _accept.onClick.AddListener(() =>
            {
                if (_activated)
                    return;

                scenarioManager.Sleep();
                HideUi();
            });
        }

        void HideUi()
        {
            // Only the first accept or decline starts hiding.
            if (_activated)
                return;

            _activated = true;

            Hide();
        }
    }
}
