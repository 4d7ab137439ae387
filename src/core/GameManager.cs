/*
 * Persistent bootstrapper: the first GameManager survives scene loads and any later copy destroys
 * itself. Awake caps the frame rate, initializes the runner and ticker, then starts Preparations,
 * which loads the data, prefab and material managers in turn while driving the progress fill, sets
 * up sound, UI and saves, creates the gameplay managers and finally opens the next scene. Update
 * drives the scene ticker and prop ticks every frame.
 */
using System.Collections;
using core.smoother;
using core.x.prop;
using general;
using general.managers;
using general.managers.prefabs;
using general.managers.saves;
using sound;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utilities;


namespace core
{
    public class GameManager : MonoBehaviour
    {
        public static GameManager Instance;
        [SerializeField] private TMP_Text verText;
        [SerializeField] private global::ui.common.ProgFillMbBase fillImg;
        [SerializeField] private string loadSceneOnCompletion;
        [SerializeField] private string loadSceneFirstTime;
        public static IMiningProcess MiningProcess;
        public static CraftManager CraftProcess;
        public static WorldManager WorldManager;
        private BuildingManager BuildManager;
        private PowerManager _powerManager;

        private void Awake()
        {
            if (!Instance)
            {
                DontDestroyOnLoad(gameObject);
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
                // Returning here keeps a duplicate from reinitializing the shared systems before
                // it is destroyed.
                return;
            }

            verText.text = "ver. " + Application.version;

            ForcedQualitySettings();

            Run.Init();
            core.scene.Ticker.InitTicker();
            StartCoroutine(Preparations());

            SceneManager.sceneLoaded += (_, _) => { };
        }

        private static void ForcedQualitySettings()
        {
            Application.targetFrameRate = 60;
        }

        private IEnumerator Preparations()
        {
            var watcher = new AVar<float>(0);
            SmootherF smthr = null;

            // Each loader is yielded to completion before the next starts, so the three managers
            // load one after another, never overlapping.
            yield return PrefabManagerLoad(watcher, DataPrefabManager.I);
            
            Debug.Log("Data Prefabs loaded");

            yield return PrefabManagerLoad(watcher, PrefabManager.I);

            Debug.Log("Prefabs loaded");

            yield return PrefabManagerLoad(watcher, MaterialPrefabManager.I);

            Debug.Log("Prefabs loaded");

            // Init Managers 
            SoundManager.Init();
            new UiManager();
            SaveSystem.Init();

            smthr?.Destroy();
            watcher.Destroy();

            // Gameplay managers are created only after every prefab manager reports loaded.
            MiningProcess = new MiningProcessManager();
            CraftProcess = new CraftManager();
            WorldManager = new WorldManager();
            BuildManager = new BuildingManager();
            _powerManager = new PowerManager();
            
            yield return OpenScene();
        }

        private IEnumerator PrefabManagerLoad(AVar<float> watcher, PrefabManagerBase prefabManager)
        {
            SmootherF smthr = null;
            // Progress is tracked only when a fill image is assigned; loading proceeds either way.
            if (fillImg)
            {
                smthr = new SmootherF(prefabManager.cnt.Map<float, int>(v => v), watcher, 1);
                watcher.MapAction(w =>
                {
                    // Example: with amt 40 and the watcher at 9, the fill is (9 + 1) / 40 = 0.25;
                    // Clamp01 keeps it within 0 to 1.
                    float progress = Mathf.Clamp01((w + 1) / prefabManager.amt);
                    fillImg.SetFillAmt(progress);
                });
            }

            yield return prefabManager.LoadPrefabs_C();
            yield return new WaitUntil(() => prefabManager.isLoaded);

            smthr?.Destroy();
        }

        private IEnumerator OpenScene()
        {
            yield return null;
            // The completion scene loads only when both scene names are set; otherwise the game
            // stays in the current scene.
            if (!string.IsNullOrEmpty(loadSceneOnCompletion) && !string.IsNullOrEmpty(loadSceneFirstTime))
            {
                SoundManager.PlayAnyTheme();
                SceneManager.LoadScene(loadSceneOnCompletion);
            }
        }

        private void Update()
        {
            core.scene.Ticker.SceneTick();
            core.x.prop.BaseProp.Tick();
        }
    }
}
