/*
 * Builds the menu and match scenes and the Resources prefabs in code, then starts the game on the
 * menu. Boot resets the engine and the game's static flags and registers BuildMenu and BuildMatch
 * as build indexes 0 and 1. It then stores the prefabs, loads scene 0 and runs one frame. Each
 * scene builder creates its roots through Root and fills in component fields. Only afterwards does
 * it activate every root still in its list. The static positions and layers are shared with the
 * prefabs and with Commands, which compares camera positions against CameraHeight.
 */
using System;
using System.Collections.Generic;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Com.Velderio.SimpleHostile.Start
{
    // The two scenes and the Resources prefabs, built as the Unity editor would have them.
    // Layout of the match (floor 40 x 40, top at y = 0, goal at the centre):
    //   lobby spawns x = -12 facing the ball spawn (-6, 1, 0); team A starts z = -10, team B z = +10;
    //   dummy (-6, 1, -3.5), between the lobby and team A's second start; "ManCWalls" wall x = -18;
    //   "SCheckG" zone (-14, 1, -12).
    public static class Scenes
    {
        /// <summary>
        /// The Floor is put on this layer, and the player's ground mask is built from it.
        /// </summary>
        public const int GroundLayer = 8;
        /// <summary>
        /// The player's root, standing collider, model and body all use this layer.
        /// </summary>
        public const int PlayerLayer = 10;
        /// <summary>
        /// Commands compares the Cameras object's local position with this value to detect a camera
        /// shake.
        /// </summary>
        public static readonly Vector3 CameraHeight = new Vector3(0, 0.6f, 0);   // the cameras' place in the player

        public static readonly Vector3 GoalPos = new Vector3(0, 0, 0);
        /// <summary>
        /// The lobby spawns turn toward this point, and ManagerV2 gets the BallSpawn object placed
        /// here.
        /// </summary>
        public static readonly Vector3 BallSpawnPos = new Vector3(-6, 1, 0);
        public static readonly Vector3 DummyPos = new Vector3(-6, 1, -3.5f);
        public static readonly Vector3 WallPos = new Vector3(-18, 2, 0);
        public static readonly Vector3 ZonePos = new Vector3(-14, 1, -12);

        public static void Boot()
        {
            Engine.Reset();
            // The game's own statics, as a fresh start of the player has them.
            Look.cursorLocked = true;
            Pause.paused = false;
            SceneManager.AddScene(0, BuildMenu);
            SceneManager.AddScene(1, BuildMatch);
            // Prefabs go into Resources before any scene loads, since BuildMatch loads PlayerA,
            // PlayerB, GameBall and SoundMakerWW from there.
            BuildPrefabs();
            SceneManager.LoadScene(0);
            // So the menu has run a frame before Program reads the first command.
            Engine.Frame();
        }

        // ---------- helpers ----------

        // A scene root: built inactive so that Awake/OnEnable run once its fields are set (as on scene load).
        static GameObject Root(List<GameObject> roots, string name, Vector3 pos, params Type[] comps)
        {
            var go = new GameObject(name, comps);
            go.SetActive(false);
            go.transform.position = pos;
            // Builders activate only the roots in this list at the end, so a root taken out of it
            // stays inactive.
            roots.Add(go);
            return go;
        }

        static GameObject Child(GameObject parent, string name, Vector3 localPos, params Type[] comps)
        {
            var go = new GameObject(name, comps);
            // Passing false keeps the child's local values, so localPos is measured from the
            // parent.
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPos;
            return go;
        }

        /// <summary>
        /// UI children are made with a RectTransform at the parent's origin.
        /// </summary>
        static GameObject Ui(GameObject parent, string name) => Child(parent, name, Vector3.zero, typeof(RectTransform));

        static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

        static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false)
        {
            var b = go.AddComponent<BoxCollider>();
            b.size = size;
            b.isTrigger = trigger;
            return b;
        }

        static Text AddText(GameObject go, string text)
        {
            var t = go.AddComponent<Text>();
            t.text = text;
            return t;
        }

        static Image AddImage(GameObject go, Color color, bool enabled = true)
        {
            var i = go.AddComponent<Image>();
            i.color = color;
            i.enabled = enabled;
            return i;
        }

        static Sprite MakeSprite(string name) => new Sprite(name);
        static AudioClip Clip(string name) => new AudioClip(name);

        // ---------- menu (build index 0) ----------

        static void BuildMenu()
        {
            var roots = new List<GameObject>();
            var menu = Root(roots, "MainMenu", Vector3.zero, typeof(RectTransform));
            var launcher = Add<Launcher>(menu);
            // MainMenu is given the Launcher on the same object.
            Add<MainMenu>(menu).launcher = launcher;
            // Activation comes after wiring, so Launcher's Awake then turns on scene syncing and
            // connects.
            foreach (var r in roots) r.SetActive(true);
        }

        // ---------- match (build index 1) ----------

        static void BuildMatch()
        {
            var roots = new List<GameObject>();

            // Floor on the ground layer, top at y = 0.
            var floor = Root(roots, "Floor", new Vector3(0, -0.5f, 0));
            floor.layer = GroundLayer;
            floor.tag = "ground";
            Box(floor, new Vector3(40, 1, 40));

            // Set-up camera, looking over the field until our player spawns.
            var setupCam = Root(roots, "SettupCamera", new Vector3(0, 15, -25));
            setupCam.tag = "MainCamera";
            Add<Camera>(setupCam);
            Add<AudioListener>(setupCam);
            // From (0, 15, -25), LookAt tilts the camera down toward the goal at the origin.
            setupCam.transform.LookAt(GoalPos);

            // The central goal: a trigger box.
            var goal = Root(roots, "CentralGoal", GoalPos);
            var goalBox = Box(goal, new Vector3(4, 3, 4), true);
            // The centre is raised by 1.5 so the 3-high box spans y = 0 to 3 over the goal instead
            // of sitting half below the floor.
            goalBox.center = new Vector3(0, 1.5f, 0);
            Add<CentralGoal>(goal);

            // A breakable-type wall, a lock-on dummy and a goal-zone penalty trigger.
            var wall = Root(roots, "ManCWalls", WallPos);
            wall.tag = "ManCWalls";
            // A 1 x 4 x 8 box centred at y = 2 reaches from the floor to y = 4 and across z = -4
            // to 4.
            Box(wall, new Vector3(1, 4, 8));
            Add<OnWall>(wall).WallTypeOnWall = 0;

            var dummy = Root(roots, "Dummy", DummyPos);
            dummy.tag = "Dummy";
            // Centred at y = 1, the 2-high box stands on the floor and reaches y = 2.
            Box(dummy, new Vector3(1, 2, 1));
            Add<PhotonView>(dummy).ViewID = 2;   // scene view 2: Look sends the view ID of what it locks on to

            var zone = Root(roots, "SCheckG", ZonePos);
            zone.tag = "SCheckG";
            // A 3 x 2 x 3 trigger centred at y = 1 covers the floor up to y = 2.
            Box(zone, new Vector3(3, 2, 3), true);

            // Spawn points: the lobby spawns (Manager) face the ball spawn; team starts face the goal.
            var spawns = Root(roots, "SpawnPoints", Vector3.zero);
            var lobby = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // Lobby spawns sit at z = -3, 0 and 3 on x = -12.
                var p = Child(spawns, "Spawn" + i, new Vector3(-12, 1, -3 + 3 * i));
                // The target keeps y = 1, the spawns' own height, so they turn only about the
                // vertical axis toward the ball spawn.
                p.transform.LookAt(new Vector3(BallSpawnPos.x, 1, BallSpawnPos.z));
                lobby[i] = p.transform;
            }
            var startsA = new Transform[3];
            var startsB = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // Team starts sit 4 apart at x = -4, 0 and 4. Yaw 0 faces +z and yaw 180 faces -z,
                // so from z = -10 and z = +10 both look toward the centre.
                startsA[i] = Child(spawns, "TeamA" + i, new Vector3(-4 + 4 * i, 1, -10)).transform;
                startsA[i].rotation = Quaternion.Euler(0, 0, 0);
                startsB[i] = Child(spawns, "TeamB" + i, new Vector3(-4 + 4 * i, 1, 10)).transform;
                startsB[i].rotation = Quaternion.Euler(0, 180, 0);
            }
            var ballSpawn = Root(roots, "BallSpawn", BallSpawnPos);

            // Beacons over a loose ball and over another ball carrier.
            var matA = new Material("TeamABeaconMat");
            var matB = new Material("TeamBBeaconMat");
            var bBeacon = Root(roots, "BBeacon", new Vector3(0, 7, 0));
            Add<MeshRenderer>(bBeacon);
            var pBeacon = Root(roots, "PlayerBeacon", new Vector3(0, 8.6f, 0));
            Add<MeshRenderer>(pBeacon).material = matA;
            // Once out of roots, the beacons are never reached by the closing SetActive loop.
            roots.Remove(bBeacon);   // they stay hidden until ManagerV2 shows them
            roots.Remove(pBeacon);

            // Post-processing volume with a vignette.
            var volumeObj = Root(roots, "GlobalPostProcess", Vector3.zero);
            var volume = Add<Volume>(volumeObj);
            volume.profile = new VolumeProfile();
            // Commands finds this Vignette with profile.TryGet and prints its intensity and
            // colour.
            volume.profile.Add<Vignette>();

            BuildHud(roots);

            // Team choice screen.
            var choose = Root(roots, "TeamChooseScreen", Vector3.zero, typeof(RectTransform));
            var fullText = AddText(Ui(choose, "ShowTeamFull"), "");
            Add<TeamChooseScript>(choose).ShowTeamFull = fullText;

            // Pause with its (hidden) pause menu as first child.
            var pause = Root(roots, "Pause", Vector3.zero, typeof(RectTransform));
            Ui(pause, "PauseMenu").SetActive(false);
            Add<Pause>(pause);

            Add<RenderPos>(Root(roots, "RenderPos", Vector3.zero));

            // The manager: scene view 1 observing Manager and ManagerV2.
            var managerObj = Root(roots, "Manager", Vector3.zero);
            var view = Add<PhotonView>(managerObj);
            view.ViewID = 1;
            var manager = Add<Manager>(managerObj);
            var mv2 = Add<ManagerV2>(managerObj);
            // Manager and ManagerV2 are the components this view serializes, and Commands sends
            // its join RPCs through this same view.
            view.ObservedComponents = new List<Component> { manager, mv2 };

            manager.player_prefabA = Resources.Load<GameObject>("PlayerA");
            manager.player_prefabB = Resources.Load<GameObject>("PlayerB");
            // The lobby points go to Manager, while the team start points go to ManagerV2.
            manager.spawn_points = lobby;
            manager.extra = "";
            manager.mv2 = mv2;
            manager.Goal = goal;
            manager.SettupCamera = setupCam;
            // Their length of 3 is the team size Commands checks before a join.
            manager.TeamAPlayersNames = new int[3];
            manager.TeamBPlayersNames = new int[3];

            mv2.GameBall = Resources.Load<GameObject>("GameBall");
            mv2.SoundMakerWW = Resources.Load<GameObject>("SoundMakerWW");
            mv2.NarutoRun = Clip("NarutoRun");
            mv2.BallSpawn = ballSpawn;
            mv2.TeamASpawnPoints = startsA;
            mv2.TeamBSpawnPoints = startsB;
            mv2.WinScore = 3;
            mv2.RequiredPlayersToStart = 2;
            // Rosters start as all zeros, and Commands treats a zero as a free slot.
            mv2.TeamAPlayers = new int[3];
            mv2.TeamBPlayers = new int[3];
            mv2.TeamAWinImage = MakeSprite("TeamAWin");
            mv2.TeamBWinImage = MakeSprite("TeamBWin");
            mv2.TeamAScoredSprite = MakeSprite("TeamAScored");
            mv2.TeamBScoredSprite = MakeSprite("TeamBScored");
            mv2.BBeacon = bBeacon;
            mv2.PlayerBeacon = pBeacon;
            mv2.TeamABeaconMat = matA;
            mv2.TeamBBeaconMat = matB;
            mv2.GlobalPostProcess = volume;
            mv2.GoalRandomMap = false;
            mv2.PassingAllowed = true;

            // Activating last means every reference set above is in place when the roots come
            // alive.
            foreach (var r in roots) r.SetActive(true);
        }

        static void BuildHud(List<GameObject> roots)
        {
            var hud = Root(roots, "HUD", Vector3.zero, typeof(RectTransform));
            var clear = new Color(1, 1, 1, 1);

            var gameplay = Ui(hud, "GameplayStuff");
            AddImage(Ui(gameplay, "WinImage"), clear);
            AddText(Ui(gameplay, "GameInfo"), "");
            AddText(Ui(gameplay, "Timer"), "");

            var scores = Ui(hud, "ScoreRegionTop");
            AddText(Ui(scores, "Score_TeamA"), "0");
            AddText(Ui(scores, "Score_TeamB"), "0");

            AddImage(Ui(hud, "IndicatorArrow"), clear);
            // BlackScreen starts as fully transparent black.
            AddImage(Ui(hud, "BlackScreen"), new Color(0, 0, 0, 0));
            // Images created disabled are skipped by Commands' HUD walk until they are enabled.
            AddImage(Ui(hud, "LockedOnUi"), clear, false);
            AddImage(Ui(hud, "TeamMateUI"), Color.green, false);
            AddImage(Ui(hud, "TeamMateUI (1)"), Color.green, false);
            AddImage(Ui(hud, "TeamMateUI (2)"), Color.green, false);
            AddImage(Ui(hud, "Targetted"), Color.red, false);

            var username = Ui(hud, "Username");
            AddText(Ui(username, "UserName"), "");
            AddImage(Ui(username, "TMCOLOR"), clear);

            AddImage(Ui(hud, "OffScreenIndicator"), clear);

            var border = Ui(hud, "Timers Border");
            var buff = Ui(border, "BuffBox");
            AddText(Ui(buff, "BuffName"), "");
            AddText(Ui(buff, "BuffTime"), "");

            AddImage(Ui(hud, "BallORNot"), clear, false);

            // Air-dash meter: a slider with its fill image.
            var airDash = Ui(hud, "AirDashUI");
            var sliderObj = Ui(airDash, "AirDashSlider");
            var slider = Add<Slider>(sliderObj);
            // The meter starts full, and AirDashUI only adds to it while it is below 1.
            slider.value = 1;
            // Fill is the slider's first and only child; Commands takes it as the fill, and
            // AirDashUI flashes it.
            var fill = AddImage(Ui(sliderObj, "Fill"), new Color(0.4f, 1, 1, 1));
            var ui = Add<AirDashUI>(airDash);
            ui.AirDashSlider = slider;
            ui.Fill = fill;
        }

        // ---------- prefabs (Resources) ----------

        static void BuildPrefabs()
        {
            var vfx = new GameObject("PushingVFX");
            vfx.SetActive(false);
            Add<AudioSource>(vfx);
            Resources.Add(vfx);

            var sound = new GameObject("SoundMakerWW");
            sound.SetActive(false);
            Add<AudioSource>(sound);
            // 0..5: sound 3 = air dash, 4 = refused dash, 5 = charge hit.
            Add<SoundMakerWW>(sound).ListedSounds = new[]
            {
                Clip("Sound0_Step"), Clip("Sound1_Pass"), Clip("Sound2_Goal"),
                Clip("Sound3_AirDash"), Clip("Sound4_Nope"), Clip("Sound5_ChargeHit"),
            };
            Resources.Add(sound);

            Resources.Add(BuildBall());
            Resources.Add(BuildPlayer("PlayerA", vfx));
            Resources.Add(BuildPlayer("PlayerB", vfx));
        }

        static GameObject BuildBall()
        {
            var ball = new GameObject("GameBall");
            ball.SetActive(false);
            ball.tag = "GameBall";
            var body = Add<Rigidbody>(ball);
            body.mass = 1;
            body.drag = 1;   // a thrown ball comes to rest on the floor
            // This radius-0.3 sphere is the collider that GameBall enables and disables.
            Add<SphereCollider>(ball).radius = 0.3f;
            var trail = Add<TrailRenderer>(ball);
            var view = Add<PhotonView>(ball);
            var gb = Add<GameBall>(ball);
            gb.BallTrail = trail;
            // Observing GameBall syncs its Attached, KinematicActive and ConnectPlayerViewID
            // through this view.
            view.ObservedComponents = new List<Component> { gb };
            return ball;
        }

        // The player: root at the capsule's centre, 2 high, so it stands on the floor at y = 1.
        static GameObject BuildPlayer(string name, GameObject vfx)
        {
            var root = new GameObject(name);
            root.SetActive(false);
            root.tag = "Player";
            root.layer = PlayerLayer;

            var body = Add<Rigidbody>(root);
            body.mass = 10;
            body.drag = 1;

            // The charge sound on the root: ChargeSystem.OnMeChargeSound and the Sound RPC's AudioSource.
            var chargeSound = Add<AudioSource>(root);
            chargeSound.clip = Clip("ChargeLoop");
            // The sound is already looping, and ChargeSystem.Start sets loop only on a sound that
            // is not playing.
            chargeSound.loop = true;

            var standing = Child(root, "StandingCollider", Vector3.zero);
            standing.layer = PlayerLayer;
            var capsule = Add<CapsuleCollider>(standing);
            capsule.radius = 0.5f;
            capsule.height = 2;
            capsule.material = new PhysicMaterial();

            // Cameras sits at CameraHeight, 0.6 above the root, and carries CameraShake, so a
            // shake moves both cameras together.
            var cameras = Child(root, "Cameras", CameraHeight);
            Add<CameraShake>(cameras);
            var normalCam = Add<Camera>(Child(cameras, "NormalCam", Vector3.zero));
            normalCam.fieldOfView = 60;
            var weaponCam = Add<Camera>(Child(cameras, "WeaponCam", Vector3.zero));
            weaponCam.fieldOfView = 60;

            var weapon = Child(root, "Weapon", new Vector3(0, 0.6f, 0));
            // GroundDetector at -0.95 is 0.05 above the capsule's bottom at -1. With the root at y
            // = 1 it sits at y = 0.05, just above the floor.
            var feet = Child(root, "GroundDetector", new Vector3(0, -0.95f, 0));

            var model = Child(root, "PlayerModel", new Vector3(0, -0.95f, 0));
            model.layer = PlayerLayer;
            var anim = Add<Animator>(model);
            var skin = Child(model, "Body", Vector3.zero);
            skin.layer = PlayerLayer;
            var matInput = Add<SkinnedMeshRenderer>(skin);

            // The name tag sits 0.4 above the capsule's top at 1.
            var tagObj = Child(root, "NameTag", new Vector3(0, 1.4f, 0), typeof(RectTransform));
            var nameTag = Add<TextMeshPro>(tagObj);

            var dash = Child(root, "AirDashParticleEffect", new Vector3(0, -1, 0));
            var soundLoc = Child(root, "SoundLocation", Vector3.zero);

            var view = Add<PhotonView>(root);
            var player = Add<Player>(root);
            var look = Add<Look>(root);
            var charge = Add<ChargeSystem>(root);
            Add<WallCreaterDestroyer>(root);
            // Only Player is observed, and it is the component whose stream Commands' Join feeds.
            view.ObservedComponents = new List<Component> { player };

            var matA = new Material("Mat_TeamA");
            var matB = new Material("Mat_TeamB");
            // PlayerA gets Mat_TeamA and PlayerB gets Mat_TeamB; Commands prints this as the body
            // material for other players.
            matInput.material = name == "PlayerA" ? matA : matB;

            // Movement: steady walk about 3 units/s (mass 10, drag 1); air dash lifts about 5 units.
            player.speed = 300;
            player.BAttachedSpeed = 200;
            player.jumpForce = 300;
            player.AAndDReduction = 0.8f;
            player.sprintModifier = 1;
            player.AirDashResetTime = 3;
            player.distanceOfTravel = 8;
            player.WeirdSpeed = 1;
            player.hieghtOfParabalo = 3;
            player.PushingVFX = vfx;
            // 1 << GroundLayer is 256, a mask that selects only the Floor's layer.
            player.ground = 1 << GroundLayer;
            player.normalCam = normalCam;
            player.weaponCam = weaponCam;
            player.cameraParent = cameras;
            player.weaponParent = weapon.transform;
            player.groundDetector = feet.transform;
            player.standingCollider = standing;
            player.playerUsername = nameTag;
            player.mesh = model;
            player.PlayerModel = model;
            player.Mat_TeamA = matA;
            player.Mat_TeamB = matB;
            player.PlayerMatInput = matInput;
            player.TeamAColor = MakeSprite("TeamAColor");
            player.TeamBColor = MakeSprite("TeamBColor");
            player.SoundLocation = soundLoc;
            player.AirDashParticleEffect = dash;
            player.PlayerPhysicsMat = capsule.material;
            player.anim = anim;
            player.rig = body;

            look.player = root.transform;
            look.normalCam = normalCam.transform;
            look.weaponCam = weaponCam.transform;
            look.weapon = weapon.transform;
            look.xSensitivity = 300;
            look.ySensitivity = 300;
            look.maxAngle = 60;

            // The root's looping AudioSource becomes ChargeSystem's charge sound.
            charge.OnMeChargeSound = chargeSound;
            return root;
        }
    }
}
