/*
 * Runs the transition between in-game days and ends the game when the rescue day comes or supplies
 * run out. Initialize must be called first: it caches the light and keeps the power, food and
 * medicine readouts, and their cached values, in step with the battery and fridge. Circulate then
 * fades to black, reveals the day summary and lets the caller apply the day change. It advances
 * the day counter and sun angle, consumes isotopes for the rec, shows the days left before the
 * shuttle, and either resumes play or raises OnEndgame. RecIsFed reports whether the rec is
 * supplied and remembers the storage that later days consume from.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using core.x.prop;
using Cysharp.Threading.Tasks;
using TMPro;
using ui.gameInterface.powSwitch;
using UnityEngine;
using Utility.Lockers;
using Utility.Tools;
using Utilities.tools;
using world.data;
using Locker = Utility.Lockers.Locker;

namespace Crust.Player
{
    [Serializable]
    public class DayCirculationModule: IDisposable
    {
        [SerializeField]
        private Transform _lightTransform;
        [SerializeField]
        private CanvasGroup _blackScreen;
        [SerializeField]
        private CanvasGroup _textRoot;
        [Header("Text")]
        [SerializeField]
        private TMP_Text _solText;
        [SerializeField]
        private TMP_Text _resLeftText;
        [SerializeField]
        private TMP_Text _powLeftText;
        [SerializeField]
        private TMP_Text _foodLeftText;
        [SerializeField]
        private TMP_Text _medLeftText;
        [SerializeField]
        private TMP_Text _shuttleText;
        
        [Header("Rec Feed")]
        [SerializeField]
        private int _isotopesPerDay = 10;
        [SerializeField]
        private int _day = 1;

        public event Action<DeathCause> OnEndgame;
        public event Action<bool> ToggleIsotopes;
        public event Action<bool> OnRecFeedStatus;

        private GenericSubscriptionCall<int> _batTimeSub = new GenericSubscriptionCall<int>();
        private int _batLeft;
        private int _foodLeft;

        /// <summary>
        /// Owns the running Circulate sequence; cancelling it stops the sequence at its next await.
        /// </summary>
        private CancellationTokenSource _source;
        private Light _light;

        private List<IDisposable> _disposers = new List<IDisposable>();
        /// <summary>
        /// One full turn of the light over 28 days, about 12.86 degrees per day.
        /// </summary>
        private float _deltaAngle = 360 / 28f;

        public async UniTask Circulate(Action<bool> performDayChange)
        {
            // A new call cancels any sequence still running before it starts its own.
            _source?.Cancel();
            _source = new CancellationTokenSource();
            ResetTexts();
            _textRoot.alpha = 1;
            await AniTool.AnimateAsync(1, HideScreen, _source.Token);
            // Shows the number of the day about to begin, because _day is only advanced later in
            // NextDayActions.
            await AniTool.AnimateText(2, $"СОЛ {_day + 1}", _solText, _source.Token);
            await UniTask.WaitForSeconds(.2f, cancellationToken: _source.Token);
            _resLeftText.enabled = true;
            await UniTask.WaitForSeconds(.2f, cancellationToken: _source.Token);
            _powLeftText.enabled = true;
            await UniTask.WaitForSeconds(.2f, cancellationToken: _source.Token);
            _foodLeftText.enabled = true;
            await UniTask.WaitForSeconds(.2f, cancellationToken: _source.Token);
            _medLeftText.enabled = true;
            // The fed status is computed before the day advances, using the storage cached by an
            // earlier RecIsFed call; if nothing was cached, this passes false.
            performDayChange?.Invoke(RecIsFed(_recStorage));
            NextDayActions();
            await UniTask.WaitForSeconds(3f, cancellationToken: _source.Token);
            // Counted after the increment; e.g. moving from day 1 to day 2 shows 26.
            var daysLeft = 28 - _day;
            await AniTool.AnimateText(1f, $"Спасательный челнок прибудет через: {daysLeft} {daysLeft.RussianDays()}", _shuttleText, _source.Token);

            await UniTask.WaitForSeconds(1f, cancellationToken: _source.Token);
            await AniTool.AnimateAsync(1,
                f =>
                {
                    _textRoot.alpha = 1 - f;
                }, _source.Token);
            // Reaching day 28 ends the game as survived, before the food and battery checks run.
            if (_day >= 28)
            {
                OnEndgame?.Invoke(DeathCause.IsAlive);
                return;
            }
            
            
            
            // Play resumes only with both food and battery left; both values come from the
            // subscriptions set up in Initialize.
            if (_foodLeft > 0 && _batLeft > 0)
            {
                await AniTool.AnimateAsync(1,
                    f =>
                    {
                        _blackScreen.alpha = 1 - f;
                    }, _source.Token);
                Locker.UnlockAll();
                general.Runner.Instance.Unpause();
                // The day's story message comes once play resumes, so it holds the locks and the
                // pause until it is read.
                switch (_day)
                {
                    case 2: 
                        Player.Storyteller.Instance.DisplayMessage("Day_2");
                        break;
                    case 6:
                        Player.Storyteller.Instance.DisplayMessage("Day_Zenith");
                        break;
                    case 12: 
                        Player.Storyteller.Instance.DisplayMessage("Day_Dusk");
                        break;
                }
            }
            else
            {
                // Only the UI lock is released here, unlike the UnlockAll above. Food is checked
                // before the battery, so an empty fridge is the reported cause when both have run
                // out.
                Locker.Ui.Unlock();
                if (_foodLeft == 0)
                {
                    OnEndgame?.Invoke(DeathCause.NoFood);
                }
                else if (_batLeft == 0)
                {
                    OnEndgame?.Invoke(DeathCause.BatteryDied);
                }
            }
        }

        private void NextDayActions()
        {
            _day++;
            RotateLight(_day - 1);
            // Isotopes are removed only when a full day's worth is present; with fewer, nothing is
            // taken, and RecIsFed then returns false outside the 0 to 180 degree light range.
            if (_recStorage != null && _recStorage.resItems.TryGetValue(ResMatType.ChargedRegolith, out int count))
            {
                if (count >= _isotopesPerDay)
                {
                    _recStorage.RemoveItem(ResMatType.ChargedRegolith, _isotopesPerDay);
                }
            }
            // Reports the status after the day's consumption, under the new sun angle.
            OnRecFeedStatus?.Invoke(RecIsFed(_recStorage));
        }

        private void RotateLight(int day)
        {
            // The value passed is the new day minus one; e.g. 0 gives 15 degrees and 13 gives
            // about 182.
            var angle = 15 + day * _deltaAngle;
            _lightTransform.eulerAngles = new Vector3(angle, 90, 0);
            // The angle is tested as read back from the transform; anywhere from 180 to 360 the
            // light is switched off and isotope mode is turned on.
            if (_lightTransform.eulerAngles.x >= 180 && _lightTransform.eulerAngles.x <= 360)
            {
                _light.enabled = false;
                ToggleIsotopes?.Invoke(true);
            }

            // The set angle is read back within 0 to 360, so the wrap is checked on the angle itself.
            if (angle > 360)
            {
                // At day 27 the angle passes 360 (about 362.1), so it is wrapped to about 2.1 and
                // the light and isotope mode are switched back.
                _lightTransform.eulerAngles = new Vector3(angle - 360, 90, 0);
                _light.enabled = true;
                ToggleIsotopes?.Invoke(false);
            }
        }

        private void ResetTexts()
        {
            _resLeftText.enabled = false;
            _powLeftText.enabled = false;
            _foodLeftText.enabled = false;
            _medLeftText.enabled = false;
            _shuttleText.text = "";
            _solText.text = "";
        }

        private void HideScreen(float obj)
        {
            _blackScreen.alpha = obj;
        }

        public void Initialize(IBatteryState batteryState, FridgeModule fridge)
        {
            _batTimeSub.OnCall += FormatTime;
            batteryState.TimeObserver.Subscribe(_batTimeSub);
            // Must run before Circulate, because RotateLight switches this light on and off.
            _light = _lightTransform.GetComponent<Light>();

            // Fills the food and medicine readouts with the current values, since the fridge
            // events fire only on later changes.
            FormatFood(fridge.Provisions);
            FormatMed(fridge.Medicine);
            
            fridge.OnMedChanged += FormatMed;
            fridge.OnProvisionsChanged += FormatFood;
            
            // One disposer undoes all four subscriptions made above.
            _disposers.AddDisposer(() =>
            {
                batteryState.TimeObserver.Unsubscribe(_batTimeSub);
                _batTimeSub.OnCall -= FormatTime;
                fridge.OnMedChanged -= FormatMed;
                fridge.OnProvisionsChanged -= FormatFood;
            });
        }

        private void FormatFood(int fridgeProvisions)
        {
            // Cached for the end-of-day check in Circulate.
            _foodLeft = fridgeProvisions;
            _foodLeftText.text = $"<sprite name=Food> {fridgeProvisions}";
        }
        
        private void FormatMed(int med)
        {
            _medLeftText.text = $"<sprite name=Med> {med}";
        }

        private void FormatTime(int obj)
        {
            // Cached for the end-of-day check; the readout shows hours, minutes and seconds.
            _batLeft = obj;
            _powLeftText.text = $"<sprite name=Power_Alpha>" +
                                TimeTool.FormatTime(obj,
                                    TimeFormatType.Seconds | TimeFormatType.Minutes | TimeFormatType.Hours);
        }

        public void Dispose()
        {
            _disposers.DisposeAll();
            // Cancels a running Circulate so it stops touching the UI after disposal.
            _source?.Cancel();
            _source = null;
        }

        private logic.VirtualBackpackBase _recStorage;

        /// <summary>
        /// A null storage returns false without replacing the cached one. Otherwise the storage is
        /// cached for NextDayActions. While the light's local pitch is between 0 and 180 degrees,
        /// the rec counts as fed without isotopes. Outside that range it needs at least
        /// _isotopesPerDay charged regolith, which is 10 or more with the default.
        /// </summary>
        public bool RecIsFed(logic.VirtualBackpackBase recStorage)
        {
            if (recStorage == null)
                return false;

            _recStorage = recStorage;
            if (_lightTransform.localEulerAngles.x > 0 && _lightTransform.localEulerAngles.x < 180)
            {
                return true;
            }
            
            if(recStorage.resItems.TryGetValue(ResMatType.ChargedRegolith, out int count))
            {
                return count >= _isotopesPerDay;
            }
            return false;
        }
    }
}
