/*
 * Drives the game's menus, pause and help screens, intro window, end screen, sound and small UI
 * widgets inside a booted test game, using button clicks, input actions and simulated frames from
 * EngineLoop. Scene and the hand-built end screen add each component to an inactive object so its
 * private inspector fields can be set through Inspector.Set before Unity wakes it. Runs tells a
 * paused game from a running one by watching whether the Runner's pausable update fires in one
 * frame. Tests share the "Game" xUnit collection, so they run one at a time, and each one undoes
 * the quitting handlers, locks and pauses it leaves behind.
 */
using System;
using System.Linq;
using System.Reflection;
using core;
using Crust;
using Crust.Player;
using Crust.UI;
using general;
using general.managers.saves;
using sound;
using sound.data;
using TMPro;
using ui.common;
using ui.common.button;
using ui.gameInterface.common;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utility.Lockers;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Issue 11: the main menu, the pause and help menus, the intro window, the end screen, sound and small widgets.</summary>
    [Collection("Game")]
    public class MenuScreenSoundTests
    {
        /// <summary>A scene object: its inspector values set before it wakes.</summary>
        private static T Scene<T>(string name, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            // Unity does not run Awake or OnEnable for a component added to an inactive object
            // until that object is activated, so every field below is already set when the
            // component first runs.
            go.SetActive(false);
            var c = go.AddComponent<T>();
            foreach (var (f, v) in fields) Inspector.Set(c, f, v);
            go.SetActive(true);
            return c;
        }

        /// <summary>
        /// Unlike Scene, the object is active at once, so the component wakes before any field
        /// could be set. With a parent, SetParent with false keeps the local layout and ignores the
        /// world position.
        /// </summary>
        private static T Ui<T>(string name, Component parent = null) where T : Component
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent) go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Only ever grows; Runs compares its value before and after a single frame.
        /// </summary>
        private static int _pausable;
        private static void CountPausable() => _pausable++;

        /// <summary>Whether the runner's pausable update runs in a frame.</summary>
        private static bool Runs()
        {
            var before = _pausable;
            // Removing before adding leaves exactly one subscription, even if an earlier call was
            // interrupted before its own removal.
            Runner.Instance.OnUpdatePausable -= CountPausable;
            Runner.Instance.OnUpdatePausable += CountPausable;
            EngineLoop.Frame();
            Runner.Instance.OnUpdatePausable -= CountPausable;
            // True only if the pausable handler ran during that frame. A paused Runner leaves the
            // counter unchanged, so the result is false.
            return _pausable > before;
        }

        /// <summary>
        /// The returned buttons are in the order New, Loop, Authors, Exit, so indices 0 to 3 match
        /// the four button fields passed to the menu.
        /// </summary>
        private static Button[] Menu(out CanvasGroup authors, out RectTransform[] fillers)
        {
            var b = new[] { "New", "Loop", "Authors", "Exit" }.Select(n => Ui<Button>(n)).ToArray();
            authors = Ui<CanvasGroup>("Authors screen");
            fillers = new[] { Ui<RectTransform>("Filler 1"), Ui<RectTransform>("Filler 2") };
            Scene<MainMenuScript>("Menu", ("_newGameBtn", b[0]), ("_loopBtn", b[1]), ("_authorsBtn", b[2]), ("_exitBtn", b[3]),
                ("_authorsScreen", authors), ("_fillers", fillers));
            return b;
        }

        [Fact]
        public void MainMenuStartsNewGameContinuesShowsAuthorsAndQuits()
        {
            TestGame.Boot();
            int quits = 0;
            Action quit = () => quits++;
            Application.quitting += quit;
            try
            {
                var scene = SceneManager.GetActiveScene().name;
                // A known save value shows whether a button cleared the saved game (New) or kept
                // it (Loop).
                SaveSystem.playerBackpackContent = "saved";
                var b = Menu(out var authors, out var fillers);
                EngineLoop.Frame();
                // Opening the authors screen locks the UI, so the three clicks that follow must do
                // nothing: no scene change, no quit and no save cleared.
                b[2].onClick.Invoke();
                Assert.True(Locker.Ui.Locked);
                b[0].onClick.Invoke();
                b[1].onClick.Invoke();
                b[3].onClick.Invoke();
                // After 40 frames the authors screen is fully shown and the UI lock has been
                // released.
                EngineLoop.Frames(40);
                Assert.Equal(scene, SceneManager.GetActiveScene().name);
                Assert.Equal(0, quits);
                Assert.Equal("saved", SaveSystem.playerBackpackContent);
                Assert.Equal(1f, authors.alpha);
                Assert.False(Locker.Ui.Locked);

                // The fillers shrink one after another from 600 to 0 after 1.2 s, 10.2 s each.
                EngineLoop.Frames(120, 0.1f);
                Assert.Equal(Vector2.zero, fillers[0].sizeDelta);
                Assert.InRange(fillers[1].sizeDelta.y, 450, 599);

                // With the lock gone, Exit now raises Application.quitting exactly once.
                b[3].onClick.Invoke();
                Assert.Equal(1, quits);
                // Loop loads MainScene and keeps the save. The menu's objects go with the old
                // scene, so the destroyed filler compares equal to null.
                b[1].onClick.Invoke();
                EngineLoop.Frame();
                Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
                Assert.Equal("saved", SaveSystem.playerBackpackContent);
                Assert.True(fillers[1] == null);

                // A fresh menu is needed because the first one was destroyed with its scene. Its
                // New button loads MainScene and clears the backpack save to an empty string.
                Menu(out _, out _)[0].onClick.Invoke();
                EngineLoop.Frame();
                Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
                Assert.Equal("", SaveSystem.playerBackpackContent);
                // A hundred frames of 0.2 s let the new scene run for a while; any exception
                // thrown in a frame would be collected in EngineLoop.Exceptions.
                EngineLoop.Frames(100, 0.2f);
                Assert.Empty(EngineLoop.Exceptions);
            }
            finally
            {
                // Without this, the handler would keep counting quits raised by later tests in the
                // collection.
                Application.quitting -= quit;
            }
        }

        [Fact]
        public void PauseAndHelpMenusToggleLockAndPauseAndGoBackToTheMenu()
        {
            TestGame.Boot();
            // Locks left by earlier tests would otherwise make the toggles below start from the
            // wrong state.
            Locker.UnlockAll();
            var help = Ui<RectTransform>("Help").gameObject;
            var screen = Ui<RectTransform>("Menu screen").gameObject;
            help.SetActive(false);
            screen.SetActive(false);
            var toMenu = Ui<Button>("To menu");
            var ui = Scene<MenuSubUi>("MenuSubUi", ("_help", help), ("_menuScreen", screen), ("_toMenu", toMenu), ("_exit", Ui<Button>("Exit")));

            // Opening the menu shows its screen, locks movement, interactions and UI, and pauses
            // the Runner.
            InputSystem.Perform("Menu/MenuToggle");
            Assert.True(screen.activeSelf);
            Assert.True(Locker.Movement.Locked && Locker.Interactions.Locked && Locker.Ui.Locked);
            Assert.False(Runs());
            // While the menu is open, the help toggle is ignored and help stays hidden.
            InputSystem.Perform("Menu/HelpToggle");
            Assert.False(help.activeSelf);
            // A second menu toggle closes the screen, lifts the locks and resumes the pausable
            // update.
            InputSystem.Perform("Menu/MenuToggle");
            Assert.False(screen.activeSelf);
            Assert.False(Locker.Movement.Locked || Locker.Ui.Locked);
            Assert.True(Runs());

            // Help on its own also locks movement and pauses the game.
            InputSystem.Perform("Menu/HelpToggle");
            Assert.True(help.activeSelf);
            Assert.True(Locker.Movement.Locked);
            Assert.False(Runs());
            // The menu toggle closes the open help instead of opening the menu, leaving both
            // screens hidden.
            InputSystem.Perform("Menu/MenuToggle");
            Assert.False(help.activeSelf || screen.activeSelf);
            Assert.False(Locker.Movement.Locked);
            Assert.True(Runs());

            // Going to the menu loads the main menu scene, and MenuSubUi is destroyed along with
            // the old scene.
            toMenu.onClick.Invoke();
            EngineLoop.Frame();
            Assert.Equal(GlobalValues.MAIN_MENU_SCENE, SceneManager.GetActiveScene().name);
            Assert.True(ui == null);
        }

        [Fact]
        public void IntroWindowTypesItsTextShowsItsButtonAndResumes()
        {
            TestGame.Boot();
            Locker.UnlockAll();
            var header = Ui<TextMeshProUGUI>("Header");
            var body = Ui<TextMeshProUGUI>("Body");
            var btn = Ui<Button>("Continue");
            btn.gameObject.SetActive(false);
            var window = Scene<AnimatedUiWindow>("Intro", ("_header", header), ("_body", body), ("_btn", btn.gameObject),
                ("_headerText", "Hello"), ("_bodyText", "Cold world"));
            // The button's listener is the only route from a click to Resume.
            btn.onClick.AddListener(window.Resume);

            // The first header letter is shown as soon as the window wakes, and from that moment
            // movement and UI are locked.
            Assert.Equal("H", header.text);
            Assert.True(Locker.Movement.Locked && Locker.Ui.Locked);
            EngineLoop.Frames(30);
            Assert.Equal("Hel", header.text);
            // The body stays empty while the header is still typing; it starts only after the
            // header is complete.
            Assert.Equal("", body.text);
            EngineLoop.Frames(60);
            Assert.Equal("Hello", header.text);
            Assert.Equal("Cold w", body.text);
            EngineLoop.Frames(36);
            Assert.Equal("Cold world", body.text);
            // Even with all the text shown, the button stays hidden and the game stays paused for
            // a further stretch. It appears only after 30 more frames.
            EngineLoop.Frames(160);
            Assert.False(btn.gameObject.activeSelf);
            Assert.False(Runs());
            EngineLoop.Frames(30);
            Assert.True(btn.gameObject.activeSelf);

            // OnPointerClick raises onClick and so reaches Resume, which hides the window, lifts
            // both locks and unpauses.
            btn.OnPointerClick(null);
            Assert.False(window.gameObject.activeSelf);
            Assert.False(Locker.Movement.Locked || Locker.Ui.Locked);
            Assert.True(Runs());
            // Destroyed here so the window does not carry into later tests.
            Object.Destroy(window.gameObject);
        }

        [Fact]
        public void EndScreenShowsEachCauseAndItsButtonsLeave()
        {
            TestGame.Boot();
            int quits = 0;
            Action quit = () => quits++;
            Application.quitting += quit;
            // Three sprites with no texture; they are only compared by reference, so all they need
            // is to be distinct objects.
            var (inside, outside, saved) = (Sprite.Create(null, default, default), Sprite.Create(null, default, default), Sprite.Create(null, default, default));
            var toMenu = Ui<Button>("To menu");
            var exit = Ui<Button>("Exit");
            var splash = Ui<Image>("Splash");
            var header = Ui<TextMeshProUGUI>("Header");
            var shadow = Ui<Image>("Foreshadow");
            var tada = Ui<AudioSource>("Tada");
            // Built like Scene, but left inactive, so the test can check that Endgame itself
            // activates the screen.
            var go = new GameObject("Endgame", typeof(RectTransform));
            go.SetActive(false);
            var end = go.AddComponent<EndgameUI>();
            foreach (var (f, v) in new (string, object)[] { ("_toMenuBtn", toMenu), ("_exitBtn", exit), ("_splashScreen", splash), ("_header", header),
                         ("_insideDeath", inside), ("_outsideDeath", outside), ("_saved", saved), ("_foreshadow", shadow), ("_tadaSound", tada) })
                Inspector.Set(end, f, v);
            try
            {
                // Each cause is paired with the splash sprite and header text that Endgame must
                // show for it; several outdoor causes share one sprite and one text.
                var expected = new (DeathCause, Sprite, string)[]
                {
                    (DeathCause.NoFood, inside, "Истощение организма"),
                    (DeathCause.BatteryDied, inside, "Отказ системы жизнеобеспечения"),
                    (DeathCause.TooMuchRad, outside, "Навеки остался под звездами"),
                    (DeathCause.NoOxygen, outside, "Навеки остался под звездами"),
                    (DeathCause.SuitBatteryDied, outside, "Навеки остался под звездами"),
                    (DeathCause.IsAlive, saved, "СПАСЕН!!!"),
                };
                // Endgame is called again on the same object for every cause. Because IsAlive is
                // the last row, the tada play count stays 0 until then and becomes 1 only for that
                // case.
                foreach (var (cause, sprite, text) in expected)
                {
                    end.Endgame(cause);
                    Assert.Same(sprite, splash.sprite);
                    Assert.Equal(text, header.text);
                    Assert.Equal(cause == DeathCause.IsAlive ? 1 : 0, tada.playCount);
                }
                Assert.True(go.activeSelf);
                // The end screen locks the main and movement lockers and pauses the Runner.
                Assert.True(Locker.Main.Locked && Locker.Movement.Locked);
                Assert.False(Runs());
                // After 200 frames the foreshadow image has been switched off.
                EngineLoop.Frames(200);
                Assert.False(shadow.enabled);

                exit.OnPointerClick(null);
                Assert.True(quits > 0);
                // Going to the menu loads the menu scene and destroys the end screen with the old
                // scene.
                toMenu.OnPointerClick(null);
                EngineLoop.Frame();
                Assert.Equal(GlobalValues.MAIN_MENU_SCENE, SceneManager.GetActiveScene().name);
                Assert.True(end == null);
            }
            finally
            {
                Application.quitting -= quit;
                // Endgame leaves the game locked and paused; without this reset, later tests in
                // the collection would start frozen.
                Locker.UnlockAll();
                Runner.Instance.Unpause();
            }
        }

        [Fact]
        public void SoundsPlayByKeyAndThemesRotateByPlayCount()
        {
            TestGame.Boot();
            // Finds every AudioSource in the scene whose clip has the given name; Plays adds up
            // their play counts across all of them.
            AudioSource[] Sources(string clip) => Object.FindObjectsOfType<AudioSource>().Where(s => s.clip && s.clip.name == clip).ToArray();
            int Plays(string clip) => Sources(clip).Sum(s => s.playCount);
            // Baselines are taken because sounds may already have been played while the game
            // booted.
            var confirm = Plays("DigitalConfirm");
            var click = Plays("Btnclick");
            SoundManager.PlaySound(SysSoundKey.DigitalConfirm);
            Assert.Equal(confirm + 1, Plays("DigitalConfirm"));
            var btn = new GameObject("Sound button", typeof(RectTransform), typeof(Button));
            btn.SetActive(false);
            // The button's sound key is set while it is inactive, so SoundButton wakes already
            // knowing which sound to play.
            Inspector.Set(btn.AddComponent<SoundButton>(), "onClick", SysSoundKey.Btnclick);
            btn.SetActive(true);
            btn.GetComponent<Button>().OnPointerClick(null);
            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal(click + 1, Plays("Btnclick"));
            Object.Destroy(btn);

            // Every theme key except None can be picked.
            var keys = Enum.GetValues<ThemeSoundKey>().Where(k => k != ThemeSoundKey.None).ToArray();
            var before = ThemeCirculator.LoadCirculator(keys).themeUsed;
            // Only the least-used themes are valid picks. Example: with counts A=2, B=1, C=1, the
            // candidates are B and C.
            var least = before.Where(t => t.timesUsed == before.Min(v => v.timesUsed)).Select(t => t.soundKey).ToArray();
            SoundManager.PlayAnyTheme();
            var after = ThemeCirculator.LoadCirculator(keys).themeUsed;
            // Exactly one theme's count must change. Its new count is the old minimum plus one,
            // e.g. B going from 1 to 2.
            var chosen = after.Single(t => t.timesUsed != before.First(b => b.soundKey == t.soundKey).timesUsed);
            Assert.Contains(chosen.soundKey, least);
            Assert.Equal(before.Min(v => v.timesUsed) + 1, chosen.timesUsed);

            // The chosen theme fades in over 500 frames while the one before fades out; then one loop picks the next.
            var theme = Sources(chosen.soundKey.ToString()).Single();
            var themes = ThemePlayer.Instance.GetComponents<AudioSource>();
            Assert.True(theme.isPlaying);
            // The volume rises steadily toward about 0.6 over 500 frames, so about halfway through
            // it sits near 0.3.
            EngineLoop.Frames(250);
            Assert.InRange(theme.volume, 0.25f, 0.35f);
            EngineLoop.Frames(250);
            Assert.InRange(theme.volume, 0.59f, 0.6f);
            EngineLoop.Frames(20);
            Assert.True(theme.isPlaying);
            // Two sources play at once: the new theme and the one it is cross-fading with. The
            // saved counts have risen by one more pick.
            Assert.Equal(2, themes.Count(s => s.isPlaying));
            Assert.Equal(after.Sum(t => t.timesUsed) + 1, ThemeCirculator.LoadCirculator(keys).themeUsed.Sum(t => t.timesUsed));

            // When the pick falls on the theme that is playing, it fades in anew and keeps playing.
            const BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
            // Reflection reads ThemePlayer's private current key and circulator, because the test
            // needs the live objects.
            var current = (ThemeSoundKey)(int)typeof(ThemePlayer).GetField("_currentKey", own).GetValue(ThemePlayer.Instance);
            var circulator = (ThemeCirculator)typeof(ThemePlayer).GetField("_circulator", own).GetValue(ThemePlayer.Instance);
            var fewest = circulator.themeUsed.Min(t => t.timesUsed);
            // Setting the current theme's count one below the minimum (e.g. 3 becomes 2) forces
            // the next pick onto the theme that is already playing.
            circulator.themeUsed.Single(t => t.soundKey == current).timesUsed = fewest - 1;
            Inspector.Set(ThemePlayer.Instance, "quickSkip", true); // the next pick waits 10 s
            SoundManager.PlayAnyTheme();
            EngineLoop.Frames(520);
            // Reset so later tests get the normal wait before the next pick.
            Inspector.Set(ThemePlayer.Instance, "quickSkip", false);
            Assert.True(Sources(current.ToString()).Single().isPlaying);
        }

        [Fact]
        public void ConfirmationTogglesAndProgressFillShowTheirState()
        {
            TestGame.Boot();
            // The notice window is placed under this canvas, which the parent check below
            // confirms.
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            int yes = 0, no = 0;
            Notice.Confirmation("Sure?", () => yes++, () => no++);
            var screen = Notice.ConfScreen;
            Assert.Same(canvas.transform, screen.transform.parent);
            Assert.Equal("Sure?", screen.transform.Find("MessageText").GetComponent<TMP_Text>().text);
            // Alpha 1 means the window is shown. After YesAction runs the yes callback, alpha
            // drops to 0.
            Assert.Equal(1f, screen.GetComponent<CanvasGroup>().alpha);
            screen.YesAction();
            Assert.Equal((1, 0), (yes, no));
            Assert.Equal(0f, screen.GetComponent<CanvasGroup>().alpha);
            Notice.Confirmation("Really?", () => yes++, () => no++);
            // NoAction runs only the no callback of the current confirmation.
            screen.NoAction();
            Assert.Equal((1, 1), (yes, no));
            // A confirmation whose answer opens a notice leaves that notice shown.
            Notice.Confirmation("Save?", () => Notice.Message("Saved"));
            screen.YesAction();
            Assert.Equal(("Saved", 1f), (screen.transform.Find("MessageText").GetComponent<TMP_Text>().text, screen.GetComponent<CanvasGroup>().alpha));
            // Once the window is gone with its canvas, the next notice makes a new one on the canvas there now.
            Object.Destroy(canvas);
            // Unity's Object.Destroy takes effect at the end of the frame, so one frame is needed
            // before the canvas and window are really gone.
            EngineLoop.Frame();
            var next = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            Notice.Message("Again");
            Assert.Same(next.transform, Notice.ConfScreen.transform.parent);
            Assert.Equal(1f, Notice.ConfScreen.GetComponent<CanvasGroup>().alpha);

            var (on, off) = (Sprite.Create(null, default, default), Sprite.Create(null, default, default));
            var swap = new GameObject("Swap", typeof(RectTransform), typeof(Image), typeof(Button));
            swap.SetActive(false);
            // The sprites are assigned before activation, so the toggle's first display already
            // uses them.
            var toggle = swap.AddComponent<SwapToggle>();
            (toggle.onSprite, toggle.offSprite) = (on, off);
            swap.SetActive(true);
            bool? heard = null;
            toggle.onClick = b => heard = b;
            // The toggle starts in its off state: the off sprite with a grey tint.
            Assert.Same(off, swap.GetComponent<Image>().sprite);
            Assert.Equal(Color.grey, swap.GetComponent<Image>().color);
            // The click reports true to onClick. After 50 frames the image shows the on sprite
            // with a white tint.
            swap.GetComponent<Button>().OnPointerClick(null);
            EngineLoop.Frames(50);
            Assert.True(heard);
            Assert.Same(on, swap.GetComponent<Image>().sprite);
            Assert.Equal(Color.white, swap.GetComponent<Image>().color);

            var inv = new GameObject("Inverse", typeof(RectTransform), typeof(Image), typeof(Button));
            // The three child images are parented before the toggle is added, so they exist when
            // it wakes.
            var parts = new[] { "Icon", "Button Image", "Shadow" }.Select(n => Ui<Image>(n, inv.transform)).ToArray();
            inv.SetActive(false);
            var inverse = inv.AddComponent<UiInverseToggle>();
            foreach (var (f, v) in new (string, object)[] { ("onColor", Color.green), ("offColor", Color.red), ("shadowOn", on), ("shadowOff", off) })
                Inspector.Set(inverse, f, v);
            inv.SetActive(true);
            inv.GetComponent<Button>().OnPointerClick(null);
            // After one click, the icon takes onColor, the button image sits halfway between the
            // two colours, and the shadow uses the on sprite.
            Assert.Equal((Color.green, Color.Lerp(Color.green, Color.red, 0.5f)), (parts[0].color, parts[1].color));
            Assert.Same(on, parts[2].sprite);
            // SetState(false) gives the icon offColor, the button image the full onColor, and the
            // shadow the off sprite.
            inverse.SetState(false);
            Assert.Equal((Color.red, Color.green), (parts[0].color, parts[1].color));
            Assert.Same(off, parts[2].sprite);

            var bar = new GameObject("Bar", typeof(RectTransform));
            ((RectTransform)bar.transform).sizeDelta = new Vector2(110, 20);
            var slider = Ui<Slider>("Slider", bar.transform);
            bar.SetActive(false);
            var fill = bar.AddComponent<ProgFillSlider>();
            bar.SetActive(true);
            fill.SetFillAmt(0.5f);
            // 0.5 maps straight to a slider value of 0.5.
            Assert.Equal(0.5f, slider.value);
            fill.SetFillAmt(0);
            // A zero fill gives a slider value of 0.001 to five decimal places, not 0.
            Assert.Equal(0.001f, slider.value, 5);

            foreach (var o in new[] { next, swap, inv, bar }) Object.Destroy(o);
            // One frame lets the destroys run. The final check confirms that no exception was
            // thrown during any frame of the test.
            EngineLoop.Frame();
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
