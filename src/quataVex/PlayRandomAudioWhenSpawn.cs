/*
 * Plays one clip, picked at random from audioClips, through audioSource at start, or logs a
 * warning if the source is missing or the list is empty.
 */
using UnityEngine;

namespace quataVex
{
    public class PlayRandomAudioWhenSpawn : MonoBehaviour
    {
        [Header("音频源 (挂在物体上的 AudioSource)")]
        public AudioSource audioSource;

        [Header("可选音频剪辑列表")]
        public AudioClip[] audioClips;
        void Start()
        {
            if (audioSource != null && audioClips != null && audioClips.Length > 0)
            {
                // 随机选择一个音频剪辑
                int randomIndex = Random.Range(0, audioClips.Length);
                // The int overload excludes its upper bound, so the index runs from 0 to Length
                // minus 1.
                AudioClip clip = audioClips[randomIndex];

                // 播放音频剪辑
                audioSource.PlayOneShot(clip);
            }
            else
            {
                Debug.LogWarning("[RandomAudioOnSpawn] 缺少 AudioSource 或音频剪辑，无法播放。");
            }
        }
    }
}
