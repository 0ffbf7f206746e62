using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FistVR;

namespace garvonor.Factory
{
    /// <summary>
    /// Add this component next to a trigger collider to make anything that enters it take damage
    /// Will not hurt the player by default, but can
    /// </summary>
    public class DamageArea : MonoBehaviour
    {
        /// <summary>
        /// The type of item changes what objects will be damaged and how
        /// </summary>
        public DamageAreaType DamageAreaType;

        /// <summary>
        /// HP
        /// </summary>
        public int Damage = 25;

        /// <summary>
        /// If true, damage will be applied on an interval for as long as collision with the object is maintained
        /// If false, damage will be applied ONLY ONCE on entry and no further damage will be applied until collision is LOST and then REGAINED
        /// </summary>
        public bool IsContinuous = false;

        /// <summary>
        /// The collisions we are tracking when IsContinuous = true
        /// </summary>
        private Dictionary<Collider, IFVRDamageable> _trackedDamageables = new Dictionary<Collider, IFVRDamageable>();

        /// <summary>
        /// How often damage will be applied (in seconds) when IsContinous is true
        /// </summary>
        public float DamageFrequency = 0.5f;

        /// <summary>
        /// How long until tracked damageables get damaged again
        /// </summary>
        private float _timeUntilNextHit = 0f;

        /// <summary>
        /// When true damaging an object will play a sound
        /// </summary>
        public bool PlaySoundOnHit = false;

        /// <summary>
        /// Source that the sound will be played from
        /// </summary>
        public AudioSource AudioSource;

        /// <summary>
        /// Used so sound is not played to rapidly
        /// </summary>
        private float _timeAfterLastSoundPlay = 0f;

        /// <summary>
        /// Sounds that could possibly be played on hit
        /// </summary>
        public AudioClip[] AudioClips;

        // Start is called before the first frame update
        void Start()
        {
            _timeUntilNextHit = DamageFrequency;
        }

        private void OnTriggerEnter(Collider col)
        {
            Component component = col.gameObject.GetComponent(typeof(IFVRDamageable));
            if (!component) return;
            var damageable = component as IFVRDamageable;
            if (!IsAffectable(col, damageable)) return;

            ApplyDamage(col, damageable);
            if (IsContinuous) //If our damage is continuous we must track the collision manually
            {
                if (!_trackedDamageables.ContainsKey(col))
                {
                    _trackedDamageables.Add(col, damageable);
                }
            }

            if (col.gameObject.layer == 15)
            {
                if (GM.CurrentPlayerBody.GetPlayerHealthRaw() <= Damage)
                {
                    GM.CurrentPlayerBody.KillPlayer(false);
                    return;
                }
                else if (GM.CurrentPlayerBody.GetPlayerHealthRaw() > Damage)
                {
                    GM.CurrentPlayerBody.Health -= Damage;
                    GM.CurrentPlayerBody.HitEffect();
                }
            }
        }

        private void OnTriggerExit(Collider col)
        {
            if (IsContinuous)
            {
                if (_trackedDamageables.ContainsKey(col))
                {
                    _trackedDamageables.Remove(col);
                }
            }
        }

        private void Update()
        {
            //If our sound timer is not yet to 1 second we add seconds to it
            //After 1 second we stop playing sounds until a hit is made
            if (_timeAfterLastSoundPlay < 1f) _timeAfterLastSoundPlay += Time.deltaTime;

            //Always return if not continuous
            if (!IsContinuous) return;

            _timeUntilNextHit -= Time.deltaTime;
            if (_timeUntilNextHit > 0f) return;

            //When _timeUntilNextHit < 0 must do damage on all tracked colliders
            //DO NOT ADD ANY NULLS TO THIS
            _trackedDamageables = _trackedDamageables.Where(kvp => kvp.Key != null)
                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            foreach (var kvp in _trackedDamageables)
            {
                ApplyDamage(kvp.Key, kvp.Value);
            }
            _timeUntilNextHit = DamageFrequency;
        }

        private bool IsAffectable(Collider col, IFVRDamageable damageable)
        {
            bool isAffectable = false;

            //FIRE
            if (DamageAreaType == DamageAreaType.Fire)
            {
                if (col.gameObject.GetComponent<FVRIgnitable>() != null) 
                    isAffectable = true;

                if (damageable is FVRMatchhead || damageable is HairsprayCan ||
                    damageable is HairsprayIgnitionTrigger || damageable is RotrwCharcoal)
                {
                    isAffectable = true;
                }
            }

            //PIERCING
            if (DamageAreaType == DamageAreaType.Piercing)
            {
                if (damageable is UberShatterable || damageable is SodaCan)
                    isAffectable = true;
            }

            //ALWAYS EFFECTED
            if (damageable is FVRPlayerHitbox || damageable is SosigLink || damageable is MeatCrab ||
                damageable is JerryCan || damageable is LightFluid || damageable is Molotov)
            {
                isAffectable = true;
            }

            return isAffectable;
        }

        private void ApplyDamage(Collider col, IFVRDamageable damageable)
        {
            Vector3 hitpoint = col.ClosestPoint(transform.position);
            damageable.Damage(GetDamage(hitpoint));
            if (DamageAreaType == DamageAreaType.Fire) 
            {
                var ignitable = col.gameObject.GetComponent<FVRIgnitable>();
                if (ignitable)
                {
                    FXM.Ignite(ignitable, UnityEngine.Random.Range(.5f, 1.5f));
                }
            }
            if (PlaySoundOnHit) PlaySound();
        }

        private void PlaySound()
        {
            if (_timeAfterLastSoundPlay > .2f) 
            {
                AudioSource.PlayOneShot(AudioClips[UnityEngine.Random.Range(0, AudioClips.Length)]);
                _timeAfterLastSoundPlay = 0f;
            }
        }

        private Damage GetDamage(Vector3 hitPoint)
        {
            var damage = new Damage
            {
                point = hitPoint,
                hitNormal = Vector3.up,
                strikeDir = transform.up
            };

            switch (DamageAreaType)
            {
                case DamageAreaType.Fire:
                    damage.Class = FistVR.Damage.DamageClass.Abstract;
                    damage.Dam_Thermal = Damage;
                    damage.Dam_TotalEnergetic = Damage;
                    break;
                case DamageAreaType.Piercing:
                    damage.Class = FistVR.Damage.DamageClass.Explosive;
                    damage.Dam_Piercing = Damage;
                    damage.Dam_TotalKinetic = Damage;
                    break;
            }

            return damage;
        }
    }
}
