/*
 * Stand-in for the game's API (the FistVR namespace) and for the VR runtime's hand sources
 * (Valve.VR): the interactive objects, the sight flipper, the hand with its input and buzzer,
 * damage with the damageable kinds, ignition, the player body and the destroyable object. Each
 * keeps what was done to it so a host can read it; nothing else of the game is here.
 */
using System.Collections.Generic;
using UnityEngine;
using Valve.VR;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources { LeftHand, RightHand }
}

namespace FistVR
{
    public class FVRInteractiveObject : MonoBehaviour
    {
        // The game's hand calls this each frame while the object is held.
        public virtual void UpdateInteraction(FVRViveHand hand)
        {
        }
    }

    public class FVRPhysicalObject : FVRInteractiveObject
    {
    }

    public class AR15HandleSightFlipper : FVRInteractiveObject
    {
        public bool m_isLargeAperture;
    }

    // The zero value stands for any other controller.
    public enum ControlMode { Index = 1, Oculus = 2 }

    public class HandInput
    {
        public bool TriggerDown;
        public float TriggerFloat;
        public Vector2 TouchpadAxes;
        public Vector2 Secondary2AxisInputAxes;
    }

    public class FVRHapticBuzzProfile
    {
    }

    public class FVRHapticBuzzer
    {
        public FVRHapticBuzzProfile Buzz_OnHoverInteractive = new FVRHapticBuzzProfile();
    }

    public class FVRViveHand
    {
        public SteamVR_Input_Sources HandSource;
        public ControlMode CMode;
        public HandInput Input = new HandInput();
        public FVRHapticBuzzer Buzzer = new FVRHapticBuzzer();
        public readonly List<FVRHapticBuzzProfile> Buzzes = new List<FVRHapticBuzzProfile>();

        public void Buzz(FVRHapticBuzzProfile profile) => Buzzes.Add(profile);
    }

    public class Damage
    {
        public enum DamageClass { Abstract, Explosive }

        public Vector3 point;
        public Vector3 hitNormal;
        public Vector3 strikeDir;
        public DamageClass Class;
        public float Dam_Thermal;
        public float Dam_TotalEnergetic;
        public float Dam_Piercing;
        public float Dam_TotalKinetic;
    }

    public interface IFVRDamageable
    {
        void Damage(Damage dam);
    }

    // The shared piece of every damageable kind: it keeps the damage it took.
    public class Damageable : MonoBehaviour, IFVRDamageable
    {
        public readonly List<Damage> Taken = new List<Damage>();

        public void Damage(Damage dam) => Taken.Add(dam);
    }

    public class FVRMatchhead : Damageable { }
    public class HairsprayCan : Damageable { }
    public class HairsprayIgnitionTrigger : Damageable { }
    public class RotrwCharcoal : Damageable { }
    public class UberShatterable : Damageable { }
    public class SodaCan : Damageable { }
    public class FVRPlayerHitbox : Damageable { }
    public class SosigLink : Damageable { }
    public class MeatCrab : Damageable { }
    public class JerryCan : Damageable { }
    public class LightFluid : Damageable { }
    public class Molotov : Damageable { }

    public class FVRIgnitable : MonoBehaviour
    {
        public bool IsOnFire;
    }

    public static class FXM
    {
        public static void Ignite(FVRIgnitable ignitable, float ignitionPower) => ignitable.IsOnFire = true;
    }

    public class FVRPlayerBody : MonoBehaviour
    {
        public Transform Head;
        public float Health = 100f;
        public bool IsDead;

        public float GetPlayerHealthRaw() => Health;

        public void KillPlayer(bool killedSelf)
        {
            Health = 0f;
            IsDead = true;
        }

        public void HitEffect() => Debug.Log("[FVRPlayerBody] hit");
    }

    public static class GM
    {
        public static FVRPlayerBody CurrentPlayerBody;
    }

    public class FVRDestroyableObject : MonoBehaviour
    {
        public bool m_isDestroyed;
    }
}
