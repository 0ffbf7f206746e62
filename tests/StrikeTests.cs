/*
 * Strike tools. The test is the game's hand where one is held: it calls
 * UpdateInteraction each step. Prefabs are inactive objects wired to their own children.
 */
using System.Linq;
using FistVR;
using quataVex;
using UnityEngine;
using Valve.VR;
using Xunit;

/// <summary>
/// Helpers build guns, tablets, binoculars and bombers from inactive template objects. Tests drive
/// them with Run steps and direct UpdateInteraction calls, and count spawned copies by name.
/// </summary>
public class StrikeTests : SceneTest
{
    /// <summary>
    /// Copies made by Object.Instantiate are named with a "(Clone)" suffix, so searching for
    /// "GunShell(Clone)" counts spawned shells and never the template.
    /// </summary>
    static GameObject[] Found(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ToArray();

    /// <summary>
    /// Used on unit vectors: a result above 0.999 means the two directions are within about 2.6
    /// degrees.
    /// </summary>
    static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

    /// <summary>
    /// The template stays inactive so it takes no part in play itself. The listed component types,
    /// such as Rigidbody, are added so each spawned copy has them.
    /// </summary>
    GameObject Prefab(string name, params System.Type[] parts)
    {
        var go = Obj(name);
        go.SetActive(false);
        foreach (var part in parts) go.AddComponent(part);
        return go;
    }

    /// <summary>
    /// The fire point is 100 up and the landing point 100 along x. With one shot each 0.2 s over a
    /// 1 s barrage, the expected count is 5. The default 100 s start delay keeps guns from firing
    /// on their own during a test.
    /// </summary>
    OrbitalStrikeController Gun(string name, float startDelay = 100f)
    {
        var gun = Add<OrbitalStrikeController>(name);
        gun.shellPrefab = Prefab(name + "Shell", typeof(Rigidbody));
        gun.explosionPrefab = Prefab(name + "Boom");
        gun.firePos = Obj("Fire", gun.gameObject, y: 100f).transform;
        gun.landPos = Obj("Land", gun.gameObject, x: 100f).transform;
        gun.startDelay = startDelay;
        gun.fireInterval = 0.2f;
        gun.duration = 1f;
        return gun;
    }

    /// <summary>
    /// Three guns, with one UI object each. The left-hand remote drives selection on the right-hand
    /// tablet, and its flares start inactive.
    /// </summary>
    AC130TabletRightHand Tablet(out AC130TabletLeftHand left)
    {
        var right = Add<AC130TabletRightHand>("Tablet");
        right.strikeControllers = new[] { Gun("A"), Gun("B"), Gun("C") };
        right.cannonUIPrefabs = new[] { Obj("UiA"), Obj("UiB"), Obj("UiC") };
        right.cameraPivot = Obj("Pivot").transform;
        left = Add<AC130TabletLeftHand>("Remote");
        left.tabletController = right;
        left.countermeasurePrefab = Obj("Flares");
        left.countermeasurePrefab.SetActive(false);
        return right;
    }

    /// <summary>
    /// ControlMode decides which stick axes the tablet parts read, as the two tablet tests compare.
    /// </summary>
    static FVRViveHand Hand(SteamVR_Input_Sources source, ControlMode mode = ControlMode.Index)
        => new FVRViveHand { HandSource = source, CMode = mode };

    [Fact]
    public void TabletSelectsAGunFiresItTurnsTheCameraAndDropsFlares()
    {
        // In Index mode the left hand selects with Secondary2AxisInputAxes. Three calls with the
        // stick held right move the selection once, from 0 to 1, and only UI B is shown.
        var right = Tablet(out var left);
        FVRViveHand leftHand = Hand(SteamVR_Input_Sources.LeftHand), rightHand = Hand(SteamVR_Input_Sources.RightHand, ControlMode.Oculus);
        Play();
        Engine.Step(0.05f);
        leftHand.Input.Secondary2AxisInputAxes = new Vector2(1f, 0f);
        for (int i = 0; i < 3; i++) left.UpdateInteraction(leftHand);
        Assert.Equal(1, right.CurrentIndex);
        Assert.Equal(new[] { false, true, false }, right.cannonUIPrefabs.Select(u => u.activeSelf));
        leftHand.Input.Secondary2AxisInputAxes = new Vector2(0f, 0f);
        // The left trigger drops flares by activating the countermeasure object.
        leftHand.Input.TriggerDown = true;
        left.UpdateInteraction(leftHand);
        Assert.True(left.countermeasurePrefab.activeSelf);

        // In Oculus mode the right hand turns the pivot 2 degrees per call on each axis: +1 on x
        // gives a yaw of 2, and +1 on y gives a pitch of -2, read as 358.
        rightHand.Input.Secondary2AxisInputAxes = new Vector2(1f, 1f);
        rightHand.Input.TriggerDown = true;
        right.UpdateInteraction(rightHand);
        Assert.Equal(2f, right.cameraPivot.localEulerAngles.y, 2);
        Assert.Equal(358f, right.cameraPivot.localEulerAngles.x, 2);
        // The trigger fires the selected gun, B, within two steps and leaves A and C idle.
        Run(0.1f);
        Assert.True(right.strikeControllers[1].ispublicFiring);
        Assert.False(right.strikeControllers[0].ispublicFiring || right.strikeControllers[2].ispublicFiring);
    }

    [Fact]
    public void TabletClampsSelectionAndPivotReadsTheRightStickAndTakesOneSimFrame()
    {
        var right = Tablet(out var left);
        // In this mode the left hand selects with TouchpadAxes. The -1 on Secondary2AxisInputAxes
        // set below is not read, or the selection could not reach 2.
        FVRViveHand leftHand = Hand(SteamVR_Input_Sources.LeftHand, default), rightHand = Hand(SteamVR_Input_Sources.RightHand);
        Play();
        Engine.Step(0.05f);
        // Five press-and-release pairs, so each pair moves the selection at most one place.
        void Push(float x)
        {
            for (int i = 0; i < 5; i++)
            {
                leftHand.Input.TouchpadAxes = new Vector2(x, 0f);
                left.UpdateInteraction(leftHand);
                leftHand.Input.TouchpadAxes = new Vector2(0f, 0f);
                left.UpdateInteraction(leftHand);
            }
        }
        leftHand.Input.Secondary2AxisInputAxes = new Vector2(-1f, 0f);
        // From 0, five pushes right stop at the last gun, 2, and five pushes left stop at 0.
        Push(1f);
        Assert.Equal(2, right.CurrentIndex);
        Assert.Equal(new[] { false, false, true }, right.cannonUIPrefabs.Select(u => u.activeSelf));
        Push(-1f);
        Assert.Equal(0, right.CurrentIndex);
        Assert.Equal(new[] { true, false, false }, right.cannonUIPrefabs.Select(u => u.activeSelf));
        // SimStickRight moves the selection one place however many calls follow: two calls still
        // give 1.
        left.SimStickRight = true;
        left.UpdateInteraction(leftHand);
        left.UpdateInteraction(leftHand);
        Assert.Equal(1, right.CurrentIndex);

        rightHand.Input.Secondary2AxisInputAxes = new Vector2(-1f, -1f);
        rightHand.Input.TouchpadAxes = new Vector2(1f, 1f);
        // The remote ignores a right-hand source, so the selection stays at 1 despite a touchpad
        // of (1, 1).
        left.UpdateInteraction(rightHand);
        Assert.Equal(1, right.CurrentIndex);
        // At 2 degrees a call, 40 calls would give 80 degrees on each axis. The expected yaw of
        // 300 (-60) and pitch of 30 show both held at limits. The touchpad (1, 1) is not what the
        // tablet reads in Index mode.
        for (int i = 0; i < 40; i++) right.UpdateInteraction(rightHand);
        Assert.Equal(300f, right.cameraPivot.localEulerAngles.y, 2);
        Assert.Equal(30f, right.cameraPivot.localEulerAngles.x, 2);
        // SimTrigger waits through a left-hand call and is spent on the next right-hand call,
        // which sets shouldFire only on the selected gun.
        right.SimTrigger = true;
        right.UpdateInteraction(leftHand);
        Assert.True(right.SimTrigger);
        right.UpdateInteraction(rightHand);
        Assert.False(right.SimTrigger);
        Assert.Equal(new[] { false, true, false }, right.strikeControllers.Select(g => g.shouldFire));
    }

    [Fact]
    public void OrbitalStrikeFiresABarrageInsideTheConeAfterItsDelayAndAgainOnDemand()
    {
        // With a start delay of 0.5 s there is nothing at 0.4 s and firing by 0.7 s. The barrage
        // is done by 2.2 s, with five shells and five explosions.
        var gun = Gun("Gun", 0.5f);
        gun.shellSpeed = 100f;
        Play();
        Run(0.4f);
        Assert.Empty(Found("GunShell(Clone)"));
        Run(0.3f);
        Assert.True(gun.ispublicFiring);
        Run(1.5f);
        Assert.False(gun.ispublicFiring);
        var shells = Found("GunShell(Clone)");
        Assert.Equal(5, shells.Length);
        Assert.Equal(5, Found("GunBoom(Clone)").Length);
        // Each shell must leave the fire point at height 100 and speed 100, aimed within 5 degrees
        // of the line to the landing point (5.01 allows for rounding), and point along its
        // velocity.
        Vector3 aim = (gun.landPos.position - gun.firePos.position).normalized;
        foreach (var shell in shells)
        {
            Vector3 v = shell.GetComponent<Rigidbody>().velocity;
            Assert.Equal(100f, Mathf.Sqrt(v.sqrMagnitude), 2);
            Assert.True(Dot(v.normalized, aim) >= Mathf.Cos(5.01f * Mathf.Deg2Rad));
            Assert.True(Dot(shell.transform.forward, v.normalized) > 0.999f);
            Assert.Equal(100f, shell.transform.position.y, 3);
        }

        // With burstMode and shouldFire set, 2.5 s more adds 15 shells, three barrages of five,
        // for 20 in all.
        gun.burstMode = true;
        gun.shouldFire = true;
        Run(2.5f);
        Assert.Equal(20, Found("GunShell(Clone)").Length);
    }

    AirstrikeBinocular Binocular(out FVRViveHand hand)
    {
        // The ground is a 100 by 100 box one unit thick at the origin on layer 9, with its top at
        // y 0.5. The lens at y 10 faces +x pitched 45 degrees down, so the ray drops 9.5 and
        // travels 9.5 along x. It hits (9.5, 0.5) about 13.4 away.
        var ground = Obj("Ground").AddComponent<BoxCollider>();
        ground.size = new Vector3(100f, 1f, 100f);
        ground.gameObject.layer = 9;
        var binocular = Add<AirstrikeBinocular>();
        binocular.RayOrigin = Obj("Lens", binocular.gameObject, y: 10f).transform;
        binocular.RayOrigin.localEulerAngles = new Vector3(45f, 90f, 0f);
        binocular.HitLayers = 1 << 9;
        binocular.defaultAirstrikePrefab = Prefab("Bombers");
        binocular.menuCanvas = Obj("Menu");
        binocular.audioSource = binocular.gameObject.AddComponent<AudioSource>();
        hand = Hand(SteamVR_Input_Sources.RightHand);
        // 0.9 counts as pressed; the test shows that 0.7 does not.
        hand.Input.TriggerFloat = 0.9f;
        return binocular;
    }

    [Fact]
    public void BinocularCallsTheChosenStrikeAtTheHitPointFacingTheView()
    {
        var binocular = Binocular(out var hand);
        // Activating this object swaps the binocular's strike prefab to Missile and its clips to
        // "incoming"; it stays inactive until after Play.
        var change = Obj("Missiles").AddComponent<ChangeTypeWhenAwake>();
        change.gameObject.SetActive(false);
        change.binocular = binocular;
        change.airstrikePrefab = Prefab("Missile");
        change.airstrikeClips = new[] { Clip("incoming") };
        Play();
        Engine.Step(0.05f);
        // The menu starts hidden, and ToggleMenu(true) shows it.
        Assert.False(binocular.menuCanvas.activeSelf);
        binocular.ToggleMenu(true);
        Assert.True(binocular.menuCanvas.activeSelf);
        change.gameObject.SetActive(true);

        hand.Input.TriggerFloat = 0.7f;
        binocular.UpdateInteraction(hand);
        Assert.Empty(Found("Missile(Clone)"));
        hand.Input.TriggerFloat = 0.9f;
        binocular.UpdateInteraction(hand);
        var strike = Assert.Single(Found("Missile(Clone)"));
        // The strike lands at the hit point and faces the view's level heading: yaw 90, no pitch.
        // One call also plays one clip and sends one haptic buzz.
        Assert.Equal(9.5f, strike.transform.position.x, 3);
        Assert.Equal(0.5f, strike.transform.position.y, 3);
        Assert.Equal(90f, strike.transform.rotation.eulerAngles.y, 2);
        Assert.Equal(0f, strike.transform.rotation.eulerAngles.x, 2);
        Assert.Equal(new[] { "incoming" }, binocular.audioSource.OneShots.Select(c => c.name));
        Assert.Single(hand.Buzzes);

        // Cooldown: after 4 s the trigger still gives nothing new; after 5.1 s in all it calls a
        // second strike.
        Run(4f);
        binocular.UpdateInteraction(hand);
        Assert.Single(Found("Missile(Clone)"));
        Run(1.1f);
        binocular.UpdateInteraction(hand);
        Assert.Equal(2, Found("Missile(Clone)").Length);
    }

    [Fact]
    public void BinocularMissSpendsNoCooldown()
    {
        var binocular = Binocular(out var hand);
        // The hit lies about 13.4 away, past a MaxDistance of 10, so nothing spawns. Raising the
        // limit to 500 spawns a strike at once, which shows the miss started no cooldown.
        binocular.MaxDistance = 10f;
        Play();
        Engine.Step(0.05f);
        binocular.UpdateInteraction(hand);
        Assert.Empty(Found("Bombers(Clone)"));
        binocular.MaxDistance = 500f;
        binocular.UpdateInteraction(hand);
        Assert.Single(Found("Bombers(Clone)"));
    }

    /// <summary>
    /// Counts StartDeploy messages; the bomber is expected to send one when the flare appears.
    /// </summary>
    class Flare : MonoBehaviour
    {
        public int deployed;

        void StartDeploy() => deployed++;
    }

    GameObject Bomber(out AirStrikeController strike)
    {
        // The flight ends 100 either side of the bomber at height 50, at speed 100. The bay sits 1
        // below and drops one bomb 0.5 s in. The flare comes at 1.5 s, and the bomber is removed 1
        // s after it.
        var bomber = Prefab("Bomber");
        strike = bomber.AddComponent<AirStrikeController>();
        strike.pos1 = Obj("Pos1", bomber, x: -100f, y: 50f).transform;
        strike.pos2 = Obj("Pos2", bomber, x: 100f, y: 50f).transform;
        strike.flightSpeed = 100f;
        strike.flareDelay = 1.5f;
        strike.cleanupDelayAfterFlare = 1f;
        strike.flareObject = Obj("Flare", bomber);
        strike.flareObject.AddComponent<Flare>();
        strike.bombs = new[]
        {
            new AirStrikeController.BombConfig { dropPoint = Obj("Bay", bomber, y: -1f).transform, prefab = Prefab("Bomb", typeof(Rigidbody)), delay = 0.5f },
        };
        return bomber;
    }

    [Fact]
    public void BomberFliesItsCurveDropsFromItsOwnBayDeploysTheFlareAndLeaves()
    {
        var prefab = Bomber(out _);
        Play();
        // Spawned at x 1000, so all checks are offset by 1000 from the template's points.
        var bomber = Object.Instantiate(prefab, new Vector3(1000f, 0f, 0f), Quaternion.identity);
        Run(1f);
        var bomb = Assert.Single(Found("Bomb(Clone)"));
        // The bomb leaves at 0.5 s, so at 1 s it has had half a second of its own flight and lies
        // behind the bomber's x of 1000.
        Assert.InRange(bomb.transform.position.x, 950f, 960f);
        Assert.InRange(bomb.transform.position.y, 67f, 71f);
        Vector3 v = bomb.GetComponent<Rigidbody>().velocity;
        Assert.InRange(v.x, 48f, 49.5f);
        Assert.InRange(v.y, -10f, -7f);
        // At 1 s the bomber is midway, at x 1000 and y 75, 25 above its ends, heading along +x.
        Assert.Equal(1000f, bomber.transform.position.x, 2);
        Assert.Equal(75f, bomber.transform.position.y, 2);
        Assert.True(Dot(bomber.transform.forward, Vector3.right) > 0.999f);
        var flare = bomber.GetComponentsInChildren<Flare>(true).Single();
        Assert.False(flare.gameObject.activeSelf);
        // The flare shows and deploys once by 1.55 s. Cleanup 1 s later leaves the bomber alive at
        // 2.45 s and gone by 2.65 s.
        Run(0.55f);
        Assert.True(flare.gameObject.activeSelf);
        Assert.Equal(1, flare.deployed);
        Run(0.9f);
        Assert.True(bomber);
        Run(0.2f);
        Assert.False(bomber);
    }

    [Fact]
    public void BomberWithoutEndsOrControlPointLaunchesNothingAndValidateClamps()
    {
        var prefab = Bomber(out var strike);
        // Instantiate copies the template as it stands, so each change before a call gives a
        // differently set up bomber. The first has no pos2, the second has no control point with
        // the automatic one off, and the third has a control point at height 200.
        strike.pos2 = null;
        Play();
        Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        strike.pos2 = Obj("Pos2", prefab, x: 100f, y: 50f).transform;
        strike.useAutoControlPoint = false;
        var stuck = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity).GetComponent<AirStrikeController>();
        strike.controlPoint = Obj("Top", prefab, y: 200f).transform;
        var curved = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
        Run(1f);
        // Only the curved bomber drops a bomb, and the one without a control point disables
        // itself. The curved one's midpoint height of 125 equals 0.25·50 + 0.5·200 + 0.25·50.
        Assert.Single(Found("Bomb(Clone)"));
        Assert.False(stuck.enabled);
        Assert.Equal(125f, curved.transform.position.y, 2);

        // OnValidate is expected to raise a negative speed to 0.01 and negative delays to 0.
        strike.flightSpeed = strike.flareDelay = strike.cleanupDelayAfterFlare = -5f;
        prefab.SendMessage("OnValidate");
        Assert.Equal(0.01f, strike.flightSpeed);
        Assert.Equal(0f, strike.flareDelay + strike.cleanupDelayAfterFlare);
    }

    [Fact]
    public void AirburstFiresItsFragmentsOnceInsideTheConeAndClusterThrowsSubBombs()
    {
        // The burst aims from height 100 toward the target at the origin. The cluster at (50, 20,
        // 0) throws five sub-bombs. Both wait 0.5 s.
        var burst = Add<AirburstClusterScripts>();
        burst.fragmentPrefab = Prefab("Frag", typeof(Rigidbody));
        burst.pos1 = Obj("Top", y: 100f).transform;
        burst.pos2 = Obj("Target").transform;
        burst.delay = 0.5f;
        var cluster = Add<AirburstClusterScripts>("Cluster");
        cluster.transform.position = new Vector3(50f, 20f, 0f);
        cluster.mode = AirburstClusterScripts.StrikeMode.Cluster;
        cluster.subBombPrefab = Prefab("Sub", typeof(Rigidbody));
        cluster.count = 5;
        cluster.delay = 0.5f;
        Play();
        Run(0.4f);
        Assert.Empty(Found("Frag(Clone)"));
        Run(0.2f);
        // Calling TriggerSpawn after the timed burst adds nothing: the fragment count stays 10.
        burst.TriggerSpawn();
        var frags = Found("Frag(Clone)");
        Assert.Equal(10, frags.Length);
        foreach (var frag in frags)
        {
            Vector3 v = frag.GetComponent<Rigidbody>().velocity;
            // Each fragment leaves at height 100 at speed 20, inside the cone from the top point
            // to a ring of radius 10 around the target: atan2(10, 100), about 5.7 degrees off
            // straight down.
            Assert.Equal(20f, Mathf.Sqrt(v.sqrMagnitude), 2);
            Assert.True(Dot(v.normalized, Vector3.down) >= Mathf.Cos(Mathf.Atan2(10f, 100f)) - 1e-4f);
            Assert.Equal(100f, frag.transform.position.y);
        }
        var subs = Found("Sub(Clone)");
        Assert.Equal(5, subs.Length);
        // Sub-bombs start at the cluster's x of 50 with a speed of at most 20 (400 squared).
        Assert.All(subs, s => Assert.True(s.GetComponent<Rigidbody>().velocity.sqrMagnitude <= 400f && s.transform.position.x == 50f));

        burst.gameObject.SendMessage("OnDrawGizmosSelected");
        Assert.Equal(73, Gizmos.Lines.Count);
        Assert.Equal(Color.yellow, Gizmos.color);
        Assert.Equal(10f, Vector3.Distance(Gizmos.Lines[1].to, Vector3.zero), 3);
    }

    [Fact]
    public void FlipSightTriggerSpawnsAndAnimatesEachTargetByItsMode()
    {
        // Changes of the flipper's flag drive the trigger. Each target moves between Start at the
        // origin and End at x 1 with yaw 90 and scale 2, taking 0.2 s each way.
        var trigger = Add<AR15FlipSightUniversalTrigger>();
        var flipper = trigger.gameObject.AddComponent<AR15HandleSightFlipper>();
        trigger.prefabToSpawn = Prefab("Spark");
        trigger.spawnPoint = Obj("Muzzle", x: 3f).transform;
        var end = Obj("End", x: 1f);
        end.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
        end.transform.localScale = new Vector3(2f, 2f, 2f);
        AR15FlipSightUniversalTrigger.AnimatedTarget Target(AR15FlipSightUniversalTrigger.AnimationType type) => new AR15FlipSightUniversalTrigger.AnimatedTarget
        {
            target = Obj(type.ToString()).transform, startPrefab = Obj("Start"), endPrefab = end, animationType = type, durationToEnd = 0.2f, durationToStart = 0.2f,
        };
        var targets = new[] { Target(AR15FlipSightUniversalTrigger.AnimationType.OneWay), Target(AR15FlipSightUniversalTrigger.AnimationType.Lever), Target(AR15FlipSightUniversalTrigger.AnimationType.Button) };
        trigger.animatedTargets.AddRange(targets);
        Play();
        Run(0.2f);
        Assert.Empty(Found("Spark(Clone)"));

        // Turning the flag on spawns one Spark at the muzzle's x of 3 and starts all three
        // targets; Button is midway after 0.1 s.
        flipper.m_isLargeAperture = true;
        Run(0.1f);
        Assert.Equal(3f, Assert.Single(Found("Spark(Clone)")).transform.position.x);
        Assert.InRange(targets[2].target.localPosition.x, 0.1f, 0.9f);
        // After 0.5 s more, OneWay and Lever rest at End, while Button has already returned to
        // Start: x 0, yaw 0, scale 1.
        Run(0.5f);
        Assert.Equal(new[] { 1f, 1f, 0f }, targets.Select(t => t.target.localPosition.x));
        Assert.Equal(0f, targets[2].target.localEulerAngles.y, 2);
        Assert.Equal(1f, targets[2].target.localScale.x);
        Assert.Equal(90f, targets[1].target.localEulerAngles.y, 2);

        // Turning the flag off spawns a second Spark; Lever goes back to x 0 while OneWay stays at
        // End.
        flipper.m_isLargeAperture = false;
        Run(0.5f);
        Assert.Equal(2, Found("Spark(Clone)").Length);
        Assert.Equal(new[] { 1f, 0f, 0f }, targets.Select(t => t.target.localPosition.x));
    }

    [Fact]
    public void DebugCameraMovesLooksAndCarriesTheHead()
    {
        // Horizontal 1 for 1 s moves the camera 5 along x. Mouse X 45 gives a yaw of 90, and Mouse
        // Y -100 ends at a pitch of 80 on the camera itself. The head follows at the camera's x
        // and a height of 1.6.
        var camera = Add<AirstrikeDebugger>();
        camera.headTransform = Obj("Head").transform;
        Play();
        Engine.Step(0.05f);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Input.SetAxis("Horizontal", 1f);
        Run(1f);
        Assert.Equal(5f, camera.transform.position.x, 2);
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("Mouse X", 45f);
        Input.SetAxis("Mouse Y", -100f);
        Engine.Step(0.05f);
        Assert.Equal(90f, camera.transform.localEulerAngles.y, 2);
        Assert.Equal(80f, camera.transform.localEulerAngles.x, 2);
        Assert.Equal(1.6f, camera.headTransform.position.y, 3);
        Assert.Equal(5f, camera.headTransform.position.x, 2);
    }

    [Fact]
    public void EagleStormSpawnsEaglesAroundTheFloorForItsDuration()
    {
        // One eagle each 0.5 s for 1.8 s gives four in 3 s. Each lies within 10 of the floor point
        // and, with random rotation off, has a yaw of 45.
        var storm = Add<DSSEagleStorm>();
        storm.eaglePrefabs = new[] { Prefab("Eagle") };
        storm.floorPos = Obj("Floor", x: 100f).transform;
        storm.spawnRadius = 10f;
        storm.spawnInterval = 0.5f;
        storm.stormDuration = 1.8f;
        storm.randomRotation = false;
        storm.fixedRotationEuler = new Vector3(0f, 45f, 0f);
        Play();
        Run(3f);
        var eagles = Found("Eagle(Clone)");
        Assert.Equal(4, eagles.Length);
        Assert.All(eagles, e => Assert.True(Vector3.Distance(e.transform.position, storm.floorPos.position) <= 10f));
        Assert.All(eagles, e => Assert.Equal(45f, e.transform.rotation.eulerAngles.y, 2));
    }

    [Fact]
    public void DelayedActiveActivatesAfterDelayOnEveryEnable()
    {
        // The delay counts from each enable, so the target shows 0.5 s after Play. A disable 0.2 s
        // into a new wait cancels it, and the next enable starts a full 0.5 s again.
        var delayed = Add<DelayedActive>();
        var target = Obj("Target");
        target.SetActive(false);
        delayed.prefabsToActivate = new[] { target };
        delayed.delay = 0.5f;
        Play();
        Run(0.4f);
        Assert.False(target.activeSelf);
        Run(0.2f);
        Assert.True(target.activeSelf);

        target.SetActive(false);
        delayed.gameObject.SetActive(false);
        delayed.gameObject.SetActive(true);
        Run(0.2f);
        delayed.gameObject.SetActive(false);
        Run(0.5f);
        Assert.False(target.activeSelf);
        delayed.gameObject.SetActive(true);
        Run(0.6f);
        Assert.True(target.activeSelf);
    }

    [Fact]
    public void DelayedExplosionSinksSpawnsAndPlaysEffectsThenGoes()
    {
        // No delay is set, so the default is expected to fall between 0.4 and 0.6 s. The blast
        // appears 0.5 below the bomb, at y 4.5, with its particles and child audio playing, and
        // the bomb object is destroyed.
        var bomb = Add<DelayedExplosion>();
        bomb.transform.position = new Vector3(0f, 5f, 0f);
        var effect = Prefab("Blast", typeof(ParticleSystem));
        Obj("Sound", effect).AddComponent<AudioSource>();
        bomb.explosionPrefabs = new[] { effect };
        Play();
        Run(0.4f);
        Assert.Empty(Found("Blast(Clone)"));
        Run(0.2f);
        var blast = Assert.Single(Found("Blast(Clone)"));
        Assert.Equal(4.5f, blast.transform.position.y);
        Assert.True(blast.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(blast.GetComponentsInChildren<AudioSource>().Single().isPlaying);
        Assert.False(bomb);
    }

    /// <summary>
    /// An inactive holder of an AudioSource; tests expect the component under test to activate it
    /// and play it.
    /// </summary>
    static GameObject Sound(GameObject go)
    {
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        return go;
    }

    [Fact]
    public void DestroyerArrivesStrikesLeavesAndIsRemoved()
    {
        // The hull moves from Entry at x -100 to Stay at the origin, then leaves toward z 100. At
        // speed 200 each leg takes 0.5 s, and a turn rate of 3600 makes turns near instant.
        var ship = Add<DestroyerMover>();
        ship.destroyerRoot = Obj("Hull", ship.gameObject).transform;
        ship.entryPos = Obj("Entry", x: -100f).transform;
        ship.stayPoint = Obj("Stay").transform;
        ship.exitPos = Obj("Exit", z: 100f).transform;
        ship.strikePos = Obj("StrikeAt", y: 50f).transform;
        ship.strikePrefab = Prefab("Salvo");
        ship.arriveStayPrefab = Sound(Obj("Arrive"));
        ship.leaveStayPrefab = Sound(Obj("Leave"));
        ship.entrySpeed = 200f;
        ship.rotateSpeed = 3600f;
        ship.waitBeforeStrike = 0.5f;
        ship.strikeDuration = 1f;
        ship.waitAfterExit = 0.5f;
        ship.arriveSoundDuration = 0.5f;
        Play();
        // At 0.1 s the arrival sound plays but the hull has not moved; by 1.2 s it is at Stay
        // facing +x, with no salvo yet.
        Run(0.1f);
        Assert.True(ship.arriveStayPrefab.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(-100f, ship.destroyerRoot.position.x);
        Run(1.1f);
        Assert.Equal(0f, ship.destroyerRoot.position.x, 1);
        Assert.True(Dot(ship.destroyerRoot.forward, Vector3.right) > 0.99f);
        Assert.Empty(Found("Salvo(Clone)"));
        // By 1.7 s one salvo stands at the strike point, at height 50, and the leave sound is
        // still inactive; it plays by 2.3 s.
        Run(0.5f);
        Assert.Equal(50f, Assert.Single(Found("Salvo(Clone)")).transform.position.y);
        Assert.False(ship.leaveStayPrefab.activeSelf);
        Run(0.6f);
        Assert.True(ship.leaveStayPrefab.GetComponent<AudioSource>().isPlaying);
        // By 3.0 s the hull is at Exit and the object still exists; after 0.5 s more of waiting it
        // is destroyed.
        Run(0.7f);
        Assert.Equal(100f, ship.destroyerRoot.position.z, 1);
        Assert.True(ship);
        Run(0.5f);
        Assert.False(ship);
    }

    [Fact]
    public void OneWayMoverMovesWithSoundsAndAgainOnEveryEnable()
    {
        // With a 1 s move the cart is at x 5 after 0.5 s. The start sound plays from Play, and the
        // end sound only on arrival at x 10.
        var mover = Add<OneWayMover>();
        mover.pos1 = Obj("A").transform;
        mover.pos2 = Obj("B", x: 10f).transform;
        mover.targetObject = Obj("Cart").transform;
        mover.moveDuration = 1f;
        mover.audioAtStart = Sound(Obj("Horn")).GetComponent<AudioSource>();
        mover.audioAtEnd = Sound(Obj("Bell")).GetComponent<AudioSource>();
        mover.EveryActiveMove = true;
        Play();
        Assert.True(mover.audioAtStart.isPlaying);
        Run(0.5f);
        Assert.Equal(5f, mover.targetObject.position.x, 1);
        Assert.False(mover.audioAtEnd.isPlaying);
        Run(0.6f);
        Assert.Equal(10f, mover.targetObject.position.x);
        Assert.True(mover.audioAtEnd.isPlaying);

        // EveryActiveMove restarts the move from pos1 on each enable, so one step later the cart
        // is back near x 0.
        mover.gameObject.SetActive(false);
        mover.gameObject.SetActive(true);
        Run(0.05f);
        Assert.InRange(mover.targetObject.position.x, 0f, 2f);
    }

    [Fact]
    public void SpawnAudioPlaysOneOfItsClips()
    {
        var voice = Add<PlayRandomAudioWhenSpawn>();
        voice.audioSource = voice.gameObject.AddComponent<AudioSource>();
        voice.audioClips = new[] { Clip("a"), Clip("b") };
        Play();
        Run(0.1f);
        // Exactly one one-shot plays within 0.1 s, and it is one of the two clips.
        Assert.Contains(Assert.Single(voice.audioSource.OneShots), voice.audioClips);
    }

    [Fact]
    public void MissileWarnsThenFliesItsArcAndIsGoneOnArrival()
    {
        // After a 0.5 s siren the missile spawns at the silo and flies for 1 s to the target, 100
        // along x.
        var missile = Add<ShredderMissileController>();
        missile.launchPos = Obj("Silo").transform;
        missile.targetPos = Obj("Target", x: 100f).transform;
        missile.missilePrefab = Prefab("Missile");
        missile.warningAudio = Sound(Obj("Siren")).GetComponent<AudioSource>();
        missile.warningDuration = 0.5f;
        missile.flightTime = 1f;
        Play();
        Run(0.4f);
        Assert.True(missile.warningAudio.isPlaying);
        Assert.Empty(Found("Missile(Clone)"));
        // At 1.05 s it is about halfway, between x 45 and 60, and near 20 high on its arc; by 1.65
        // s it has arrived and is gone.
        Run(0.65f);
        var flying = Assert.Single(Found("Missile(Clone)"));
        Assert.InRange(flying.transform.position.x, 45f, 60f);
        Assert.InRange(flying.transform.position.y, 19f, 20f);
        Run(0.6f);
        Assert.Empty(Found("Missile(Clone)"));
    }

    [Fact]
    public void KillTimerDestroysItsObjectAfterTheDelay()
    {
        // Run(0.5f) is ten steps, exactly 0.5 s, and the object still exists then; one more run of
        // 0.1 s removes it.
        var kill = Add<SuperKillAfter>();
        kill.killDelay = 0.5f;
        Play();
        Run(0.5f);
        Assert.True(kill);
        Run(0.1f);
        Assert.False(kill);
    }
}
