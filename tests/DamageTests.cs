/*
 * Damage areas and effects. The test sends the physics messages, as the physics
 * engine would.
 */
using System.Linq;
using FistVR;
using garvonor.Factory;
using UnityEngine;
using Xunit;

public class DamageTests : SceneTest
{
    /// <summary>
    /// Builds a DamageArea at (0, 5, 0) with its own AudioSource and a single clip named "sizzle".
    /// The sound assertions compare against that clip.
    /// </summary>
    DamageArea Area(DamageAreaType type, bool continuous = false)
    {
        var area = Add<DamageArea>();
        area.DamageAreaType = type;
        area.IsContinuous = continuous;
        area.transform.position = new Vector3(0f, 5f, 0f);
        area.AudioSource = area.gameObject.AddComponent<AudioSource>();
        area.AudioClips = new[] { Clip("sizzle") };
        return area;
    }

    /// <summary>
    /// Places a GameObject named after the type at the given x, 2 by default. A BoxCollider goes on
    /// first, because Enter hands the area the thing's Collider.
    /// </summary>
    T Thing<T>(float x = 2f) where T : Damageable
    {
        var go = Obj(typeof(T).Name, x: x);
        go.AddComponent<BoxCollider>();
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Delivers the physics message through SendMessage with the thing's collider as its argument.
    /// It sends OnTriggerEnter by default, and "OnTriggerExit" can be passed instead. With the
    /// default RequireReceiver option, an error is logged if no component on the area handles it.
    /// </summary>
    static void Enter(DamageArea area, Component thing, string message = "OnTriggerEnter")
        => area.gameObject.SendMessage(message, thing.GetComponent<Collider>());

    [Fact]
    public void FireAreaBurnsAndHurtsWhatEntersWithASound()
    {
        var area = Area(DamageAreaType.Fire);
        area.PlaySoundOnHit = true;
        var match = Thing<FVRMatchhead>();
        var fuse = match.gameObject.AddComponent<FVRIgnitable>();
        Play();
        Run(0.3f);
        Enter(area, match);
        // Assert.Single also fails if the match was hit more than once. A single fire entry must
        // give exactly one thermal hit of 25 that also counts as 25 energetic.
        var hit = Assert.Single(match.Taken);
        Assert.Equal(25f, hit.Dam_Thermal);
        Assert.Equal(25f, hit.Dam_TotalEnergetic);
        Assert.Equal(Damage.DamageClass.Abstract, hit.Class);
        Assert.Equal(new Vector3(1.5f, 0.5f, 0f), hit.point);
        Assert.Equal(Vector3.up, hit.strikeDir);
        // The FVRIgnitable beside the match must be set alight by the same entry that damaged it.
        Assert.True(fuse.IsOnFire);
        Assert.Equal("sizzle", Assert.Single(area.AudioSource.OneShots).name);
    }

    [Fact]
    public void EachAreaTypeHurtsOnlyTheKindsItAffects()
    {
        var fire = Area(DamageAreaType.Fire);
        var piercing = Area(DamageAreaType.Piercing);
        var soda = Thing<SodaCan>();
        var spray = Thing<HairsprayCan>();
        var crab = Thing<MeatCrab>();
        var crate = Thing<Damageable>();
        crate.gameObject.AddComponent<FVRIgnitable>();
        Play();
        // Every thing enters both areas. The assertions then show which area type reached which
        // kind: the soda can takes only one explosive-class piercing hit, and the hairspray can
        // takes only one thermal hit. The meat crab takes both, and the plain Damageable, which
        // has an FVRIgnitable, takes only the fire hit and catches fire.
        foreach (var thing in new Damageable[] { soda, spray, crab, crate })
        {
            Enter(fire, thing);
            Enter(piercing, thing);
        }
        Assert.Equal(25f, Assert.Single(soda.Taken).Dam_Piercing);
        Assert.Equal(Damage.DamageClass.Explosive, soda.Taken[0].Class);
        Assert.Equal(25f, Assert.Single(spray.Taken).Dam_Thermal);
        Assert.Equal(2, crab.Taken.Count);
        Assert.True(Assert.Single(crate.Taken).Dam_Thermal == 25f && crate.GetComponent<FVRIgnitable>().IsOnFire);
    }

    [Fact]
    public void ContinuousAreaHitsAgainUntilExitAndDropsDestroyedColliders()
    {
        var area = Area(DamageAreaType.Piercing, continuous: true);
        // At a frequency of 0.5 s, the sosig entered at 0.3 s must show 3 hits after a further
        // 1.05 s. Two entries in the same instant must yield a single one-shot, and later repeat
        // hits add more.
        area.DamageFrequency = 0.5f;
        area.PlaySoundOnHit = true;
        var sosig = Thing<SosigLink>();
        var can = Thing<JerryCan>(-2f);
        Play();
        Run(0.3f);
        Enter(area, sosig);
        Enter(area, can);
        Assert.Single(area.AudioSource.OneShots);
        Run(1.05f);
        Assert.Equal(3, sosig.Taken.Count);
        Assert.True(area.AudioSource.OneShots.Count > 1);

        // The sosig leaves by OnTriggerExit, and the can's object is destroyed while still inside.
        // Both counts must then stay at 3 over another second.
        Enter(area, sosig, "OnTriggerExit");
        Object.Destroy(can.gameObject);
        Run(1f);
        Assert.Equal(3, sosig.Taken.Count);
        Assert.Equal(3, can.Taken.Count);
    }

    [Fact]
    public void PlayerHitboxOnLayer15LosesHealthOrIsKilled()
    {
        // The body is registered as GM.CurrentPlayerBody, so a hitbox's damage can reach a body
        // that is not its parent.
        var body = Add<FVRPlayerBody>("Player");
        GM.CurrentPlayerBody = body;
        var area = Area(DamageAreaType.Fire);
        var hitbox = Thing<FVRPlayerHitbox>();
        var other = Thing<FVRPlayerHitbox>();
        hitbox.gameObject.layer = 15;
        Play();
        // A hitbox on the default layer 0 leaves health at 100. The same fire hit on layer 15
        // takes 25, from 100 to 75, and at 25 health one more hit kills.
        Enter(area, other);
        Assert.Equal(100f, body.Health);
        Enter(area, hitbox);
        Assert.Equal(75f, body.Health);
        Assert.False(body.IsDead);
        body.Health = 25f;
        Enter(area, hitbox);
        Assert.True(body.IsDead);
    }

    [Fact]
    public void ClusterMarksTheObjectDestroyedOnAnyOtherHit()
    {
        var cluster = Add<Clustershit>("Bomblet");
        cluster.DO = Add<FVRDestroyableObject>("Crate");
        cluster.bname = "Bomblet";
        Play();
        // A collider whose object has the same name as bname, "Bomblet", must leave the
        // destroyable object alone. Any other name, here "Ground", marks it destroyed.
        cluster.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = Obj("Bomblet").AddComponent<BoxCollider>() });
        Assert.False(cluster.DO.m_isDestroyed);
        cluster.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = Obj("Ground").AddComponent<BoxCollider>() });
        Assert.True(cluster.DO.m_isDestroyed);
    }

    [Fact]
    public void LightFlickersBelowItsBaseWhileFlickerIsOn()
    {
        var lamp = Obj("Lamp").AddComponent<Light>();
        lamp.intensity = 2f;
        var flicker = lamp.gameObject.AddComponent<LightFlicker>();
        Play();
        // Twenty 0.05 s steps are sampled. Each intensity must stay between 1.5 and the base 2,
        // and more than 5 distinct values show it changes over time.
        var seen = Enumerable.Range(0, 20).Select(_ =>
        {
            Engine.Step(0.05f);
            return lamp.intensity;
        }).ToArray();
        Assert.All(seen, i => Assert.InRange(i, 1.5f, 2f));
        Assert.True(seen.Distinct().Count() > 5);
        // With flicker off, an intensity set by hand (3) must survive half a second untouched.
        flicker.flicker = false;
        lamp.intensity = 3f;
        Run(0.5f);
        Assert.Equal(3f, lamp.intensity);
    }

    [Fact]
    public void NukeSpawnsOncePerFirePress()
    {
        var nuke = Add<NukeBomb>();
        nuke.transform.position = new Vector3(1f, 2f, 3f);
        nuke.transform.localEulerAngles = new Vector3(0f, 30f, 0f);
        nuke.Prefab = Obj("Nuke");
        // The prefab is made inactive, and FindObjectsOfType skips inactive objects, so only an
        // active clone named "Nuke(Clone)" can match. Single also fails if the press spawned more
        // than one. The clone must take the bomb's position and its 30° yaw, checked to 2
        // decimals.
        nuke.Prefab.SetActive(false);
        Play();
        Input.PressButton("Fire1");
        Run(0.5f);
        var copy = Object.FindObjectsOfType<Transform>().Single(t => t.name == "Nuke(Clone)");
        Assert.Equal(nuke.transform.position, copy.position);
        Assert.Equal(30f, copy.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void ShockWavePlaysOnlyForThePlayer()
    {
        var wave = Add<ShockWave>();
        wave.shockwaveSound = wave.gameObject.AddComponent<AudioSource>();
        var player = Obj("Player").AddComponent<BoxCollider>();
        Play();
        // An untagged collider entering must not start the sound. The same message from an object
        // tagged "Player" must start it.
        wave.gameObject.SendMessage("OnTriggerEnter", Obj("Rock").AddComponent<BoxCollider>());
        Assert.False(wave.shockwaveSound.isPlaying);
        player.gameObject.tag = "Player";
        wave.gameObject.SendMessage("OnTriggerEnter", player);
        Assert.True(wave.shockwaveSound.isPlaying);
    }
}
