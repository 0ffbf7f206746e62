/*
 * Reloads the active scene by name as soon as this object awakes, or after restartDelay seconds
 * when that value is positive.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace FNAFModeScripts
{
    public class RestartSceneOnAwake : MonoBehaviour
    {
        [Header("延迟重启时间（秒）")]
        public float restartDelay = 0f; // 如果为0，立即重启

        void Awake()
        {
            if (restartDelay <= 0f)
            {
                RestartScene();
            }
            else
            {
                // Invoke finds RestartScene by its name string, so the method name and this string
                // must match.
                Invoke("RestartScene", restartDelay);
            }
        }

        void RestartScene()
        {
            Scene currentScene = SceneManager.GetActiveScene();
            SceneManager.LoadScene(currentScene.name);
        }
    }
}
