/*
 * Loads the scene named by mainScene when LoadMainScene is called, for example from a button.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ui.common
{
    public class StartScreen : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector; the default is used only when no value is serialized.
        /// </summary>
        [SerializeField] private string mainScene = "GameScene 2";
        
        private void Start() {}

        public void LoadMainScene()
        {
            SceneManager.LoadScene(mainScene);
        }
    }
}
