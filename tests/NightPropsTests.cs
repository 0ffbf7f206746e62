/*
 * Night mode props: stages, the door scare event, timed toggles, random appearance,
 * rotation, tablet pages and the desktop debug controller.
 */
using System.Linq;
using FistVR;
using FNAFModeScripts;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test builds its objects under SceneTest's inactive root and calls Play to activate them
/// all at once. It then advances time with Run or with single 0.05 s Engine.Step calls; Run(0.5f)
/// is ten such steps.
/// </summary>
public class NightPropsTests : SceneTest
{
    [Fact]
    public void StagesAdvanceByRollOrForceAndShowOnlyTheCurrentOne()
    {
        // Stage A is still up at 0.3 s because its first roll comes at 0.5 s. That roll always
        // passes, so B shows at 0.8 s. B never passes a roll but is forced about 1 s after it
        // began, so it is still up at 1.4 s and C has replaced it by 2.0 s.
        var stages = Add<ChancetoNextStage>();
        GameObject[] shown = { Obj("A"), Obj("B"), Obj("C") };
        // All three start hidden, so any object that is active was turned on by the stage
        // component.
        foreach (var go in shown) go.SetActive(false);
        // With this flag set, entering a stage is expected to hide the previous stage's object, as
        // the A-off check at 0.8 s and the B-off check at 2.0 s show.
        stages.onlyShowCurrentStage = true;
        // The last stage carries only its object; the test checks only that it replaces B.
        stages.stages = new[]
        {
            new ChancetoNextStage.StageData { activatePrefabs = new[] { shown[0] }, rollInterval = 0.5f, chanceToAdvance = 1f },
            new ChancetoNextStage.StageData { activatePrefabs = new[] { shown[1] }, rollInterval = 0.5f, chanceToAdvance = 0f, forceAdvanceTime = 1f },
            new ChancetoNextStage.StageData { activatePrefabs = new[] { shown[2] } },
        };
        Play();
        Run(0.3f);
        Assert.Equal(new[] { true, false, false }, shown.Select(s => s.activeSelf));
        Run(0.5f);
        Assert.Equal(new[] { false, true, false }, shown.Select(s => s.activeSelf));
        Run(0.6f);
        Assert.True(shown[1].activeSelf);
        Run(0.6f);
        Assert.Equal(new[] { false, false, true }, shown.Select(s => s.activeSelf));
    }

    /// <summary>
    /// Builds a door event with chance 1 so it stays in play. The player's head sits at x 50,
    /// outside both trigger zones, until a test moves it.
    /// </summary>
    EventDoorClose DoorEvent(out SphereCollider head)
    {
        // The event tells the head apart from other colliders (see the Crate test), so the body in
        // GM.CurrentPlayerBody must carry this head before Play.
        var body = Add<FVRPlayerBody>("Player");
        GM.CurrentPlayerBody = body;
        head = Obj("Head", x: 50f).AddComponent<SphereCollider>();
        body.Head = head.transform;
        var ev = Add<EventDoorClose>();
        ev.eventChance = 1f;
        ev.door = Obj("Door").transform;
        // The door is expected to take x 1 from DoorOpen when it opens and x 0 from DoorClosed
        // when the scare closes it.
        ev.doorOpenPrefab = Obj("DoorOpen", x: 1f);
        ev.doorClosedPrefab = Obj("DoorClosed");
        ev.ghostFaceObject = Obj("Ghost");
        ev.audioSource = ev.gameObject.AddComponent<AudioSource>();
        ev.doorOpenSound = Clip("open");
        ev.ghostSound = Clip("ghost");
        ev.doorCloseSound = Clip("close");
        // Both zones are children of the event object, and OnTriggerEnter is sent to that object,
        // so the test moves the head into a zone first. Which zone holds the head decides between
        // opening and scaring.
        ev.openTrigger = Obj("OpenZone", ev.gameObject, x: 10f).AddComponent<BoxCollider>();
        ev.scareTrigger = Obj("ScareZone", ev.gameObject, x: 20f).AddComponent<BoxCollider>();
        return ev;
    }

    [Fact]
    public void HeadEnteringTheTriggersOpensTheDoorThenScaresAndClosesItOnce()
    {
        var ev = DoorEvent(out var head);
        Play();
        // One step after Play lets start-up run, which leaves the ghost face hidden.
        Engine.Step(0.05f);
        Assert.False(ev.ghostFaceObject.activeSelf);

        head.transform.position = new Vector3(10f, 0f, 0f);
        ev.gameObject.SendMessage("OnTriggerEnter", head);
        // One second of steps lets the opening finish, with the door at x 1 and only the open
        // sound played.
        Run(1f);
        Assert.Equal(1f, ev.door.localPosition.x);
        Assert.Equal(new[] { ev.doorOpenSound }, ev.audioSource.OneShots);

        head.transform.position = new Vector3(20f, 0f, 0f);
        ev.gameObject.SendMessage("OnTriggerEnter", head);
        // The ghost appears on the same call, before any step, and stays for 0.3 s. It is gone by
        // 0.8 s, when the door has closed and the three sounds have played in order.
        Assert.True(ev.ghostFaceObject.activeSelf);
        Run(0.3f);
        Assert.True(ev.ghostFaceObject.activeSelf);
        Run(0.5f);
        Assert.False(ev.ghostFaceObject.activeSelf);
        Assert.Equal(0f, ev.door.localPosition.x);
        Assert.Equal(new[] { "open", "ghost", "close" }, ev.audioSource.OneShots.Select(c => c.name));

        // Once the sequence has run, entering either zone again adds no sound.
        ev.gameObject.SendMessage("OnTriggerEnter", head);
        head.transform.position = new Vector3(10f, 0f, 0f);
        ev.gameObject.SendMessage("OnTriggerEnter", head);
        Run(1f);
        Assert.Equal(3, ev.audioSource.OneShots.Count);
        // The debug flags replay the opening and the scare without the triggers, adding a second
        // set of three sounds for six in all.
        ev.debugOpen = true;
        Run(1f);
        Assert.Equal(1f, ev.door.localPosition.x);
        ev.debugScare = true;
        Run(1f);
        Assert.Equal(0f, ev.door.localPosition.x);
        Assert.Equal(6, ev.audioSource.OneShots.Count);
    }

    [Fact]
    public void DoorEventIgnoresOtherCollidersAndIsDroppedByChance()
    {
        // The crate stands in the open zone at x 10 but is not the head, so no sound plays.
        var ev = DoorEvent(out _);
        var other = Obj("Crate", x: 10f).AddComponent<BoxCollider>();
        Play();
        Engine.Step(0.05f);
        ev.gameObject.SendMessage("OnTriggerEnter", other);
        Run(1f);
        Assert.Empty(ev.audioSource.OneShots);

        // A second event added after Play starts inside the active root. With chance 0 it
        // deactivates its own object on its first step, while the first event, at chance 1, stays
        // active.
        var dropped = DoorEvent(out _);
        dropped.eventChance = 0f;
        Engine.Step(0.05f);
        Assert.False(dropped.gameObject.activeSelf);
        Assert.True(ev.gameObject.activeSelf);
    }

    [Fact]
    public void PrefabsOnOffAwakeTogglesEachAfterItsDelay()
    {
        // Delays pair with prefabs by index. Late gets 0.5 s, and Now has no entry, so it is
        // expected on at Play before any step. Gone is disabled at 1 s, so it is still on at 0.5
        // s.
        var timed = Add<PrefabsOnOffAwake>();
        GameObject late = Obj("Late"), now = Obj("Now"), gone = Obj("Gone");
        late.SetActive(false);
        now.SetActive(false);
        timed.enablePrefabs = new[] { late, now };
        timed.enableDelays = new[] { 0.5f };
        timed.disablePrefabs = new[] { gone };
        timed.disableDelays = new[] { 1f };
        Play();
        Assert.True(now.activeSelf);
        Assert.False(late.activeSelf);
        Run(0.5f);
        Assert.True(late.activeSelf);
        Assert.True(gone.activeSelf);
        Run(0.5f);
        Assert.False(gone.activeSelf);
    }

    [Fact]
    public void RandomAppearanceShowsExactlyOneTargetEachInterval()
    {
        // All targets are hidden after the first step. With min and max both 0.2 s, each Run(0.2f)
        // of four steps spans one interval. After each one exactly one target must show, and over
        // ten intervals more than one target must have been chosen.
        var random = Add<RandomAppearance>();
        var targets = Enumerable.Range(0, 3).Select(i => Obj("T" + i)).ToList();
        random.targets = targets;
        random.minInterval = random.maxInterval = 0.2f;
        Play();
        Engine.Step(0.05f);
        Assert.All(targets, t => Assert.False(t.activeSelf));
        var seen = new System.Collections.Generic.HashSet<GameObject>();
        for (int i = 0; i < 10; i++)
        {
            Run(0.2f);
            seen.Add(Assert.Single(targets, t => t.activeSelf));
        }
        Assert.True(seen.Count > 1);
    }

    [Fact]
    public void RotateByTimeSwingsLoopsStopsAndWaitsForTheClock()
    {
        // Loop swings y to 90 degrees in 1 s and then pauses 0.5 s. Once turns z instead and does
        // not loop. Waiting stays put until the clock starts.
        var clock = Add<FNAFNightClock>();
        var rotate = Add<RotateByTime>();
        RotateTarget loop = new RotateTarget { target = Obj("Loop"), durationSeconds = 1f, pauseDuration = 0.5f },
            once = new RotateTarget { target = Obj("Once"), durationSeconds = 1f, isLoop = false, rotateY = false, rotateZ = true },
            waiting = new RotateTarget { target = Obj("Waiting"), durationSeconds = 1f, waitForNightClock = true };
        rotate.rotateTargets = new[] { loop, once, waiting };
        Play();
        // At 0.5 s both moving targets are about halfway, near 45 degrees.
        Run(0.5f);
        Assert.InRange(loop.target.transform.localEulerAngles.y, 40f, 50f);
        Assert.InRange(once.target.transform.localEulerAngles.z, 40f, 50f);
        Assert.Equal(0f, waiting.target.transform.localEulerAngles.y);
        // At 1.3 s Loop sits at 90 inside its pause, which ends at 1.5 s; at 1.8 s the 40 to 70
        // range covers its way back from 90.
        Run(0.8f);
        Assert.Equal(90f, loop.target.transform.localEulerAngles.y, 2);
        Run(0.5f);
        Assert.InRange(loop.target.transform.localEulerAngles.y, 40f, 70f);
        // By 3.3 s Once has held its 90 degrees instead of repeating, and Waiting has not moved
        // without the clock.
        Run(1.5f);
        Assert.Equal(90f, once.target.transform.localEulerAngles.z, 2);
        Assert.Equal(0f, waiting.target.transform.localEulerAngles.y);

        // Starting the clock releases Waiting, which reaches about 45 degrees after half its
        // duration.
        clock.StartClock();
        Run(0.5f);
        Assert.InRange(waiting.target.transform.localEulerAngles.y, 40f, 50f);
    }

    [Fact]
    public void TabletFlipShowsTheOtherPageWithAClipOfThatDirection()
    {
        // The flipper's m_isLargeAperture flag drives the pages: false shows page 1, and true
        // shows page 2 and plays the forward clip. debugToggle flips back, clears the flag and
        // plays the back clip.
        var tablet = Add<TabletPageSwitch>();
        var flipper = tablet.gameObject.AddComponent<AR15HandleSightFlipper>();
        tablet.page1 = Obj("Page1");
        tablet.page2 = Obj("Page2");
        tablet.audioSource = tablet.gameObject.AddComponent<AudioSource>();
        tablet.page1ToPage2Clips = new[] { Clip("forward") };
        tablet.page2ToPage1Clips = new[] { Clip("back") };
        Play();
        Engine.Step(0.05f);
        Assert.True(tablet.page1.activeSelf);
        Assert.False(tablet.page2.activeSelf);

        flipper.m_isLargeAperture = true;
        Engine.Step(0.05f);
        Assert.True(tablet.page2.activeSelf);
        Assert.False(tablet.page1.activeSelf);
        tablet.debugToggle = true;
        Engine.Step(0.05f);
        Assert.True(tablet.page1.activeSelf);
        Assert.False(flipper.m_isLargeAperture);
        Assert.Equal(new[] { "forward", "back" }, tablet.audioSource.OneShots.Select(c => c.name));
    }

    [Fact]
    public void FlatControllerMovesJumpsLooksAndFlipsOnlyReachableFlippers()
    {
        // The reach sphere has radius 1 at z 1, and only layer 8 counts. Near, at z 1.5 on layer
        // 8, is 0.5 away; Far, at z 5, is out of reach; OtherLayer, at z 1, is in reach but on
        // layer 0. So a click flips Near alone.
        var player = Add<FlatDebugController>();
        player.cameraPivot = Obj("Pivot", player.gameObject).transform;
        player.interactSphere = Obj("Reach", player.gameObject, z: 1f).AddComponent<SphereCollider>();
        player.interactSphere.radius = 1f;
        player.interactLayer = 1 << 8;
        AR15HandleSightFlipper Switch(float z, int layer)
        {
            var go = Obj("Switch", z: z);
            go.layer = layer;
            go.AddComponent<BoxCollider>();
            return go.AddComponent<AR15HandleSightFlipper>();
        }
        AR15HandleSightFlipper near = Switch(1.5f, 8), far = Switch(5f, 8), otherLayer = Switch(1f, 0);
        Play();
        Engine.Step(0.05f);
        // After the first step the cursor is locked.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Input.PressKey(KeyCode.Mouse0);
        Engine.Step(0.05f);
        Assert.True(near.m_isLargeAperture);
        Assert.False(far.m_isLargeAperture || otherLayer.m_isLargeAperture);

        // Holding forward for 1 s moves the body 5 along z while it stays at ground height.
        Input.SetAxis("Vertical", 1f);
        Run(1f);
        Assert.Equal(5f, player.transform.position.z, 1);
        Assert.Equal(0f, player.transform.position.y);
        Input.SetAxis("Vertical", 0f);
        // One jump step rises by the launch speed for a 1.5 jump under 9.81 gravity, times 0.05 s:
        // sqrt(29.43) is about 5.42, giving about 0.271.
        Input.PressButton("Jump");
        Engine.Step(0.05f);
        Assert.Equal(Mathf.Sqrt(1.5f * 2f * 9.81f) * 0.05f, player.transform.position.y, 3);

        // 45 on Mouse X turns the body to a yaw of 90 degrees. -100 on Mouse Y is expected to
        // leave the camera pivot, not the body, pitched at 80 degrees.
        Input.SetAxis("Mouse X", 45f);
        Input.SetAxis("Mouse Y", -100f);
        Engine.Step(0.05f);
        Assert.Equal(90f, player.transform.localEulerAngles.y, 2);
        Assert.Equal(80f, player.cameraPivot.localEulerAngles.x, 2);

        // The selected gizmo is one green wire sphere with the reach radius, 1.
        player.gameObject.SendMessage("OnDrawGizmosSelected");
        var sphere = Assert.Single(Gizmos.WireSpheres);
        Assert.Equal(1f, sphere.radius);
        Assert.Equal(Color.green, sphere.color);
    }
}
