/*
 * Each fact builds a fresh Game, usually through Match, drives it with key, axis, mouse, frame,
 * join and leave commands, and checks the scene, HUD, physics and network state. Several checks
 * rely on exact frame counts and on the second player made by join, which is looked up by view ID
 * 2001. Some facts call player and ball methods directly to act as messages from other clients.
 */
using Com.Velderio.SimpleHostile;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Game;
using Object = UnityEngine.Object;

namespace Tests
{
    public class JobTests
    {
        /// <summary>
        /// State right after creating or joining: this client is master and alone in the room, the
        /// menu is gone and the team screen is up, with no HUD until a team is chosen.
        /// </summary>
        static void AssertTeamChoice()
        {
            Assert.True(PhotonNetwork.IsMasterClient);
            Assert.Equal(1, PhotonNetwork.CurrentRoom.PlayerCount);
            Assert.Null(GameObject.Find("MainMenu"));
            Assert.NotNull(GameObject.Find("TeamChooseScreen"));
            Assert.Null(GameObject.Find("HUD"));
        }

        /// <summary>
        /// Reads the vignette override from the global post-process profile, returns its intensity
        /// and hands back its colour.
        /// </summary>
        static float Vignette(out Color color)
        {
            Mv2.GlobalPostProcess.profile.TryGet(out Vignette v);
            color = v.color.value;
            return v.intensity.value;
        }

        [Fact]
        public void Menu_StartsUnpausedWithFreeCursor()
        {
            var g = new Game();
            Assert.NotNull(GameObject.Find("MainMenu"));
            // Put pause and the cursor in their in-match state, then reload the menu scene; one
            // frame later the menu must have reset all three.
            Pause.paused = true;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            SceneManager.LoadScene(0);
            g.Do("frames 1");
            Assert.False(Pause.paused);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void CreateMatch_LoadsMatchAsMasterWithTeamChoice()
        {
            new Game().Do("click MainMenu CreateMatch", "frames 3");
            AssertTeamChoice();
        }

        [Fact]
        public void JoinMatch_NoOpenRoom_CreatesOne()
        {
            new Game().Do("click MainMenu JoinMatch", "frames 3");
            AssertTeamChoice();
        }

        [Fact]
        public void Quit_EndsProgram()
        {
            var g = new Game().Do("click MainMenu QuitGame", "frames 5");
            Assert.True(g.C.Quit);
            // The frame counter is expected to stay at 1, so the five frames requested after
            // quitting do not run.
            Assert.Equal(1, Time.frameCount);
        }

        [Fact]
        public void ChooseTeam_SpawnsInTeamColourAndShowsHud()
        {
            Match("B");
            var me = Me;
            // The avatar must sit within 0.05 of one of the manager's spawn points.
            Assert.Contains(Mgr.spawn_points, p => Vector3.Distance(p.position, me.transform.position) < 0.05f);
            Assert.True(me.TeamB);
            Assert.Same(me.Mat_TeamB, me.PlayerMatInput.material);
            Assert.Equal("TeamBColor", Img("Username/TMCOLOR").sprite.name);
            Assert.Null(GameObject.Find("TeamChooseScreen"));
            Assert.Equal(1, Mgr.NoOfTeamBPlayer);
            // Our view ID fills the first team B slot.
            Assert.Equal(MyId, Mv2.TeamBPlayers[0]);
        }

        [Fact]
        public void MatchStart_CountsDownThenPlacesPlayersAndThrowsBall()
        {
            var g = Match();
            Assert.NotNull(Ball);
            g.Do("key I");
            // After I, the info line reports the minimum requirement met with this single player.
            Assert.Equal("Minimum Requirement Fulfilled", Text("GameplayStuff/GameInfo"));
            // The waits are upper bounds: up to 110 frames for the countdown to begin at 5, then
            // up to 260 more for Game Start, when the black screen is fully opaque.
            Assert.True(g.Until(() => Text("GameplayStuff/GameInfo") == "Starting Game In", 110));
            Assert.Equal("5", Text("GameplayStuff/Timer"));
            Assert.True(g.Until(() => Text("GameplayStuff/GameInfo") == "Game Start!", 260));
            Assert.Equal(1f, Img("BlackScreen").color.a, 2);
            Assert.True(g.Until(() => Mv2.ReadyRPCRecieved == 1, 60));
            Assert.True(Mv2.GameStarted);
            // Precision 1 rounds to one decimal, so the avatar must be placed at the first team A
            // spawn; with precision 0 its yaw must round to 22, like 21.8.
            Assert.Equal(0, Vector3.Distance(Mv2.TeamASpawnPoints[0].position, Me.transform.position), 1);
            Assert.Equal(21.8f, Yaw, 0);
            g.Do("frames 30");
            Assert.True(Img("BlackScreen").color.a <= 0);
            // 30 frames later the screen has faded and the ball waits near (0, 3, 0); 100 frames
            // after that it has been thrown faster than 3.
            Assert.Equal(0, Vector3.Distance(new Vector3(0, 3, 0), Ball.transform.position), 1);
            g.Do("frames 100");
            Assert.True(Ball.GetComponent<Rigidbody>().velocity.magnitude > 3);
        }

        [Fact]
        public void MoveAndLook_WalksTurnsPitchesWithinLimit()
        {
            var g = Match();
            var me = Me;
            var start = me.transform.position;
            var fwd = me.transform.forward;
            g.Do("axis Vertical 1");
            // Wait for the weapon to sway sideways as a sign that walking has begun, then walk 60
            // more frames and expect more than 2 units along the first facing.
            Assert.True(g.Until(() => Mathf.Abs(me.weaponParent.localPosition.x) > 0.05f, 50));
            g.Do("frames 60", "axis Vertical 0");
            Assert.True(Vector3.Dot(me.transform.position - start, fwd) > 2);
            Assert.Equal(60, me.normalCam.fieldOfView, 1);
            float yaw = Yaw;
            g.Do("axis Mouse X 1", "frames 10", "axis Mouse X 0");
            // Ten frames at Mouse X 1 add 60 degrees, the 6 per frame that Turn relies on.
            Assert.Equal(yaw + 60, Yaw, 1);
            g.Do("axis Mouse Y 1", "frames 30", "axis Mouse Y 0");
            // localEulerAngles wraps a negative pitch, so -54 reads as 306; 30 frames of Mouse Y 1
            // are expected to end at this bound.
            Assert.Equal(360 - 54, me.normalCam.transform.localEulerAngles.x, 1);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            g.Do("key Escape", "frames 1");
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            Assert.True(Cursor.visible);
            // Escape toggles the lock; three more presses, an odd count, leave it locked and
            // hidden again.
            g.Do("key Escape", "key Escape", "key Escape", "frames 1");
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);
            // Pushed faster than it walks, walking on slows it by drag alone.
            g.Do("axis Vertical 1");
            me.ApplyMovementForce(me.transform.forward, 5000, MyId);
            g.Do("frames 2");
            float v = me.rig.velocity.magnitude;
            g.Do("frames 10", "axis Vertical 0");
            // Speed keeps 0.98 of itself per frame: e.g. 20 becomes about 16.3 after 10 frames,
            // compared to one decimal.
            Assert.Equal(v * System.Math.Pow(0.98, 10), me.rig.velocity.magnitude, 1);
        }

        [Fact]
        public void Pause_ShowsMenuAndFreezesPlayer()
        {
            var g = Match().Do("key Escape");
            Assert.True(Pause.paused);
            Assert.NotNull(GameObject.Find("Pause/PauseMenu"));
            var pos = Me.transform.position;
            float yaw = Yaw;
            g.Do("axis Mouse X 1", "key W 30", "axis Mouse X 0");
            // While paused, neither the mouse nor W may move or turn the avatar, checked to two
            // decimals.
            Assert.Equal(0, Vector3.Distance(pos, Me.transform.position), 2);
            Assert.Equal(yaw, Yaw, 2);
            g.Do("key Escape");
            Assert.False(Pause.paused);
            Assert.Null(GameObject.Find("Pause/PauseMenu"));
        }

        [Fact]
        public void Ball_AttachSlowsAndDarkens_PassThrowsAlongCamera()
        {
            var g = Match();
            // Walking straight from the spawn reaches the ball within 150 frames.
            Assert.True(g.Walk(1, () => Me.BallAttached, 150));
            g.Do("frames 30");
            Assert.True(Ball.Attached);
            Assert.Equal(MyId, Ball.ConnectPlayerViewID);
            // While carrying, speed drops to the carry speed, the HUD ball icon shows and the
            // vignette passes 0.4.
            Assert.Equal(Me.BAttachedSpeed, Me.speed);
            Assert.True(Img("BallORNot").enabled);
            Assert.True(Vignette(out _) > 0.4f);
            g.Do("key E");
            var body = Ball.GetComponent<Rigidbody>();
            Assert.False(Ball.Attached);
            // E releases the ball at once, faster than 20 along the camera's view.
            Assert.True(Vector3.Dot(body.velocity, Me.normalCam.transform.forward) > 20);
            g.Do("frames 1");
            Assert.False(Img("BallORNot").enabled);
            Assert.Equal(300, Me.speed);
            Assert.True(g.Until(() => Mv2.BBeacon.activeSelf, 200));
            // The beacon appears within 200 frames, 7 above the ball.
            Assert.Equal(Ball.transform.position + new Vector3(0, 7, 0), Mv2.BBeacon.transform.position);
        }

        [Fact]
        public void Goal_ScoresThrowsBallAndResetsPlayers()
        {
            var g = Match();
            g.ScoreGoal();
            Assert.Equal(1, Mv2.TeamAScore);
            Assert.Equal("1", Text("ScoreRegionTop/Score_TeamA"));
            Assert.False(Ball.Attached);
            Assert.False(Me.BallAttached);
            // After a goal the ball is relaunched from near the centre, above 2 and faster than 5,
            // and the scorer is back at the first team A spawn.
            Assert.True(Flat(Ball.transform.position, Vector3.zero) < 1 && Ball.transform.position.y > 2);
            Assert.True(Ball.GetComponent<Rigidbody>().velocity.magnitude > 5);
            Assert.True(Flat(Me.transform.position, Mv2.TeamASpawnPoints[0].position) < 0.2f);
        }

        [Fact]
        public void Win_ShowsWinImageThenRestarts()
        {
            var g = Match().Do("key I");
            Assert.True(g.Until(() => Mv2.ReadyRPCRecieved == 1, 500));
            // Setting the score straight to WinScore after the ready message ends the match on the
            // next frame.
            Mv2.TeamAScore = Mv2.WinScore;
            g.Do("frames 1");
            Assert.Equal("TeamAWin", Img("GameplayStuff/WinImage").sprite.name);
            Assert.Equal("Restarting Match Soon", Text("GameplayStuff/GameInfo"));
            // The win image stays through 340 frames and is gone by 360, with scores and text back
            // to the pre-start state.
            g.Do("frames 340");
            Assert.NotNull(GameObject.Find("HUD/GameplayStuff/WinImage"));
            g.Do("frames 20");
            Assert.Null(GameObject.Find("HUD/GameplayStuff/WinImage"));
            Assert.Equal(0, Mv2.TeamAScore);
            Assert.Equal("0", Text("ScoreRegionTop/Score_TeamA"));
            Assert.Equal("Minimum Requirement Fulfilled", Text("GameplayStuff/GameInfo"));
        }

        [Fact]
        public void GoalZone_GivesOtherTeamAPoint()
        {
            var g = Match();
            // Turning 72 degrees, 12 frames at axis 1, heads our team A player into a goal zone;
            // entering it gives team B the point.
            g.Turn(72);
            Assert.True(g.Walk(1, () => Mv2.TeamBScore == 1, 300));
            g.Do("frames 1");
            Assert.Equal(0, Mv2.TeamAScore);
            Assert.Equal("1", Text("ScoreRegionTop/Score_TeamB"));
        }

        [Fact]
        public void AirDash_LiftsEmptiesSliderThenRefuses()
        {
            var g = Match();
            var slider = Object.FindObjectOfType<AirDashUI>().AirDashSlider;
            g.Do("key Space");
            Assert.True(slider.value < 0.05f);
            Assert.True(Me.AirDashParticleEffect.activeSelf);
            Assert.True(Sound("Sound3_AirDash"));
            g.Do("frames 10");
            Assert.True(Me.transform.position.y > 2);
            // AirDashEnable comes back within 150 frames while the slider is still under 0.95, and
            // Space is then refused with a red fill and a nope sound; the slider fills within 160
            // more frames.
            Assert.True(g.Until(() => Me.AirDashEnable, 150));
            Assert.True(slider.value < 0.95f);
            g.Do("key Space");
            Assert.False(Me.AirDashParticleEffect.activeSelf);
            Assert.Equal(Color.red, Object.FindObjectOfType<AirDashUI>().Fill.color);
            Assert.True(Sound("Sound4_Nope"));
            Assert.True(g.Until(() => slider.value >= 1, 160));
        }

        [Fact]
        public void Charge_DrainsMeterRaisesLevelSlowsTurning()
        {
            // L is pressed first, toggling lock-on as in the lock-on test.
            var g = Match().Do("key L");
            float yaw = Yaw;
            g.Do("axis Mouse X 1", "mouse 0 10", "axis Mouse X 0");
            Assert.True(Charge.IsCharging);
            Assert.True(Charge.OnMeChargeSound.isPlaying);
            // A drain of 0.01 per held frame fits both timer checks: 0.9 after 10 frames and 0.45
            // after 55.
            Assert.Equal(0.9f, Charge.ChargeTimer, 2);
            Assert.Equal(1, Charge.AmountOfWallCanBeBroken_Current);
            // The expected turn counts one frame at 6 degrees and nine at 3.6: 6 + 32.4 = 38.4.
            Assert.Equal(6 + 9 * 3.6f, Yaw - yaw, 1);
            Vignette(out var c);
            Assert.Equal(new Color(102f / 255, 1, 1), c);
            g.Do("mouse 0 45");
            // Holding 45 more frames raises the level to 3 and shifts the vignette from its level
            // 1 colour to a red one.
            Assert.Equal(3, Charge.AmountOfWallCanBeBroken_Current);
            Assert.Equal(0.45f, Charge.ChargeTimer, 2);
            Assert.True(Vignette(out c) > 0.2f);
            Assert.Equal(new Color(1, 76f / 255, 76f / 255), c);
            g.Do("frames 1");
            Assert.False(Charge.IsCharging);
            Assert.False(Charge.OnMeChargeSound.isPlaying);
            // Joining after two per team, no ball is made; the vignette still follows the charge.
            new Game().Do("click MainMenu CreateMatch", "frames 3", "join A", "join A", "join B", "join B", "click Manager JoinTeamA", "frames 2", "mouse 0 10");
            Assert.Null(Ball);
            Vignette(out c);
            // The level 1 charge colour still reaches the vignette without a ball in play.
            Assert.Equal(new Color(102f / 255, 1, 1), c);
        }

        [Fact]
        public void LockOn_GreyOnEnemyRedWhileChargingToggledByL()
        {
            var g = Match().Do("join B");
            // From the spawn, turning -66 degrees faces the joined enemy; grey marks a lock
            // without a charge.
            g.Turn(-66);
            g.Do("frames 1");
            var icon = Img("LockedOnUi");
            Assert.True(icon.enabled);
            Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 1), icon.color);
            var enemy = Avatar(2001).transform.position - Me.transform.position;
            float off = Vector3.Angle(Me.transform.forward, new Vector3(enemy.x, 0, enemy.z));
            g.Do("mouse 0 20");
            Assert.Equal(Color.red, icon.color);
            // Holding the charge for 20 frames turns the icon red and pulls the body more than 1
            // degree nearer the target; 3 frames later it is grey again.
            Assert.True(Vector3.Angle(Me.transform.forward, new Vector3(enemy.x, 0, enemy.z)) < off - 1);
            g.Do("frames 3");
            Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 1), icon.color);
            g.Do("key L", "frames 1");
            Assert.False(icon.enabled);
            g.Do("key L", "frames 1");
            Assert.True(icon.enabled);
            // The dummy, aimed at 2 degrees off its middle: locked while charging, the body turns to it.
            var dummy = GameObject.Find("Dummy").transform.position - Me.transform.position;
            // Atan2(x, z) in degrees is the world yaw towards the dummy; minus Yaw, plus 2, it is
            // the turn to make, e.g. 45 with Yaw 30 gives 17.
            g.Turn((float)(System.Math.Atan2(dummy.x, dummy.z) * 180 / System.Math.PI) - Yaw + 2);
            g.Do("frames 1");
            Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 1), icon.color);
            off = Vector3.Angle(Me.transform.forward, new Vector3(dummy.x, 0, dummy.z));
            g.Do("mouse 0 20");
            Assert.Equal(Color.red, icon.color);
            Assert.True(Vector3.Angle(Me.transform.forward, new Vector3(dummy.x, 0, dummy.z)) < off - 1);
            g.Do("frames 3");
            Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 1), icon.color);
            // Aimed at open sky the target is let go: no icon, and a charge locks on to nothing.
            g.Do("axis Mouse Y 1", "frames 9", "axis Mouse Y 0", "frames 1");
            Assert.False(icon.enabled);
            float yaw = Yaw;
            g.Do("mouse 0 20");
            Assert.False(icon.enabled);
            Assert.Equal(yaw, Yaw, 1);
            // The enemy, locked on, leaves mid-charge: the lock ends, and the dummy can be aimed at again.
            g.Do("frames 1", "axis Mouse Y -1", "frames 9", "axis Mouse Y 0");
            enemy = Avatar(2001).transform.position - Me.transform.position;
            g.Turn((float)(System.Math.Atan2(enemy.x, enemy.z) * 180 / System.Math.PI) - Yaw);
            // The button is held through Input directly so it stays down across the leave command.
            Input.SetMouseButton(0, true);
            g.Do("frames 5");
            Assert.Equal(Color.red, icon.color);
            g.Do("leave", "frames 2");
            Input.SetMouseButton(0, false);
            g.Do("frames 3");
            g.Turn((float)(System.Math.Atan2(dummy.x, dummy.z) * 180 / System.Math.PI) - Yaw);
            g.Do("frames 1");
            Assert.True(icon.enabled);
            Assert.Equal(new Color(0.7f, 0.7f, 0.7f, 1), icon.color);
            // No exception may be logged when the locked-on player leaves mid-charge.
            Assert.DoesNotContain("Exception", g.Out.ToString());
        }

        [Fact]
        public void ChargePush_KnocksEnemyFlyingAndItsBallLoose()
        {
            var g = Match().Do("join B");
            var enemy = Avatar(2001);
            // The enemy is handed the ball directly and marked as carrier on both sides.
            Ball.ReceiveConnectBall(2001);
            enemy.BallAttached = true;
            g.Turn(-66);
            // Walk 150 frames towards it, then charge 50 frames into it.
            g.Do("axis Vertical 1", "frames 150", "mouse 0 50", "axis Vertical 0");
            Assert.True(enemy.IsInParabola);
            Assert.True(enemy.PushPower > 0);
            Assert.False(Charge.IsCharging);
            Assert.True(Sound("Sound5_ChargeHit"));
            // The effect and the loose ball are sent by the pushed player's own client, not ours.
            Assert.Null(GameObject.Find("PushingVFX(Clone)"));
            Assert.True(Ball.Attached);
            // Pushed by it in turn while carrying: we fly, send the effect and let the ball go.
            Ball.ReceiveConnectBall(MyId);
            Me.BallAttached = true;
            // Called directly as if 2001 had pushed us while we held the ball.
            Me.RecieveExecuteParabola(MyId, 2, 0, 2001, false);
            Assert.True(Me.IsInParabola);
            Assert.NotNull(GameObject.Find("PushingVFX(Clone)"));
            Assert.False(Ball.Attached);
            Assert.False(Me.BallAttached);
        }

        [Fact]
        public void TeammateMarkers_ShownWhenHiddenGreenToggledByU()
        {
            var g = Match().Do("join A", "frames 1");
            var marker = Img("TeamMateUI (1)");
            Assert.True(marker.enabled);
            Assert.Equal(Color.green, marker.color);
            float d = Vector3.Distance(Avatar(2001).transform.position, Me.transform.position);
            // Marker scale is 10 over the distance; e.g. a teammate 20 away gives 0.5.
            Assert.Equal(10f / d, marker.transform.localScale.x, 2);
            g.Do("key U", "frames 1");
            Assert.False(marker.enabled);
            g.Do("key U", "frames 1");
            Assert.True(marker.enabled);
        }

        [Fact]
        public void Fall_OffTheEdgeComesBackAtTeamSpawn()
        {
            var g = Match();
            g.Turn(-90);
            g.Do("key W 400");
            bool fell = false;
            // fell latches once the avatar is above 30, and && checks grounded only after that, so
            // the wait ends on landing after the respawn drop, not on ground before the fall.
            Assert.True(g.Until(() => (fell |= Me.transform.position.y > 30) && Me.grounded, 400));
            // The respawn lands at the second team A spawn, not the first.
            Assert.True(Flat(Me.transform.position, Mv2.TeamASpawnPoints[1].position) < 0.1f);
        }

        [Fact]
        public void OtherPlayer_ShownInTeamColourThenLeaves()
        {
            var g = Match().Do("join B", "frames 2");
            var other = Avatar(2001);
            Assert.Same(other.Mat_TeamB, other.PlayerMatInput.material);
            Assert.Equal("Player2", other.playerUsername.text);
            Assert.Equal(Color.blue, other.playerUsername.color);
            var away = other.playerUsername.transform.position - Me.transform.position;
            // The name label faces straight away from our avatar in the horizontal plane, within 1
            // degree.
            Assert.True(Vector3.Angle(other.playerUsername.transform.forward, new Vector3(away.x, 0, away.z)) < 1);
            Assert.Equal(2, Mv2.CountOfPlayersSpawnedIn);
            g.Do("leave", "frames 1");
            Assert.Null(PhotonView.Find(2001));
            // Leaving clears the slot and the name to 0 and lowers both counts.
            Assert.Equal(0, Mv2.TeamBPlayers[0]);
            Assert.Equal(0, Mgr.TeamBPlayersNames[0]);
            Assert.Equal(0, Mgr.NoOfTeamBPlayer);
            Assert.Equal(1, Mv2.CountOfPlayersSpawnedIn);
        }

        [Fact]
        public void Mute_MTogglesAudio()
        {
            var g = Match().Do("key M");
            Assert.True(AudioListener.pause);
            g.Do("key M");
            Assert.False(AudioListener.pause);
        }

        [Fact]
        public void Calls_ForcesMasterChangeAndOwnParabola()
        {
            var g = Match().Do("join B");
            var me = Me;
            // A force sent under another view ID leaves our velocity unchanged; under our own ID
            // it moves us.
            me.ApplyMovementForce(Vector3.right, 5000, MyId + 1);
            g.Do("frames 1");
            Assert.Equal(0, me.rig.velocity.x, 2);
            me.ApplyMovementForce(Vector3.right, 5000, MyId);
            g.Do("frames 1");
            Assert.True(me.rig.velocity.x > 5);
            g.Do("frames 50");
            // The source sits one unit towards world -z, so the push drives us towards +z.
            me.ForceApplyRPCRunner(me.transform.position - Vector3.forward, 5000, MyId, 10);
            g.Do("frames 1");
            Assert.True(me.rig.velocity.z > 3);
            g.Do("frames 50");

            PhotonNetwork.SetMasterClient(PhotonView.Find(2001).Owner);
            // With master handed to the other client, ChangeMaster is expected to bring it back
            // here and attach the ball to us within a frame.
            me.ChangeMaster();
            g.Do("frames 1");
            Assert.True(PhotonNetwork.IsMasterClient);
            Assert.True(Ball.Attached);
            Assert.Equal(MyId, Ball.ConnectPlayerViewID);

            var start = me.transform.position;
            var end = start - me.transform.forward * 2;
            // A parabola on ourselves rises more than 2.5 within 25 frames, ends within 40 more
            // and lands within 1 of a point 2 behind the start.
            me.RecieveExecuteParabola(MyId, 1, 1, MyId, false);
            Assert.True(me.IsInParabola);
            Assert.True(Sound("Sound5_ChargeHit"));
            g.Do("frames 25");
            Assert.True(me.transform.position.y > start.y + 2.5f);
            Assert.True(g.Until(() => !me.IsInParabola, 40));
            Assert.True(Flat(me.transform.position, end) < 1);
        }
    }
}
