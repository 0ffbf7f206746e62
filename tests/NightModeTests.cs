/*
 * Night mode core: menu, night start, clock, power, door, light, cameras, fan,
 * animatronic AI and scene restart, each built as a scene joins them.
 */
using System.Linq;
using FistVR;
using FNAFModeScripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class NightModeTests : SceneTest
{
    /// <summary>
    /// Toggles the sight flipper's aperture flag, which these tests treat as a physical switch.
    /// Each flip is followed by Engine.Step or Run before its effect is checked.
    /// </summary>
    static void Flip(AR15HandleSightFlipper f) => f.m_isLargeAperture = !f.m_isLargeAperture;

    static AR15HandleSightFlipper Flipper(Component c) => c.gameObject.AddComponent<AR15HandleSightFlipper>();

    static AudioSource Audio(Component c) => c.gameObject.AddComponent<AudioSource>();

    /// <summary>
    /// Links a new power manager to a new clock and hands the clock back. Power only drains once
    /// that clock has been started (see PowerDrainsMovesBarsAndBlacksOutOnce).
    /// </summary>
    FNAFPowerManager Power(out FNAFNightClock clock)
    {
        clock = Add<FNAFNightClock>();
        var power = Add<FNAFPowerManager>();
        power.nightClock = clock;
        return power;
    }

    /// <summary>
    /// Play and one 0.05 s step come before StartClock, so the night begins on a scene that has
    /// already run an update.
    /// </summary>
    void StartNight(FNAFNightClock clock)
    {
        Play();
        Engine.Step(0.05f);
        clock.StartClock();
    }

    /// <summary>
    /// Two views and two camera objects whose indexes line up, with a 0.2 s black screen between
    /// switches. Waits of 0.3 s or more outlast it.
    /// </summary>
    FNAFCameraManager Cameras(out GameObject[] views, out GameObject[] cameras)
    {
        var cams = Add<FNAFCameraManager>();
        cams.blackScreen = Obj("Black");
        views = new[] { Obj("View0"), Obj("View1") };
        cameras = new[] { Obj("Cam0"), Obj("Cam1") };
        cams.cameraViews.AddRange(views);
        cams.cameras.AddRange(cameras);
        cams.switchBlackTime = 0.2f;
        return cams;
    }

    /// <summary>
    /// Forces power to zero, then runs 0.1 s so the blackout reaches every power-dependent
    /// component.
    /// </summary>
    static void Blackout(FNAFPowerManager power)
    {
        power.debugForceZeroPower = true;
        Run(0.1f);
    }

    [Fact]
    public void MenuButtonFlipSwapsObjectsAndPlaysItsSound()
    {
        var menu = Add<MenuButton>();
        menu.flipSwitch = Flipper(menu);
        menu.audioSource = Audio(menu);
        menu.triggerSound = Clip("click");
        var shown = Obj("Shown");
        shown.SetActive(false);
        var hidden = Obj("Hidden");
        menu.prefabsToEnable = new[] { shown };
        menu.prefabsToDisable = new[] { hidden };
        // Play and one step with no flip must leave "Shown" inactive. Only the flip toggles the
        // objects and plays one trigger sound.
        Play();
        Engine.Step(0.05f);
        Assert.False(shown.activeSelf);

        Flip(menu.flipSwitch);
        Engine.Step(0.05f);
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
        Assert.Equal(new[] { menu.triggerSound }, menu.audioSource.OneShots);

        // debugTrigger fires the same action without a flip, so a second one-shot is queued.
        menu.debugTrigger = true;
        Engine.Step(0.05f);
        Assert.Equal(2, menu.audioSource.OneShots.Count);
    }

    [Fact]
    public void NightStartOnActivationStartsClockTogglesToysPropsAndAi()
    {
        var clock = Add<FNAFNightClock>();
        var toy = Obj("Toy");
        toy.SetActive(false);
        var prop = Obj("Prop");
        var sleeper = Add<FNAFAnimatronicAI>("Sleeper");
        sleeper.enabled = false;
        var waker = Add<FNAFAnimatronicAI>("Waker");
        // Each AI object gets one child waypoint named "Stage".
        Obj("Stage", sleeper.gameObject).AddComponent<FNAFWaypoint>();
        Obj("Stage", waker.gameObject).AddComponent<FNAFWaypoint>();
        var night = Obj("Night");
        night.SetActive(false);
        // The NightStartOnAwake sits on an inactive object, so nothing happens until the object is
        // activated. The assertions then expect the clock running and the toy shown. They also
        // expect the prop hidden, the disabled AI enabled and the enabled AI disabled, straight
        // after SetActive(true) without a step.
        var start = night.AddComponent<NightStartOnAwake>();
        start.nightClock = clock;
        start.toyPrefabsToEnable = new[] { toy };
        start.propPrefabsToDisable = new[] { prop };
        start.aiScriptsToEnable = new[] { sleeper };
        start.aiScriptsToDisable = new[] { waker };
        Play();
        Engine.Step(0.05f);
        Assert.False(clock.IsRunning());

        night.SetActive(true);
        Assert.True(clock.IsRunning());
        Assert.True(toy.activeSelf);
        Assert.False(prop.activeSelf);
        Assert.True(sleeper.enabled);
        Assert.False(waker.enabled);
    }

    [Fact]
    public void ClockAdvancesHoursAndCompletesTheNight()
    {
        var clock = Add<FNAFNightClock>();
        clock.realSecondsPerHour = 1f;
        var shown = Obj("Win");
        shown.SetActive(false);
        var hidden = Obj("Office");
        clock.prefabsToEnableAtEnd = new[] { shown };
        clock.prefabsToDisableAtEnd = new[] { hidden };
        var ai = Add<FNAFAnimatronicAI>();
        // Equal minimum and maximum roll times make the AI roll every 0.1 s. The two waypoints
        // form a loop, so it could keep moving indefinitely.
        ai.minRollTime = ai.maxRollTime = 0.1f;
        var stage = Obj("Stage", ai.gameObject).AddComponent<FNAFWaypoint>();
        var hall = Obj("Hall", ai.gameObject).AddComponent<FNAFWaypoint>();
        stage.nextPoints = new[] { new NextPointData { nextPoint = hall } };
        hall.nextPoints = new[] { new NextPointData { nextPoint = stage } };
        var hours = new System.Collections.Generic.List<int>();
        int completed = 0;
        clock.OnHourChanged += hours.Add;
        clock.OnNightCompleted += () => completed++;
        StartNight(clock);

        // At 1 real second per hour, 6 s must raise OnHourChanged for hours 1 to 6 and
        // OnNightCompleted exactly once. The clock then stops, and the end-of-night objects are
        // toggled.
        Run(6f);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, hours);
        Assert.Equal(1, completed);
        Assert.False(clock.IsRunning());
        Assert.True(shown.activeSelf);
        Assert.False(hidden.activeSelf);
        // After the night ends, a further second must leave the AI's pose and the hour (6)
        // unchanged.
        bool atStage = stage.gameObject.activeSelf;
        Run(1f);
        Assert.Equal(atStage, stage.gameObject.activeSelf);
        Assert.Equal(6, clock.currentHour);
    }

    [Fact]
    public void ClockWrapsFromTwelveAndPausesAndResets()
    {
        var clock = Add<FNAFNightClock>();
        clock.realSecondsPerHour = 1f;
        clock.startHour = 11;
        clock.endHour = 2;
        var hours = new System.Collections.Generic.List<int>();
        clock.OnHourChanged += hours.Add;
        StartNight(clock);
        // Starting at 11 with one second per hour, 2 s give hour 12 and then 1. The hour after 12
        // wraps to 1, not 13.
        Run(2f);
        Assert.Equal(new[] { 12, 1 }, hours);

        // While paused, 2 s pass without any hour change. After StartClock, one more second
        // reaches endHour 2, and the clock stops itself.
        clock.PauseClock();
        Run(2f);
        Assert.Equal(1, clock.currentHour);
        clock.StartClock();
        Run(1f);
        Assert.Equal(new[] { 12, 1, 2 }, hours);
        Assert.False(clock.IsRunning());

        // ResetClock returns to startHour 11 and leaves the clock stopped.
        clock.ResetClock();
        Assert.Equal(11, clock.currentHour);
        Assert.False(clock.IsRunning());
    }

    [Fact]
    public void PowerDrainsMovesBarsAndBlacksOutOnce()
    {
        var power = Power(out var clock);
        // The power starts full at 2 units. The power bar lies between Full at x 0 and Empty at x
        // -10, and the usage bar between UsageHigh at y 5 and UsageLow at y 0.
        power.maxPower = power.currentPower = 2f;
        power.powerBarTarget = Obj("Bar").transform;
        power.powerStartPrefab = Obj("Full");
        power.powerEndPrefab = Obj("Empty", x: -10f);
        power.usageBarTarget = Obj("Usage").transform;
        power.usageStartPrefab = Obj("UsageHigh", y: 5f);
        power.usageEndPrefab = Obj("UsageLow");
        power.blackoutAudioSource = Audio(power);
        power.blackoutSound = Clip("blackout");
        var dark = Obj("Dark");
        dark.SetActive(false);
        var lit = Obj("Lit");
        power.enableOnBlackout = new[] { dark };
        power.disableOnBlackout = new[] { lit };
        var door = Add<FNAFDoor>();
        // A null entry with weight 50 sits in the consumer list beside the door, which has weight
        // 10.
        power.powerConsumers.AddRange(new MonoBehaviour[] { null, door });
        power.consumerWeights.AddRange(new[] { 50f, 10f });
        int depleted = 0;
        power.OnPowerDepleted += () => depleted++;
        Play();
        Engine.Step(0.05f);
        // The door is closed, yet 0.5 s without the clock must leave the power at 2.
        door.CloseDoor();
        Run(0.5f);
        Assert.Equal(2f, power.currentPower);

        // One second of running the clock uses half the 2 units. The power bar then sits halfway
        // from x 0 to x -10, at -5, with 2 decimals tolerance.
        clock.StartClock();
        Run(1f);
        Assert.Equal(1f, power.currentPower, 2);
        Assert.Equal(-5f, power.powerBarTarget.localPosition.x, 2);
        Assert.Equal(0.5f, power.usageBarTarget.localPosition.y, 2);
        Assert.False(power.IsPowerOut());

        // Two more seconds empty the power. OnPowerDepleted fires once, and the blackout objects
        // flip. A single blackout one-shot plays, and the bar reaches x -10.
        Run(2f);
        Assert.True(power.IsPowerOut());
        Assert.Equal(1, depleted);
        Assert.True(dark.activeSelf);
        Assert.False(lit.activeSelf);
        Assert.Equal(new[] { power.blackoutSound }, power.blackoutAudioSource.OneShots);
        Assert.Equal(-10f, power.powerBarTarget.localPosition.x, 2);

        // debugForceFullPower restores the 2 units within one step. A second blackout raises
        // OnPowerDepleted again, so the event fires once per depletion, not once per manager.
        power.debugForceFullPower = true;
        Engine.Step(0.05f);
        Assert.False(power.IsPowerOut());
        Assert.Equal(2f, power.currentPower, 1);
        Blackout(power);
        Assert.Equal(0f, power.currentPower);
        Assert.Equal(2, depleted);
    }

    [Fact]
    public void DoorSwitchClosesAndOpensTheDoor()
    {
        var power = Power(out var clock);
        var door = Add<FNAFDoor>();
        door.powerManager = power;
        door.audioSource = Audio(door);
        door.closeSound = Clip("close");
        door.openSound = Clip("open");
        var lamp = Obj("Lamp").AddComponent<Light>();
        door.doorLights.Add(lamp);
        // The panel moves from "Up" at y 0 to "Down" at y -2 over 0.2 s, so each 0.5 s Run below
        // gives it time to finish.
        var part = new FNAFDoor.DoorAnimatedPart { target = Obj("Panel").transform, startPrefab = Obj("Up"), endPrefab = Obj("Down", y: -2f), duration = 0.2f };
        door.doorParts.Add(part);
        power.powerConsumers.Add(door);
        var doorSwitch = Add<FNAFDoorSwitch>();
        doorSwitch.door = door;
        var flipper = Flipper(doorSwitch);
        int closed = 0, opened = 0;
        door.OnDoorClosedEvent += () => closed++;
        door.OnDoorOpenedEvent += () => opened++;
        StartNight(clock);
        // The door light is green while open, checked right after the night starts.
        Assert.Equal(Color.green, lamp.color);

        // The first flip must close the door, move the panel to y -2, turn the light red and play
        // only the close sound. It must also draw power below 100 and raise the closed event once.
        Flip(flipper);
        Run(0.5f);
        Assert.Equal(FNAFDoor.DoorState.Closed, door.currentState);
        Assert.Equal(-2f, part.target.localPosition.y, 3);
        Assert.Equal(Color.red, lamp.color);
        Assert.Equal(new[] { door.closeSound }, door.audioSource.OneShots);
        Assert.True(power.currentPower < 100f);
        Assert.Equal(1, closed);

        // The second flip reopens the door. The next 0.5 s then checks that an open door draws no
        // power.
        Flip(flipper);
        Run(0.5f);
        Assert.Equal(FNAFDoor.DoorState.Open, door.currentState);
        Assert.Equal(0f, part.target.localPosition.y, 3);
        Assert.Equal(Color.green, lamp.color);
        Assert.Equal(1, opened);
        float drawn = power.currentPower;
        Run(0.5f);
        Assert.Equal(drawn, power.currentPower);

        // debugForceClose closes the door within one step, without a flip.
        doorSwitch.debugForceClose = true;
        Engine.Step(0.05f);
        Assert.True(door.IsDoorClosed());
    }

    [Fact]
    public void DoorOpensAndCannotCloseAtPowerOutOrWhenBroken()
    {
        var power = Power(out var clock);
        var broken = Add<FNAFDoor>();
        var door = Add<FNAFDoor>();
        door.powerManager = power;
        StartNight(clock);
        // The broken door has no power manager. Breaking a closed door opens it, and TryCloseDoor
        // then refuses.
        broken.CloseDoor();
        broken.ForceDoorBroken();
        broken.TryCloseDoor();
        Assert.Equal(FNAFDoor.DoorState.Open, broken.currentState);

        // A working door closes through TryCloseDoor. The blackout forces it open, and it refuses
        // to close again without power.
        door.TryCloseDoor();
        Assert.True(door.IsDoorClosed());
        Blackout(power);
        Assert.Equal(FNAFDoor.DoorState.Open, door.currentState);
        door.TryCloseDoor();
        Assert.Equal(FNAFDoor.DoorState.Open, door.currentState);
    }

    [Fact]
    public void LightSwitchTogglesFlickersAndDiesAtPowerOut()
    {
        var power = Power(out var clock);
        var light = Add<FNAFLightSwitch>();
        var flipper = light.flipSwitch = Flipper(light);
        light.lightObject = Obj("Bulb");
        light.audioSource = Audio(light);
        light.lightOnSound = Clip("on");
        light.lightOffSound = Clip("off");
        // A flicker chance of 0 keeps the switch deterministic. The bulb starts off at the start
        // of the night.
        light.flickerChance = 0f;
        StartNight(clock);
        Assert.False(light.lightObject.activeSelf);

        Flip(flipper);
        Engine.Step(0.05f);
        Assert.True(light.lightObject.activeSelf);
        Assert.True(light.IsConsumingPower());
        Assert.Equal(light.lightOnSound, light.audioSource.OneShots.Last());
        Flip(flipper);
        Engine.Step(0.05f);
        Assert.False(light.lightObject.activeSelf);
        Assert.Equal(light.lightOffSound, light.audioSource.OneShots.Last());

        // With a flicker chance of 1, switching on leaves the bulb object inactive while isOn is
        // already true. Once the chance is 0 again, 0.2 s bring the bulb back.
        Flip(flipper);
        light.flickerChance = 1f;
        Engine.Step(0.05f);
        Assert.False(light.lightObject.activeSelf);
        Assert.True(light.isOn);
        light.flickerChance = 0f;
        Run(0.2f);
        Assert.True(light.lightObject.activeSelf);

        // The blackout turns the bulb off and disables the flipper component. A later flip then
        // neither lights the bulb nor draws power.
        Blackout(power);
        Assert.False(light.lightObject.activeSelf);
        Assert.False(flipper.enabled);
        Flip(flipper);
        Run(0.1f);
        Assert.False(light.lightObject.activeSelf);
        Assert.False(light.IsConsumingPower());
    }

    [Fact]
    public void LightFlickerUnderWayAtPowerOutLeavesTheBulbOff()
    {
        var power = Power(out var clock);
        var light = Add<FNAFLightSwitch>();
        var flipper = light.flipSwitch = Flipper(light);
        light.lightObject = Obj("Bulb");
        light.flickerChance = 1f;
        StartNight(clock);
        // Because the chance is 1, the switch-on starts a flicker with the bulb dark. The blackout
        // during that flicker must keep it dark afterwards.
        Flip(flipper);
        Engine.Step(0.05f);
        Assert.False(light.lightObject.activeSelf);

        Blackout(power);
        Run(0.2f);
        Assert.False(light.lightObject.activeSelf);
    }

    [Fact]
    public void CameraSystemSwitchesViewsDrawsPowerAndBlacksOut()
    {
        var power = Power(out var clock);
        var cams = Cameras(out var views, out var cameras);
        power.powerConsumers.Add(cams);
        var off = Add<FNAFCameraOffSwitch>();
        off.cameraManager = cams;
        off.switchHandle = Obj("Handle").transform;
        off.handleStartPrefab = Obj("HandleUp");
        off.handleEndPrefab = Obj("HandleDown");
        var offFlipper = Flipper(off);
        var button = Add<FNAFCameraButton>();
        button.cameraManager = cams;
        button.cameraIndex = 1;
        var buttonFlipper = Flipper(button);
        StartNight(clock);
        // Cameras start off behind the black screen. The first flip of the off switch turns them
        // on, and after the 0.2 s black time camera 0 and its view are shown.
        Assert.True(cams.blackScreen.activeSelf);

        Flip(offFlipper);
        Run(0.5f);
        Assert.False(cams.blackScreen.activeSelf);
        Assert.True(views[0].activeSelf && cameras[0].activeSelf);
        Assert.True(cams.IsConsumingPower());
        Assert.True(power.currentPower < 100f);

        // The button for index 1 shows the black screen at once with no view active. After 0.3 s,
        // only view 1 and camera 1 are active.
        Flip(buttonFlipper);
        Engine.Step(0.05f);
        Assert.True(cams.blackScreen.activeSelf);
        Assert.False(views[0].activeSelf || views[1].activeSelf);
        Run(0.3f);
        Assert.Equal(new[] { false, true }, views.Select(v => v.activeSelf));
        Assert.Equal(new[] { false, true }, cameras.Select(c => c.activeSelf));
        Assert.False(cams.blackScreen.activeSelf);

        // Turning the cameras off stops their power draw. A camera button pressed while they are
        // off must not bring a view back.
        Flip(offFlipper);
        Run(0.5f);
        Assert.True(cams.cameraOff && cams.blackScreen.activeSelf);
        Assert.False(cams.IsConsumingPower());
        Flip(buttonFlipper);
        Run(0.5f);
        Assert.False(views[1].activeSelf);

        // After a blackout the system is power-locked. The off switch can then no longer show any
        // view.
        Blackout(power);
        Flip(offFlipper);
        Run(0.5f);
        Assert.True(cams.powerLocked && cams.blackScreen.activeSelf);
        Assert.False(views[0].activeSelf);
    }

    [Fact]
    public void CamerasTurnedOffOrBlackedOutDuringTheBlackTimeStayDark()
    {
        var power = Power(out var clock);
        var cams = Cameras(out var views, out var cameras);
        StartNight(clock);
        // Turning the cameras off inside the 0.2 s black time must stop the pending switch-on from
        // showing camera 0 when the time ends.
        cams.TurnOnCamera();
        cams.TurnOffCamera();
        Run(0.3f);
        Assert.True(cams.blackScreen.activeSelf);
        Assert.False(views[0].activeSelf || cameras[0].activeSelf);

        cams.TurnOnCamera();
        Run(0.3f);
        // A blackout during the black time of a switch to camera 1 must likewise keep camera 1 and
        // its view hidden.
        cams.SwitchToCamera(1);
        Blackout(power);
        Run(0.2f);
        Assert.True(cams.powerLocked && cams.blackScreen.activeSelf);
        Assert.False(views[1].activeSelf || cameras[1].activeSelf);
    }

    [Fact]
    public void CameraOffSwitchWithoutAHandleKeepsToggling()
    {
        var cams = Add<FNAFCameraManager>();
        cams.cameraViews.Add(Obj("View0"));
        cams.switchBlackTime = 0f;
        var off = Add<FNAFCameraOffSwitch>();
        off.cameraManager = cams;
        var flipper = Flipper(off);
        Play();
        Engine.Step(0.05f);
        // With no handle and no black time, each flip toggles cameraOff. For i = 1, 2 and 3 it
        // must read false, true, false, because the cameras start off.
        for (int i = 1; i <= 3; i++)
        {
            Flip(flipper);
            Engine.Step(0.05f);
            Assert.Equal(i % 2 == 0, cams.cameraOff);
        }
    }

    [Fact]
    public void DeskFanTurnsWhileOnAndStopsAtPowerOut()
    {
        var power = Power(out var clock);
        var fan = Add<FNAFDeskFan>();
        fan.rotatePart = Obj("Blade").transform;
        fan.fanAudioSource = Audio(fan);
        fan.flipper = Flipper(fan);
        fan.powerManager = power;
        fan.rotationSpeed = 90f;
        StartNight(clock);
        Run(0.5f);
        Assert.False(fan.fanAudioSource.isPlaying);
        Assert.Equal(0f, fan.rotatePart.localEulerAngles.y, 2);

        // Setting the flag directly switches the fan on. At 90°/s, 0.5 s must turn the blade to
        // 45°, within 1 decimal, and start the fan sound.
        fan.flipper.m_isLargeAperture = true;
        Run(0.5f);
        Assert.Equal(45f, fan.rotatePart.localEulerAngles.y, 1);
        Assert.True(fan.fanAudioSource.isPlaying);

        // After the blackout, the sound stops and the blade keeps its angle over the next 0.5 s.
        Blackout(power);
        float angle = fan.rotatePart.localEulerAngles.y;
        Run(0.5f);
        Assert.False(fan.fanAudioSource.isPlaying);
        Assert.Equal(angle, fan.rotatePart.localEulerAngles.y, 2);
    }

    /// <summary>
    /// Creates count waypoints as children of the AI and chains each one to the next. The last
    /// point keeps no next points.
    /// </summary>
    FNAFWaypoint[] Route(FNAFAnimatronicAI ai, int count)
    {
        var points = Enumerable.Range(0, count).Select(i => Obj("Point" + i, ai.gameObject).AddComponent<FNAFWaypoint>()).ToArray();
        for (int i = 0; i + 1 < count; i++) points[i].nextPoints = new[] { new NextPointData { nextPoint = points[i + 1] } };
        return points;
    }

    /// <summary>
    /// The tests read where an animatronic stands from which of its waypoint objects is active.
    /// </summary>
    static bool[] Poses(FNAFWaypoint[] points) => points.Select(p => p.gameObject.activeSelf).ToArray();

    /// <summary>
    /// Equal minimum and maximum roll times give one roll every 0.1 s.
    /// </summary>
    FNAFAnimatronicAI Animatronic()
    {
        var ai = Add<FNAFAnimatronicAI>();
        ai.minRollTime = ai.maxRollTime = 0.1f;
        return ai;
    }

    [Fact]
    public void AnimatronicWalksItsRouteToTheAttack()
    {
        var ai = Animatronic();
        var points = Route(ai, 4);
        var door = Add<FNAFDoor>();
        points[2].isDoorNode = true;
        points[2].doorToCheck = door.gameObject;
        points[1].randomSounds = new[] { Clip("steps") };
        points[3].isAttackNode = true;
        points[3].attackPrefabToEnable = Obj("Jumpscare");
        points[3].attackPrefabToEnable.SetActive(false);
        Play();
        Engine.Step(0.05f);
        // After a single step the AI must already stand at point 1. The only AudioSource in the
        // scene must be playing that point's "steps" clip.
        Assert.Equal(new[] { false, true, false, false }, Poses(points));
        var sound = Object.FindObjectsOfType<AudioSource>().Single();
        Assert.Equal("steps", sound.clip.name);
        Assert.True(sound.isPlaying);

        // The door at point 2 is open, so within a second the AI must pass it and reach attack
        // point 3, whose jumpscare object becomes active.
        Run(1f);
        Assert.Equal(new[] { false, false, false, true }, Poses(points));
        Assert.True(points[3].attackPrefabToEnable.activeSelf);
    }

    [Fact]
    public void AnimatronicIsTurnedBackAtAClosedDoorAndBreaksDoorsMeantToBreak()
    {
        var ai = Animatronic();
        var points = Route(ai, 3);
        var door = Add<FNAFDoor>();
        points[2].isDoorNode = true;
        points[2].doorToCheck = door.gameObject;
        var retreat = Obj("Retreat", ai.gameObject).AddComponent<FNAFWaypoint>();
        points[2].failReturnPoints = new[] { retreat };
        retreat.nextPoints = new[] { new NextPointData { nextPoint = points[2] } };
        Play();
        // With the door closed, the AI is sent from door node 2 to its fail return point. That
        // point's next point is node 2 again.
        door.CloseDoor();
        Engine.Step(0.05f);
        Run(0.2f);
        Assert.True(retreat.gameObject.activeSelf);
        Assert.False(points[2].gameObject.activeSelf);

        // Once breakDoor is set, the next try must reach node 2, leave the door open and keep it
        // from closing again.
        points[2].breakDoor = true;
        Run(0.2f);
        Assert.True(points[2].gameObject.activeSelf);
        Assert.Equal(FNAFDoor.DoorState.Open, door.currentState);
        door.TryCloseDoor();
        Assert.False(door.IsDoorClosed());
    }

    [Fact]
    public void AnimatronicFollowsTheHourWeightsForceMovesAndStops()
    {
        var clock = Add<FNAFNightClock>();
        clock.realSecondsPerHour = 1f;
        var ai = Animatronic();
        // AI_12AM is 0, so during the 12 AM hour (the first second) the AI must stay at point 0.
        ai.AI_12AM = 0;
        var points = Route(ai, 4);
        var never = Obj("Never", ai.gameObject).AddComponent<FNAFWaypoint>();
        points[0].nextPoints = new[] { new NextPointData { nextPoint = never, chance = 0 }, new NextPointData { nextPoint = points[1] } };
        points[1].forceMove = true;
        points[1].forceMoveDelay = 0.5f;
        points[2].forceMove = true;
        points[2].forceMoveDelay = 0.5f;
        StartNight(clock);
        Run(0.8f);
        Assert.True(points[0].gameObject.activeSelf);

        // After 1.1 s the clock has passed 1 AM and the AI stands at point 1. The zero-chance
        // "Never" option is never taken.
        Run(0.3f);
        Assert.True(points[1].gameObject.activeSelf);
        Assert.False(never.gameObject.activeSelf);
        // After DeactivateAI, the forced moves of points 1 and 2, each after 0.5 s, still carry
        // the AI on to point 3.
        ai.DeactivateAI();
        Run(0.6f);
        Assert.True(points[2].gameObject.activeSelf);
        Run(0.6f);
        Assert.True(points[3].gameObject.activeSelf);
        // ForceMoveTo(0) puts the AI back at point 0. ForceMoveTo(1) puts it at point 1, whose
        // forced move then takes it on to point 2 within 0.6 s.
        ai.ForceMoveTo(0);
        Run(1f);
        Assert.Equal(new[] { true, false, false, false }, Poses(points));
        ai.ForceMoveTo(1);
        Run(0.6f);
        Assert.True(points[2].gameObject.activeSelf);
    }

    [Fact]
    public void AnimatronicAtLevelOneMovesOnARollOfOne()
    {
        var ai = Animatronic();
        ai.AI_12AM = 1;
        var points = Route(ai, 2);
        Play();
        // At level 1 the AI gets about 200 rolls in 20 s. The test expects it to have reached the
        // last point.
        Run(20f);
        Assert.Equal(new[] { false, true }, Poses(points));
    }

    [Fact]
    public void RestartReloadsTheActiveSceneAtOnceOrAfterItsDelay()
    {
        int loads = 0;
        // The count rises by 1 only for a reload of "Main" and by 100 for any other scene name, so
        // a wrong name shows in the total.
        SceneManager.sceneLoaded = scene => loads += scene.name == "Main" ? 1 : 100;
        Add<RestartSceneOnAwake>().restartDelay = 0.5f;
        Play();
        // With a 0.5 s delay, nothing reloads after 0.25 s. One reload has happened after 0.75 s.
        Run(0.25f);
        Assert.Equal(0, loads);

        Run(0.5f);
        Assert.Equal(1, loads);
        // A restart component with its default delay, added to a new object after the reload, must
        // reload again within one step.
        new GameObject("Restart").AddComponent<RestartSceneOnAwake>();
        Engine.Step(0.05f);
        Assert.Equal(2, loads);
    }
}
