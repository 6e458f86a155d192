/*
 * Lets tests drive a freshly booted game through text commands and read the scene back. Each Game
 * boots the scenes and sends lines to a Commands object that writes into Out, and the helpers
 * chain those lines into turning, walking and scoring. The static accessors search the live scene
 * on each read. Test parallelization is off for the assembly, so tests run one at a time.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Com.Velderio.SimpleHostile;
using Com.Velderio.SimpleHostile.Start;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // A fresh menu driven by the start program's commands, and what the tests read from the scene.
    public class Game
    {
        public readonly StringWriter Out = new StringWriter();
        public readonly Commands C;

        public Game() { Scenes.Boot(); C = new Commands(Out); }

        public static Game Match(string team = "A") =>
            new Game().Do("click MainMenu CreateMatch", "frames 3", "click Manager JoinTeam" + team, "frames 20");

        public Game Do(params string[] lines)
        {
            foreach (var l in lines) C.Run(l);
            // Out keeps all output since construction, so one earlier error fails every later Do
            // on this Game.
            Xunit.Assert.DoesNotMatch("error in|unknown command", Out.ToString());
            return this;
        }

        public bool Until(Func<bool> done, int max, string step = "frames 1")
        {
            // done is checked again after the loop, so a condition met on the last step still
            // returns true; with max 0 it is only checked.
            for (int i = 0; i < max && !done(); i++) C.Run(step);
            return done();
        }

        // Mouse X turns the body 6 degrees a frame at axis 1.
        public Game Turn(float deg)
        {
            // n is the frame count at full speed, rounded up: -30 gives n = 5 at axis -1, and 72
            // gives n = 12 at axis 1.
            int n = (int)Math.Ceiling(Math.Abs(deg) / 6);
            return Do("axis Mouse X " + (deg / 6 / n).ToString(CultureInfo.InvariantCulture), "frames " + n, "axis Mouse X 0");
        }

        public bool Walk(float v, Func<bool> done, int max)
        {
            Do("axis Vertical " + v.ToString(CultureInfo.InvariantCulture));
            bool ok = Until(done, max);
            // The axis is released even when the wait times out.
            Do("axis Vertical 0");
            return ok;
        }

        // From the spawn (-12, 1, 3) into the goal with the ball.
        public void ScoreGoal()
        {
            Do("key W 100", "frames 10");
            Turn(-30);
            Walk(1, () => Mv2.TeamAScore > 0, 300);
        }

        public static ManagerV2 Mv2 => Object.FindObjectOfType<ManagerV2>();
        public static Manager Mgr => Object.FindObjectOfType<Manager>();
        public static Player Me => Mv2.LocalPlayer.GetComponent<Player>();
        public static int MyId => Me.photonView.ViewID;
        public static ChargeSystem Charge => Me.GetComponent<ChargeSystem>();
        public static GameBall Ball => Object.FindObjectOfType<GameBall>();
        public static Player Avatar(int id) => PhotonView.Find(id).GetComponent<Player>();
        public static string Text(string path) => GameObject.Find("HUD/" + path).GetComponent<Text>().text;
        public static Image Img(string path) => GameObject.Find("HUD/" + path).GetComponent<Image>();
        public static float Yaw => Me.transform.eulerAngles.y;
        /// <summary>
        /// True only if some sound maker's source holds a clip of that name and is playing.
        /// </summary>
        public static bool Sound(string clip) =>
            Object.FindObjectsOfType<SoundMakerWW>().Any(s => s.GetComponent<AudioSource>().clip.name == clip && s.GetComponent<AudioSource>().isPlaying);
        /// <summary>
        /// Horizontal distance ignoring height; e.g. (3, 9, 4) to the origin gives 5.
        /// </summary>
        public static float Flat(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;
    }
}
