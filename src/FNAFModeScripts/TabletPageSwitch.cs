/*
 * Shows exactly one of two page objects and keeps that choice in step with the aperture flag of
 * the sight flipper on the same object, so flipping the sight flips the page. Start sets the page
 * from the initial setting and pushes it to the flipper. Update toggles when the debug flag is set
 * or when the flipper's flag differs from the current page. Each toggle plays a random clip for
 * its direction and writes the new state back to the flipper, so the same difference does not
 * trigger again next frame.
 */
using FistVR;
using UnityEngine;

namespace FNAFModeScripts
{
    public class TabletPageSwitch : MonoBehaviour
    {
        [Header("页面引用")]
        public GameObject page1;
        public GameObject page2;

        [Header("音效设置")]
        public AudioSource audioSource;
        public AudioClip[] page1ToPage2Clips;
        public AudioClip[] page2ToPage1Clips;

        private AR15HandleSightFlipper flipper;

        [Header("初始页面")]
        public TabletInitialPage initialPage = TabletInitialPage.Page1;

        [Header("Debug 控制")]
        public bool debugToggle = false;

        private bool isPage2 = false;

        void Start()
        {
            flipper = GetComponent<AR15HandleSightFlipper>();
            isPage2 = (initialPage == TabletInitialPage.Page2);
            ApplyPageState();

            if (flipper != null)
                flipper.m_isLargeAperture = isPage2;
        }

        void Update()
        {
            // 🔹 Debug 按钮支持
            if (debugToggle)
            {
                // The flag is cleared before toggling, so setting it once flips the page exactly
                // once.
                debugToggle = false;
                TogglePage();
            }

            // 🔹 监听 flipper 状态变化
            if (flipper != null && flipper.m_isLargeAperture != isPage2)
            {
                TogglePage();
            }
        }

        void TogglePage()
        {
            bool goingToPage2 = !isPage2;
            isPage2 = !isPage2;

            PlayToggleSound(goingToPage2);
            ApplyPageState();

            if (flipper != null)
                flipper.m_isLargeAperture = isPage2;
        }

        void PlayToggleSound(bool goingToPage2)
        {
            if (audioSource == null) return;

            AudioClip[] source = goingToPage2 ? page1ToPage2Clips : page2ToPage1Clips;
            if (source != null && source.Length > 0)
            {
                // Random.Range with int bounds excludes the upper bound, so every index from 0 to
                // Length - 1 can be picked.
                AudioClip clip = source[UnityEngine.Random.Range(0, source.Length)];
                audioSource.PlayOneShot(clip);
            }
        }

        void ApplyPageState()
        {
            if (page1 != null)
                page1.SetActive(!isPage2);

            if (page2 != null)
                page2.SetActive(isPage2);
        }
    }
}
