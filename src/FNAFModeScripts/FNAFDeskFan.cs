/*
 * Spins a fan part and plays its looping sound while a flipper sits in the large-aperture position
 * and power is on. It reports itself to the power system as a consumer with a fixed 0.2 rate
 * whenever that flipper setting says on.
 */
using UnityEngine;
using FistVR;

namespace FNAFModeScripts
{
    public class FNAFDeskFan : MonoBehaviour, IFNAFPowerConsumer
    {
        [Header("旋转部件（扇叶）")]
        public Transform rotatePart;

        [Header("音效")]
        public AudioSource fanAudioSource;

        [Header("输入开关（AR15 FlipSight）")]
        public AR15HandleSightFlipper flipper;

        [Header("电力系统")]
        public FNAFPowerManager powerManager; // 电力管理器

        [Header("旋转设置")]
        public Vector3 rotationAxis = new Vector3(0, 1, 0);
        public float rotationSpeed = 300f;

        private bool fanEnabled = true;

        /// <summary>
        /// The flipper is read before the power check, so fanEnabled follows the switch even during
        /// a power-out; the power check then stops the sound and skips rotation whatever the switch
        /// says.
        /// </summary>
        private void Update()
        {
            // With no flipper assigned, fanEnabled keeps its last value, which is true by default.
            if (flipper != null)
                fanEnabled = flipper.m_isLargeAperture;

            // 先处理电力
            if (powerManager != null && powerManager.IsPowerOut())
            {
                // 断电：强制停止
                if (fanAudioSource != null && fanAudioSource.isPlaying)
                    fanAudioSource.Stop();
                return;
            }

            // 正常状态开关风扇
            if (fanEnabled)
            {
                if (rotatePart != null)
                    rotatePart.Rotate(rotationAxis * rotationSpeed * Time.deltaTime);

                if (fanAudioSource != null && !fanAudioSource.isPlaying)
                    fanAudioSource.Play();
            }
            else
            {
                if (fanAudioSource != null && fanAudioSource.isPlaying)
                    fanAudioSource.Stop();
            }
        }

        // ------- 接口方法 -------
        public bool IsConsumingPower()
        {
            // Follows the switch only, so it stays true during a power-out.
            return fanEnabled;
        }

        public float GetPowerDrainRate()
        {
            return 0.2f;
        }
    }
}
