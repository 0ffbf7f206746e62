/*
 * The start: one night in the office, with the host's part done in code as a scene would. It
 * builds the office under an inactive root, wires the public fields, activates it, flips the menu
 * switch, then closes the door and turns the light and the cameras on by flipping their flippers,
 * and steps the stand-in engine until 6 AM while the scripts log what happens.
 */
using System;
using FistVR;
using FNAFModeScripts;
using UnityEngine;

static class Program
{
    /// <summary>
    /// Default parent for Obj. It is created at the start of Main, before any Obj call, because Obj
    /// dereferences it whenever no parent is given.
    /// </summary>
    static GameObject root;

    /// <summary>
    /// Every object made here hangs under a parent, so it shares that parent's active state. The x
    /// argument sets only the local x offset, which lets two poses of one part sit apart.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0f)
    {
        var go = new GameObject(name);
        go.transform.SetParent((parent ?? root).transform);
        go.transform.localPosition = new Vector3(x, 0f, 0f);
        return go;
    }

    // A switch handle with its two poses, as the switches read them.
    static Transform Handle(GameObject owner, out GameObject start, out GameObject end)
    {
        // The start pose sits at local x 0 and the end pose at x 1, so the two poses differ. The
        // returned handle begins at the start pose.
        start = Obj("HandleStart", owner);
        end = Obj("HandleEnd", owner, 1f);
        return Obj("Handle", owner).transform;
    }

    static void Main()
    {
        Engine.Reset();
        root = new GameObject("Office");
        // While the root is inactive, its scripts get no Awake or OnEnable, so every field set
        // below is in place before any of them runs. Activation comes just before the first step.
        root.SetActive(false);

        var clock = Obj("NightClock").AddComponent<FNAFNightClock>();
        clock.realSecondsPerHour = 3f;

        var power = Obj("PowerManager").AddComponent<FNAFPowerManager>();
        power.nightClock = clock;

        var door = Obj("Door").AddComponent<FNAFDoor>();
        door.powerManager = power;
        door.doorLights.Add(Obj("DoorLight", door.gameObject).AddComponent<Light>());
        var part = new FNAFDoor.DoorAnimatedPart { target = Obj("DoorPanel", door.gameObject).transform, duration = 0.5f };
        // The up pose sits at x 0 and the down pose at x 2 under the door, so the panel has two
        // distinct ends to move between.
        part.startPrefab = Obj("DoorUp", door.gameObject);
        part.endPrefab = Obj("DoorDown", door.gameObject, 2f);
        door.doorParts.Add(part);

        var doorSwitch = Obj("DoorSwitch").AddComponent<FNAFDoorSwitch>();
        // The flipper is kept in a local because the host changes it directly later, as a player's
        // hand on the switch would.
        var doorFlipper = doorSwitch.gameObject.AddComponent<AR15HandleSightFlipper>();
        doorSwitch.door = door;
        doorSwitch.switchHandle = Handle(doorSwitch.gameObject, out doorSwitch.handleStartPrefab, out doorSwitch.handleEndPrefab);

        var lightSwitch = Obj("LightSwitch").AddComponent<FNAFLightSwitch>();
        lightSwitch.flipSwitch = lightSwitch.gameObject.AddComponent<AR15HandleSightFlipper>();
        lightSwitch.lightObject = Obj("HallLight", lightSwitch.gameObject);

        var cameras = Obj("CameraManager").AddComponent<FNAFCameraManager>();
        cameras.blackScreen = Obj("BlackScreen", cameras.gameObject);
        cameras.cameraViews.Add(Obj("HallView", cameras.gameObject));
        cameras.cameras.Add(Obj("HallCamera", cameras.gameObject));
        var offSwitch = Obj("CameraOffSwitch").AddComponent<FNAFCameraOffSwitch>();
        var offFlipper = offSwitch.gameObject.AddComponent<AR15HandleSightFlipper>();
        offSwitch.cameraManager = cameras;
        offSwitch.switchHandle = Handle(offSwitch.gameObject, out offSwitch.handleStartPrefab, out offSwitch.handleEndPrefab);
        var cameraButton = Obj("CameraButton").AddComponent<FNAFCameraButton>();
        var buttonFlipper = cameraButton.gameObject.AddComponent<AR15HandleSightFlipper>();
        cameraButton.cameraManager = cameras;
        power.powerConsumers.AddRange(new MonoBehaviour[] { door, lightSwitch, cameras });

        var ai = Obj("Animatronic").AddComponent<FNAFAnimatronicAI>();
        // Disabled now. The only reference kept for enabling it again is the night starter's list
        // below, so it stays idle until that starter runs.
        ai.enabled = false;
        var stage = Obj("Stage", ai.gameObject).AddComponent<FNAFWaypoint>();
        var hall = Obj("Hall", ai.gameObject).AddComponent<FNAFWaypoint>();
        var doorNode = Obj("AtDoor", ai.gameObject).AddComponent<FNAFWaypoint>();
        var attack = Obj("Attack", ai.gameObject).AddComponent<FNAFWaypoint>();
        // The waypoints form one chain, Stage to Hall to AtDoor to Attack, and each has a single
        // next point.
        stage.nextPoints = new[] { new NextPointData { nextPoint = hall } };
        hall.nextPoints = new[] { new NextPointData { nextPoint = doorNode } };
        doorNode.nextPoints = new[] { new NextPointData { nextPoint = attack } };
        // The door node is tied to the door's GameObject and gets Hall as its only fail return
        // point.
        doorNode.isDoorNode = true;
        doorNode.doorToCheck = door.gameObject;
        doorNode.failReturnPoints = new[] { hall };
        attack.isAttackNode = true;
        attack.attackPrefabToEnable = Obj("Jumpscare");
        // The jumpscare object starts hidden; the attack node holds it as the object to enable.
        attack.attackPrefabToEnable.SetActive(false);

        var night = Obj("NightStart");
        // Inactive, so its starter script does not awake yet. The menu button's prefabsToEnable
        // list is what brings it in.
        night.SetActive(false);
        var starter = night.AddComponent<NightStartOnAwake>();
        starter.nightClock = clock;
        starter.aiScriptsToEnable = new[] { ai };

        var menu = Obj("MenuButton").AddComponent<MenuButton>();
        menu.flipSwitch = menu.gameObject.AddComponent<AR15HandleSightFlipper>();
        menu.prefabsToEnable = new[] { night };

        // Set by the clock's event and read by the stepping loop below so that the loop can stop
        // early.
        bool completed = false;
        clock.OnNightCompleted += () => completed = true;
        clock.OnHourChanged += hour => Console.WriteLine($"--- {hour} AM, power {power.currentPower:F1}% ---");
        // Turning the root on wakes every script wired above; the step that follows runs their
        // Start.
        root.SetActive(true);
        Engine.Step(0.1f);

        Console.WriteLine("--- flip the menu switch ---");
        // The host changes only the flipper's field, as a hand moving the switch would, and the
        // next step lets the scripts see the change.
        menu.flipSwitch.m_isLargeAperture = !menu.flipSwitch.m_isLargeAperture;
        Engine.Step(0.1f);
        Console.WriteLine("--- close the door, light on, cameras on ---");
        // The door flipper is set to true outright and the camera off switch's flipper to false,
        // while the light and camera button flippers are toggled from their current value.
        doorFlipper.m_isLargeAperture = true;
        lightSwitch.flipSwitch.m_isLargeAperture = !lightSwitch.flipSwitch.m_isLargeAperture;
        offFlipper.m_isLargeAperture = false;
        buttonFlipper.m_isLargeAperture = !buttonFlipper.m_isLargeAperture;
        // At most 10,000 steps of 0.1 s, which is 1,000 simulated seconds. The loop stops as soon
        // as the night-completed event has fired.
        for (int i = 0; i < 10000 && !completed; i++) Engine.Step(0.1f);
        Console.WriteLine($"--- night {(completed ? "completed" : "not completed")}: door {door.currentState}, power {power.currentPower:F1}% ---");
    }
}
