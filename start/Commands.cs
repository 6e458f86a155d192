/*
 * Turns text lines into simulated player input and scene actions, and writes every reply to the
 * TextWriter it was given. Run splits a line into words and switches on the first word. Its when
 * guards reject wrong word counts and unparsable numbers, so such lines fall to default and print
 * Usage. Commands that press something set the input, run Engine.Frame the given number of times,
 * then release it. join and leave add and remove simulated remote players, kept in joined so that
 * Players can find their avatars. show prints the screen and match state as text lines.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using RemotePlayer = Photon.Realtime.Player;

namespace Com.Velderio.SimpleHostile.Start
{
    // One command a line: what the player's hands and eyes do (see Usage).
    public class Commands
    {
        public const string Usage =
            "commands: frames N | key K [N] | mouse B N | axis NAME V | click OBJECT METHOD | join A|B | leave | show";

        private readonly TextWriter output;
        /// <summary>
        /// Remote players added by join, oldest first. Leave takes from the end, and Players finds
        /// each one's avatar through the view ID stored in its NickName.
        /// </summary>
        private readonly List<RemotePlayer> joined = new List<RemotePlayer>();

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>
        /// Both Frames and the caller's read loop check this, so a quit during a long frame run
        /// ends that run and then the reading of input.
        /// </summary>
        public bool Quit => Application.isQuitting;

        public void Run(string line)
        {
            if (line == null) return;
            line = line.Trim();
            // Blank lines and lines starting with # do nothing, so command scripts can carry
            // comments.
            if (line.Length == 0 || line.StartsWith("#")) return;
            // A null separator array splits on any whitespace and RemoveEmptyEntries drops the
            // gaps, so "key  W   3" gives the three words key, W and 3.
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (w[0].ToLowerInvariant())
                {
                    // When a guard fails the case does not match, so "frames x" or a bare "frames"
                    // reaches default; the command word is matched without regard to case.
                    case "frames" when w.Length == 2 && int.TryParse(w[1], out int n):
                        Frames(n);
                        break;
                    case "key" when (w.Length == 2 || w.Length == 3) && TryKey(w[1], out KeyCode key):
                        int kn = 1;
                        // Without a count the key is held for 1 frame. A count that does not parse
                        // jumps to default before the key is pressed, so no key is left down.
                        if (w.Length == 3 && !int.TryParse(w[2], out kn)) goto default;
                        Input.SetKey(key, true);
                        Frames(kn);
                        Input.SetKey(key, false);
                        break;
                    // "mouse 0 30" holds button 0 for 30 frames and releases it after the last
                    // one; ChargeSystem reads button 0 as its charge button.
                    case "mouse" when w.Length == 3 && int.TryParse(w[1], out int b) && int.TryParse(w[2], out int mn):
                        Input.SetMouseButton(b, true);
                        Frames(mn);
                        Input.SetMouseButton(b, false);
                        break;
                    // The value is the last word, parsed with the invariant culture so a dot is
                    // the decimal mark in any locale. The words before it form the axis name, so
                    // "axis Mouse X 0.5" sets "Mouse X" to 0.5.
                    case "axis" when w.Length >= 3 && float.TryParse(w[w.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float v):
                        Input.SetAxis(string.Join(" ", w, 1, w.Length - 2), v);
                        break;
                    case "click" when w.Length >= 3:
                        // The last word is the method and everything between it and the command
                        // word is the object name, so "click Pause TogglePause" works and names
                        // with spaces do too.
                        Click(string.Join(" ", w, 1, w.Length - 2), w[w.Length - 1]);
                        break;
                    // Only a single letter A or B, in either case, is accepted; anything else
                    // falls to default.
                    case "join" when w.Length == 2 && (w[1] == "A" || w[1] == "B" || w[1] == "a" || w[1] == "b"):
                        Join(w[1].ToUpperInvariant() == "A");
                        break;
                    case "leave" when w.Length == 1:
                        Leave();
                        break;
                    case "show" when w.Length == 1:
                        Show();
                        break;
                    default:
                        output.WriteLine("unknown command '" + line + "'; " + Usage);
                        break;
                }
            }
            catch (Exception e)
            {
                // A failing command is reported with its line, and the read loop goes on with the
                // next line instead of stopping.
                output.WriteLine("error in '" + line + "': " + e.GetType().Name + ": " + e.Message);
            }
        }

        private void Frames(int n)
        {
            // A count of zero or less runs no frames.
            for (int i = 0; i < n && !Quit; i++) Engine.Frame();
        }

        private static bool TryKey(string name, out KeyCode key)
        {
            // A bare comma is mapped by hand. Matching is case-insensitive, so "w" works. Numeric
            // names are refused because Enum.TryParse accepts any number, so "key 5" is rejected
            // while "key Alpha5" works.
            if (name == ",") { key = KeyCode.Comma; return true; }
            return Enum.TryParse(name, true, out key) && !int.TryParse(name, out _);
        }

        private void Click(string objectName, string method)
        {
            // GameObject.Find returns only active objects, and SendMessage calls the named method
            // on every script of the object it finds.
            var go = GameObject.Find(objectName);
            if (go == null)
            {
                output.WriteLine("click: no active object \"" + objectName + "\"");
                return;
            }
            go.SendMessage(method);
        }

        // Another player joins a team: its avatar, then what its client would send us.
        private void Join(bool teamA)
        {
            var manager = Object.FindObjectOfType<Manager>();
            var mv2 = manager != null ? manager.GetComponent<ManagerV2>() : null;
            // A join needs the Manager object with both Manager and ManagerV2 on it and a current
            // Photon room; otherwise nothing is created.
            if (manager == null || mv2 == null || PhotonNetwork.CurrentRoom == null)
            {
                output.WriteLine("join: not in a match");
                return;
            }
            string team = teamA ? "A" : "B";
            int count = teamA ? manager.NoOfTeamAPlayer : manager.NoOfTeamBPlayer;
            int[] roster = teamA ? mv2.TeamAPlayers : mv2.TeamBPlayers;
            // The first zero in the roster is the free slot. With TeamAPlayers {14, 0, 0}, the
            // slot is 1 and the newcomer stands at TeamASpawnPoints[1].
            int slot = Array.IndexOf(roster, 0);
            // A team counts as full when its player count reaches the length of its name array, or
            // when no zero slot is left. With the three-element arrays Scenes builds, a fourth
            // join to one team is refused.
            if (count >= (teamA ? manager.TeamAPlayersNames : manager.TeamBPlayersNames).Length || slot < 0)
            {
                output.WriteLine("join: Team " + team + " is Full");
                return;
            }
            // It starts where the game would put it: its team's start position for the roster slot it takes.
            Transform at = (teamA ? mv2.TeamASpawnPoints : mv2.TeamBSpawnPoints)[slot];

            var player = PhotonNetwork.AddRemotePlayer();
            // The avatar comes from the PlayerA or PlayerB Resources prefab and is made for the
            // new remote player, not for us.
            var avatar = PhotonNetwork.InstantiateFor(player, teamA ? "PlayerA" : "PlayerB", at.position, at.rotation);
            if (avatar == null)
            {
                output.WriteLine("join: the avatar could not be made");
                // The remote player is removed again so that the room keeps no player without an
                // avatar; it was not yet added to joined.
                PhotonNetwork.RemoveRemotePlayer(player);
                return;
            }
            joined.Add(player);
            int id = avatar.GetComponent<PhotonView>().ViewID;
            var ball = Object.FindObjectOfType<GameBall>();
            // With no ball in the scene, 0 goes into the stream in place of the ball's view ID.
            int ballId = ball != null ? ball.GetComponent<PhotonView>().ViewID : 0;

            // Its Player stream, in Player.OnPhotonSerializeView's order.
            var stream = new PhotonStream(false, new object[] { 0, teamA, !teamA, "Player" + player.ActorNumber, false, ballId, id });
            // A reading stream fed to the avatar's Player sets its fields as if they had come from
            // that player's client.
            avatar.GetComponent<Player>().OnPhotonSerializeView(stream, new PhotonMessageInfo(player, avatar.GetComponent<PhotonView>()));
            // Its Player.Update sets its NickName to its view ID.
            player.NickName = id.ToString();

            var view = manager.GetComponent<PhotonView>();
            // Sent to the master in this order: Add, then AskMasterToIncrease with 1 for team A or
            // 2 for team B, then SettupTeamMaster with the team letter and the avatar's view ID.
            view.RPC("Add", RpcTarget.MasterClient);
            view.RPC("AskMasterToIncrease", RpcTarget.MasterClient, teamA ? 1 : 2);
            view.RPC("SettupTeamMaster", RpcTarget.MasterClient, team, id);
            output.WriteLine("joined: player " + id + " (actor " + player.ActorNumber + ") team " + team);
        }

        private void Leave()
        {
            if (joined.Count == 0)
            {
                output.WriteLine("leave: no other player in the room");
                return;
            }
            // The newest joined player leaves first, so repeated leaves undo joins in reverse
            // order.
            var player = joined[joined.Count - 1];
            joined.RemoveAt(joined.Count - 1);
            PhotonNetwork.RemoveRemotePlayer(player);
            output.WriteLine("left: player " + player.NickName + " (actor " + player.ActorNumber + ")");
        }

        // ---------- show: what the screen shows ----------

        private void Show()
        {
            var o = output;
            // The root that exists tells the scenes apart: MainMenu means the menu, Manager means
            // the match, and neither is printed as loading.
            bool menu = GameObject.Find("MainMenu") != null;
            var managerObj = GameObject.Find("Manager");
            string scene = menu ? "menu" : managerObj != null ? "match" : "loading";
            var room = PhotonNetwork.CurrentRoom;
            o.WriteLine("time " + F(Time.time) + " scene " + scene
                + (room != null ? " room players " + room.PlayerCount + (PhotonNetwork.IsMasterClient ? " (we are master)" : "") : " no room"));
            o.WriteLine("cursor " + Cursor.lockState + (Cursor.visible ? " visible" : " hidden")
                + " paused " + Pause.paused + (AudioListener.pause ? " audio muted" : ""));
            // Everything below needs the match's Manager, so on the menu only the time and cursor
            // lines are printed.
            if (managerObj == null) return;

            // A path lookup finds PauseMenu only while it is active, and Pause.TogglePause
            // activates it only while paused.
            if (GameObject.Find("Pause/PauseMenu") != null) o.WriteLine("pause menu shown");
            var choose = GameObject.Find("TeamChooseScreen");
            if (choose != null)
            {
                var full = choose.GetComponent<TeamChooseScript>()?.ShowTeamFull;
                // The team-full text is added in quotes only when it is not empty.
                o.WriteLine("team choice screen" + (full != null && full.text != "" ? " \"" + full.text + "\"" : ""));
            }

            var hud = GameObject.Find("HUD");
            if (hud == null) o.WriteLine("HUD hidden");
            else ShowUi(hud.transform, "HUD");

            var manager = managerObj.GetComponent<Manager>();
            var mv2 = managerObj.GetComponent<ManagerV2>();
            o.WriteLine("score A " + mv2.TeamAScore + " B " + mv2.TeamBScore + " (win at " + mv2.WinScore + ")"
                + " started " + mv2.GameStarted + " spawned " + mv2.CountOfPlayersSpawnedIn + "/" + mv2.RequiredPlayersToStart);
            o.WriteLine("team A " + manager.NoOfTeamAPlayer + " [" + Ids(mv2.TeamAPlayers) + "] team B " + manager.NoOfTeamBPlayer + " [" + Ids(mv2.TeamBPlayers) + "]");
            // The vignette line needs both a volume and a Vignette in its profile; BuildMatch adds
            // one.
            if (mv2.GlobalPostProcess != null && mv2.GlobalPostProcess.profile.TryGet(out Vignette vig))
                o.WriteLine("vignette " + F(vig.intensity.value) + " " + C(vig.color.value));

            foreach (var p in Players(mv2)) ShowPlayer(p);

            var ball = Object.FindObjectOfType<GameBall>();
            if (ball == null) o.WriteLine("ball none");
            else
            {
                var body = ball.GetComponent<Rigidbody>();
                var col = ball.GetComponent<Collider>();
                // speed is the length of the rigidbody's velocity. collider reads off while it is
                // disabled, as after ConnectBall or during a throw's reset delay.
                o.WriteLine("ball " + ball.GetComponent<PhotonView>().ViewID + " pos " + V(ball.transform.position)
                    + " Attached " + ball.Attached + " ConnectPlayerViewID " + ball.ConnectPlayerViewID
                    + " KinematicActive " + ball.KinematicActive + " speed " + F(body.velocity.magnitude)
                    + " collider " + (col != null && col.enabled ? "on" : "off"));
            }
            // Beacons are listed only while they are active in the hierarchy, and BuildMatch
            // leaves both inactive at first.
            if (mv2.BBeacon != null && mv2.BBeacon.activeInHierarchy) o.WriteLine("ball beacon at " + V(mv2.BBeacon.transform.position));
            if (mv2.PlayerBeacon != null && mv2.PlayerBeacon.activeInHierarchy)
                o.WriteLine("player beacon at " + V(mv2.PlayerBeacon.transform.position) + " " + mv2.PlayerBeacon.GetComponent<MeshRenderer>().material?.name);
            var goal = Object.FindObjectOfType<CentralGoal>();
            if (goal != null) o.WriteLine("goal at " + V(goal.transform.position) + (goal.enabled ? "" : " (off)"));
            foreach (var sound in Object.FindObjectsOfType<SoundMakerWW>())
            {
                var src = sound.GetComponent<AudioSource>();
                o.WriteLine("sound " + src.clip?.name + " volume " + F(src.volume) + " pitch " + F(src.pitch) + (src.isPlaying ? " playing" : ""));
            }
            // Unity names instantiated copies with a (Clone) suffix, so this matches each copy
            // made from the PushingVFX prefab.
            foreach (var vfx in Object.FindObjectsOfType<Transform>().Where(t => t.name == "PushingVFX(Clone)")) o.WriteLine("effect PushingVFX at " + V(vfx.position));
        }

        // Active texts, enabled images (colour, sprite, place when moved), sliders.
        private void ShowUi(Transform t, string path)
        {
            var go = t.gameObject;
            // An inactive object hides its whole subtree, so the walk does not go into it.
            if (!go.activeInHierarchy) return;
            var text = go.GetComponent<Text>();
            if (text != null && text.enabled && text.text != "") output.WriteLine("text " + path + " \"" + text.text + "\"");
            var image = go.GetComponent<Image>();
            // Images under AirDashSlider are left out because the slider line already reports its
            // fill colour.
            if (image != null && image.enabled && !(path.Contains("/AirDashSlider/")))
            {
                string s = "image " + path + " " + C(image.color);
                if (image.sprite != null) s += " sprite " + image.sprite.name;
                // Place and scale are added only when they differ from the defaults: a non-zero
                // position, or an x scale other than 1.
                if (t.position != Vector3.zero) s += " at " + V2(t.position);
                if (t.localScale != Vector3.one) s += " scale " + F(t.localScale.x);
                output.WriteLine(s);
            }
            var slider = go.GetComponent<Slider>();
            if (slider != null && slider.enabled)
            {
                // The slider's first child is taken as its fill; in the built HUD that is the Fill
                // image under AirDashSlider.
                var fill = go.transform.childCount > 0 ? go.transform.GetChild(0).GetComponent<Image>() : null;
                output.WriteLine("slider " + path + " " + F(slider.value) + (fill != null ? " fill " + C(fill.color) : ""));
            }
            // Children are visited depth-first with their names appended, giving paths such as
            // HUD/AirDashUI/AirDashSlider/Fill.
            foreach (Transform c in t) ShowUi(c, path + "/" + c.gameObject.name);
        }

        private IEnumerable<Player> Players(ManagerV2 mv2)
        {
            // seen drops repeats, so a player that is both local and in a roster prints once. The
            // order is the local player, team A, team B, then any joined player not met before.
            var seen = new HashSet<Player>();
            var all = new List<Player>();
            void Take(Player p) { if (p != null && seen.Add(p)) all.Add(p); }
            if (mv2.LocalPlayer != null) Take(mv2.LocalPlayer.GetComponent<Player>());
            foreach (int id in (mv2.TeamAPlayers ?? new int[0]).Concat(mv2.TeamBPlayers ?? new int[0]))
            {
                var v = PhotonView.Find(id);
                if (v != null) Take(v.GetComponent<Player>());
            }
            foreach (var r in joined)
            {
                // Join stores the avatar's view ID in NickName; a NickName that is not a number is
                // looked up as 0.
                var v = PhotonView.Find(int.TryParse(r.NickName, out int id) ? id : 0);
                if (v != null) Take(v.GetComponent<Player>());
            }
            return all;
        }

        private void ShowPlayer(Player p)
        {
            var view = p.GetComponent<PhotonView>();
            string team = p.TeamA ? "A" : p.TeamB ? "B" : "-";
            string s = "player " + view.ViewID + (view.IsMine ? " (us)" : "") + " team " + team
                + " pos " + V(p.transform.position) + " yaw " + F(p.transform.eulerAngles.y)
                + " ball " + p.BallAttached;
            if (view.IsMine)
            {
                var cam = p.normalCam;
                float pitch = cam.transform.localEulerAngles.x;
                // localEulerAngles.x runs from 0 to 360, so 350 becomes -10. Negating it makes
                // looking up positive, so that case prints 10.
                if (pitch > 180) pitch -= 360;
                var charge = p.GetComponent<ChargeSystem>();
                var body = p.GetComponent<Rigidbody>();
                s += " pitch " + F(-pitch) + " fov " + F(cam.fieldOfView) + " weapon " + V(p.weaponParent.localPosition) + " speed " + F(p.speed)
                    + " velocity " + V(body.velocity) + " grounded " + p.grounded
                    + " charging " + charge.IsCharging + " meter " + F(charge.ChargeTimer) + " level " + charge.AmountOfWallCanBeBroken_Current
                    + (p.IsInParabola ? " in-parabola" : "") + (p.AirDashParticleEffect.activeSelf ? " dash-effect" : "")
                    + (p.cameraParent.transform.localPosition != Scenes.CameraHeight ? " camera-shaking" : "");
            }
            else
            {
                // For other players' avatars the line shows the name tag's text, colour and
                // facing, and the body material.
                var tag = p.playerUsername;
                s += " tag \"" + tag.text + "\" " + C(tag.color) + " facing " + F(tag.transform.eulerAngles.y)
                    + " material " + p.PlayerMatInput.material?.name + (p.IsInParabola ? " in-parabola" : "");
            }
            output.WriteLine(s);
        }

        private static string Ids(int[] a) => a == null ? "" : string.Join(",", a);
        /// <summary>
        /// Two decimals with the invariant culture give a dot in any locale: 3 prints as 3.00 and
        /// 0.126 as 0.13.
        /// </summary>
        private static string F(float f) => f.ToString("0.00", CultureInfo.InvariantCulture);
        private static string V(Vector3 v) => "(" + F(v.x) + "," + F(v.y) + "," + F(v.z) + ")";
        /// <summary>
        /// V2 drops z and is used for the positions of UI images.
        /// </summary>
        private static string V2(Vector3 v) => "(" + F(v.x) + "," + F(v.y) + ")";
        private static string C(Color c) => "rgba(" + F(c.r) + "," + F(c.g) + "," + F(c.b) + "," + F(c.a) + ")";
    }
}
