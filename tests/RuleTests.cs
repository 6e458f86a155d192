/*
 * Drives game rules end to end through the statically imported Game helper: each test builds a
 * match and feeds it scripted commands such as joins, key presses, mouse holds and frame steps. It
 * then asserts on the manager, player, ball, charge and HUD state that results. Shorthand members
 * like Mv2, Mgr, Me, Ball and Charge, and helpers like Img, Text and Flat, come from that import,
 * so all tests read the scene state it sets up. Network serialization is checked separately by
 * piping each observable component through a Photon stream into fresh copies.
 */
using Com.Velderio.SimpleHostile;
using Com.Velderio.SimpleHostile.Start;
using Photon.Pun;
using UnityEngine;
using Xunit;
using static Tests.Game;
using Object = UnityEngine.Object;

namespace Tests
{
    public class RuleTests
    {
        /// <summary>
        /// The lock-on icon must show this tint after the first turn in the lock-on test; Color
        /// equality is exact, so all four channels must match.
        /// </summary>
        static readonly Color Grey = new Color(0.7f, 0.7f, 0.7f, 1);

        [Fact]
        public void Streams_ReadBackInWrittenOrder()
        {
            var g = Match().Do("join B");
            var mv2 = Mv2;
            // Every field is given a non-default value, so a field that is dropped or read out of
            // order would show up as a mismatch on the copy.
            mv2.TeamAScore = 2; mv2.TeamBScore = 1; mv2.WinScore = 5; mv2.RequiredPlayersToStart = 4;
            mv2.GoalRandomMap = true; mv2.PassingAllowed = false; mv2.GameStarted = true;
            Ball.ReceiveConnectBall(MyId);
            Me.BallAttached = true;
            // All four copies share one GameObject, so the GetComponent calls below find exactly
            // these fresh instances.
            var copy = new GameObject("Copy");
            Stream(Mgr, copy.AddComponent<Manager>());
            Stream(mv2, copy.AddComponent<ManagerV2>());
            Stream(Ball, copy.AddComponent<GameBall>());
            Stream(Me, copy.AddComponent<Player>());
            var m = copy.GetComponent<Manager>();
            // Rosters have three slots and unused ones stay 0; the B joiner appears as 2001.
            Assert.Equal(new[] { MyId, 0, 0 }, m.TeamAPlayersNames);
            Assert.Equal(new[] { 2001, 0, 0 }, m.TeamBPlayersNames);
            Assert.Equal(1, m.NoOfTeamAPlayer);
            Assert.Equal(1, m.NoOfTeamBPlayer);
            var v = copy.GetComponent<ManagerV2>();
            // PlayerCount is 2: this player plus the one who joined B.
            Assert.Equal((2, 2, 1, true, 5, 4, true, false), (v.PlayerCount, v.TeamAScore, v.TeamBScore, v.GameStarted, v.WinScore, v.RequiredPlayersToStart, v.GoalRandomMap, v.PassingAllowed));
            Assert.Equal(mv2.TeamBPlayers, v.TeamBPlayers);
            var b = copy.GetComponent<GameBall>();
            Assert.Equal((true, true, MyId), (b.Attached, b.KinematicActive, b.ConnectPlayerViewID));
            var p = copy.GetComponent<Player>();
            // The ball view ID must equal the original ball's, because the copy gets its value
            // only from the stream.
            Assert.Equal((true, false, "Player", true, Ball.photonView.ViewID, MyId), (p.TeamA, p.TeamB, p.MyUserName, p.BallAttached, p.AttachedGameBallViewId, p.SelfViewID));
        }

        /// <summary>
        /// Writes one component into a writing stream, then hands its array to a reading stream for
        /// the target, so each component's read order must mirror its write order. Both calls
        /// receive a default PhotonMessageInfo.
        /// </summary>
        static void Stream(IPunObservable from, IPunObservable to)
        {
            var written = new PhotonStream(true, null);
            from.OnPhotonSerializeView(written, default);
            to.OnPhotonSerializeView(new PhotonStream(false, written.ToArray()), default);
        }

        [Fact]
        public void TeamCapacity_FullTeamShowsFullAndSpawnsNoOne()
        {
            // Three remote joins fill all of team A before this player clicks JoinTeamA, so that
            // click must be refused.
            var g = new Game().Do("click MainMenu CreateMatch", "frames 3", "join A", "join A", "join A", "click Manager JoinTeamA", "frames 1");
            Assert.Equal("Team A is Full", Object.FindObjectOfType<TeamChooseScript>().ShowTeamFull.text);
            Assert.Null(Mv2.LocalPlayer);
            Assert.Equal(3, Mgr.NoOfTeamAPlayer);
            // After the refusal the same client can still join team B.
            g.Do("click Manager JoinTeamB", "frames 1");
            Assert.True(Me.TeamB);
            Assert.Equal(1, Mgr.NoOfTeamBPlayer);
        }

        [Fact]
        public void Roster_SlotsFilledInOrder_FreedOnLeave_Refilled()
        {
            var g = Match().Do("join A", "join A");
            // Slots fill left to right: local player, then 2001, then 3001.
            Assert.Equal(new[] { MyId, 2001, 3001 }, Mv2.TeamAPlayers);
            Assert.Equal(Mv2.TeamAPlayers, Mgr.TeamAPlayersNames);
            Assert.Equal(3, Mgr.NoOfTeamAPlayer);
            // The leave empties the last slot to 0 without shifting the others, and Mgr shows the
            // same after one frame.
            g.Do("leave", "frames 1");
            Assert.Equal(new[] { MyId, 2001, 0 }, Mv2.TeamAPlayers);
            Assert.Equal(new[] { MyId, 2001, 0 }, Mgr.TeamAPlayersNames);
            Assert.Equal(2, Mgr.NoOfTeamAPlayer);
            g.Do("join A");
            // The next joiner gets a new ID, 4001, and takes the freed slot.
            Assert.Equal(new[] { MyId, 2001, 4001 }, Mv2.TeamAPlayers);
            Assert.Equal(3, Mgr.NoOfTeamAPlayer);
        }

        [Fact]
        public void Win_NotBelowWinScore_TeamBWinsByPenalty()
        {
            var g = Match();
            // Team B is one point short of WinScore, so two frames alone must not end the game.
            Mv2.WinScore = 2;
            Mv2.TeamBScore = 1;
            g.Do("frames 2");
            Assert.Null(GameObject.Find("HUD/GameplayStuff/WinImage"));
            Assert.False(Mv2.GameEnd);
            g.Turn(72);
            // Walking is bounded to 300 steps. The win image and GameEnd appear one frame after
            // the score reaches 2.
            Assert.True(g.Walk(1, () => Mv2.TeamBScore == 2, 300));
            g.Do("frames 1");
            Assert.Equal("TeamBWin", Img("GameplayStuff/WinImage").sprite.name);
            Assert.True(Mv2.GameEnd);
        }

        [Fact]
        public void CheckReady_WaitsForEveryPlayerInTheRoom()
        {
            var g = Match();
            // Spawn is captured before the match starts, so the reset position can be checked
            // later.
            var spawn = Me.transform.position;
            g.Do("join B");
            // The start waits for the second player; the wait is bounded to 400 steps.
            Assert.True(g.Until(() => Text("GameplayStuff/GameInfo") == "Game Start!", 400));
            g.Do("frames 100");
            Assert.True(Mv2.GameStarted);
            Assert.Equal(1, Mv2.ReadyRPCRecieved);
            // After start, both the player and the ball are back at their spawn points within 0.1.
            Assert.True(Flat(Me.transform.position, spawn) < 0.1f);
            Assert.True(Flat(Ball.transform.position, Scenes.BallSpawnPos) < 0.1f);
        }

        [Fact]
        public void LockOn_DummyAndBallButNotTeammate()
        {
            var g = Match().Do("join A", "join A");
            var icon = Img("LockedOnUi");
            g.Turn(20.7f);
            g.Do("frames 1");
            Assert.True(icon.enabled);
            Assert.Equal(Grey, icon.color);
            g.Turn(-8.2f);
            g.Do("frames 1");
            Assert.False(icon.enabled);
            g.Turn(-12.5f);
            // Mouse Y is pulsed for two frames to tilt the view before checking for the yellow
            // tint.
            g.Do("axis Mouse Y -1", "frames 2", "axis Mouse Y 0", "frames 1");
            Assert.True(icon.enabled);
            Assert.Equal(Color.yellow, icon.color);
        }

        [Fact]
        public void Charge_EmptyMeterStopsIt_NeedsRelease_RefillsSlowly_NotWhilePaused()
        {
            // Holding mouse 0 for 150 frames empties the meter. Charging stops by itself, the
            // timer reads 0.1, and the current wall count is 3.
            var g = Match().Do("mouse 0 150");
            Assert.False(Charge.IsCharging);
            Assert.Equal(3, Charge.AmountOfWallCanBeBroken_Current);
            Assert.Equal(0.1f, Charge.ChargeTimer, 2);
            // Fifty more frames refill only 0.1, from 0.1 to 0.2.
            g.Do("frames 50");
            Assert.Equal(0.2f, Charge.ChargeTimer, 2);
            // While paused with Escape, a press neither starts charging nor refills the timer.
            g.Do("key Escape", "mouse 0 10");
            Assert.False(Charge.IsCharging);
            Assert.Equal(0.2f, Charge.ChargeTimer, 2);
            // After unpausing, a fresh 5-frame press does start charging, and the current wall
            // count falls to 1.
            g.Do("key Escape", "mouse 0 5");
            Assert.True(Charge.IsCharging);
            Assert.Equal(1, Charge.AmountOfWallCanBeBroken_Current);
        }

        [Fact]
        public void PowerUps_RefillsAndTimedBuffs()
        {
            var g = Match();
            var me = Me;
            var slider = Object.FindObjectOfType<AirDashUI>().AirDashSlider;
            slider.value = 0.2f;
            // AirDash with 50 raises the slider by 0.5, from 0.2 to 0.7.
            me.PowerUpPlayerReceieve(MyId, "AirDash", 50, 0);
            Assert.Equal(0.7f, slider.value, 2);
            Assert.Equal("Air Dash Refilled", Text("Timers Border/BuffBox/BuffName"));
            Charge.ChargeTimer = 0.5f;
            // A power-up sent to another view ID leaves the timer untouched.
            me.PowerUpPlayerReceieve(MyId + 1, "Charge", 80, 0);
            Assert.Equal(0.5f, Charge.ChargeTimer);
            // Charge 80 on 0.5 would give 1.3, but the result is capped at 1.
            me.PowerUpPlayerReceieve(MyId, "Charge", 80, 0);
            Assert.Equal(1f, Charge.ChargeTimer);
            var w = me.GetComponent<WallCreaterDestroyer>();
            w.Dt = 2;
            // Starting from Dt 2, Bullet leaves cTime at 2.5 and Dt at 3.
            me.PowerUpPlayerReceieve(MyId, "Bullet", 50, 0);
            Assert.Equal((2.5f, 3f), (w.cTime, w.Dt));
            Assert.Equal("Walls Recharged", Text("Timers Border/BuffBox/BuffName"));
            g.Do("frames 55");
            Assert.Null(GameObject.Find("HUD/Timers Border/BuffBox"));

            // BaseSpeed 2 for 2 doubles speed from 300 to 600. BuffTime shows whole seconds
            // counting down, and speed returns to 300 once the buff ends.
            me.PowerUpPlayerReceieve(MyId, "BaseSpeed", 2, 2);
            g.Do("frames 10");
            Assert.Equal(600, me.speed);
            Assert.True(me.InPowerUpState);
            Assert.Equal(("Speed Increased", "2"), (Text("Timers Border/BuffBox/BuffName"), Text("Timers Border/BuffBox/BuffTime")));
            g.Do("frames 45");
            Assert.Equal(600, me.speed);
            Assert.Equal("1", Text("Timers Border/BuffBox/BuffTime"));
            g.Do("frames 50");
            Assert.Equal(300, me.speed);
            Assert.False(me.InPowerUpState);
            Assert.Null(GameObject.Find("HUD/Timers Border/BuffBox"));
            // WallScale 3 for 1 sets the scale to send to 3, and it is back to 1 after 55 more
            // frames.
            me.PowerUpPlayerReceieve(MyId, "WallScale", 3, 1);
            g.Do("frames 10");
            Assert.Equal(3, w.WallScaleToSend);
            g.Do("frames 45");
            Assert.Equal(1, w.WallScaleToSend);
        }

        [Fact]
        public void Fall_BelowMinusOneAimsAtTeamSpawn_BelowMinus25Lifted79()
        {
            var g = Match();
            var me = Me;
            // At y -1.3, just below -1, the player is aimed at team A spawn point 1 while still
            // falling.
            me.transform.position = new Vector3(25, -1.3f, 0);
            g.Do("frames 1");
            Assert.Equal(Mv2.TeamASpawnPoints[1].position, me.moveToSpawnBelow);
            Assert.True(me.transform.position.y < -1);
            // One frame at -20 carries the player from -24.9 to about -25.3. That is past -25, so
            // y is lifted by 79, x velocity is zeroed and x moves back toward spawn.
            me.transform.position = new Vector3(25, -24.9f, 0);
            me.rig.velocity = new Vector3(3, -20, 0);
            g.Do("frames 1");
            Assert.Equal(-25.3f + 79, me.transform.position.y, 0);
            Assert.True(me.transform.position.x < 24);
            Assert.Equal(0, me.rig.velocity.x);
        }

        [Fact]
        public void Goal_OnlyCarrierScores_RandomMapMovesGoalAndBallToSpawn()
        {
            var g = Match();
            g.Turn(-12.5f);
            // Walking through the goal without the ball leaves the score at 0.
            Assert.True(g.Walk(1, () => Flat(Me.transform.position, Vector3.zero) < 1, 300));
            Assert.Equal(0, Mv2.TeamAScore);
            Assert.True(g.Walk(1, () => Me.transform.position.x > 3.5f, 100));
            // The ball is attached directly and random map is switched on, so walking back scores
            // exactly once.
            Ball.ReceiveConnectBall(MyId);
            Mv2.GoalRandomMap = true;
            Assert.True(g.Walk(-1, () => Mv2.TeamAScore == 1, 200));
            // The goal moves off the origin but stays within 10 on x and z, and the ball returns
            // to its spawn with zero velocity.
            var goal = Object.FindObjectOfType<CentralGoal>().transform.position;
            Assert.NotEqual(Vector3.zero, goal);
            Assert.True(Mathf.Abs(goal.x) <= 10 && Mathf.Abs(goal.z) <= 10);
            Assert.Equal(Scenes.BallSpawnPos, Ball.transform.position);
            Assert.Equal(Vector3.zero, Ball.GetComponent<Rigidbody>().velocity);
        }

        [Fact]
        public void Ball_PassingOff_NoDashWhileCarrying_CommaDrop_CarrierBeacon()
        {
            var g = Match().Do("join B");
            Assert.True(g.Walk(1, () => Me.BallAttached, 150));
            Mv2.PassingAllowed = false;
            // With passing off, E and Space keep the ball attached. The dash fill turns red and no
            // dash particles play.
            g.Do("key E", "key Space");
            Assert.True(Ball.Attached);
            Assert.Equal(Color.red, Object.FindObjectOfType<AirDashUI>().Fill.color);
            Assert.False(Me.AirDashParticleEffect.activeSelf);
            // Comma drops the ball near the origin and above a height of 2; the beacon stays
            // hidden.
            g.Do("key Comma");
            Assert.False(Ball.Attached);
            Assert.True(Flat(Ball.transform.position, Vector3.zero) < 1 && Ball.transform.position.y > 2);
            Assert.False(Mv2.PlayerBeacon.activeSelf);
            // Once 2001 carries the ball, the beacon floats 8.6 above that avatar and uses the
            // team B material instance.
            Ball.ReceiveConnectBall(2001);
            g.Do("frames 1");
            Assert.True(Mv2.PlayerBeacon.activeSelf);
            Assert.Equal(Avatar(2001).transform.position + new Vector3(0, 8.6f, 0), Mv2.PlayerBeacon.transform.position);
            Assert.Same(Mv2.TeamBBeaconMat, Mv2.PlayerBeacon.GetComponent<MeshRenderer>().material);
        }

        [Fact]
        public void ChargeIntoWall_ShakesCameraUnlessWallType1Or2()
        {
            var g = Match();
            var wall = GameObject.Find("ManCWalls").GetComponent<OnWall>();
            bool shaken = false;
            // Latches true once the camera parent leaves its rest height, so a shake between
            // checks is not missed.
            bool Shaken() => shaken |= Me.cameraParent.transform.localPosition != Scenes.CameraHeight;
            // Wall type 2 must not shake the camera even when charged into.
            wall.WallTypeOnWall = 2;
            g.Turn(150);
            g.Do("axis Vertical 1", "frames 60");
            // Until repeats one-frame mouse 0 taps for at most 60 steps.
            g.Until(() => Shaken(), 60, "mouse 0 1");
            Assert.True(Me.transform.position.x < -16.9f);
            Assert.False(shaken);
            // The player backs off for 30 frames, then the wall type is set to 0 so the next
            // charge shakes the camera.
            g.Do("frames 1", "axis Vertical -1", "frames 30", "axis Vertical 0");
            wall.WallTypeOnWall = 0;
            g.Do("axis Vertical 1", "frames 2");
            Assert.True(g.Until(() => Shaken(), 60, "mouse 0 1"));
        }

        [Fact]
        public void TeammateMarkers_NoneForVisibleTeammates_LightBlueForB()
        {
            // Match("B") puts this player on team B; all three markers are tinted light blue, and
            // the ones for visible teammates are disabled.
            Match("B").Do("join B", "join B", "frames 1");
            foreach (var name in new[] { "TeamMateUI", "TeamMateUI (1)", "TeamMateUI (2)" })
                Assert.Equal(new Color(0.42f, 0.72f, 1f, 1f), Img(name).color);
            Assert.False(Img("TeamMateUI (1)").enabled);
            Assert.False(Img("TeamMateUI (2)").enabled);
        }

        [Fact]
        public void SoundMaking_UnknownSoundIsDropped()
        {
            var g = Match();
            // Sound id 6 is expected to be unknown, so no SoundMakerWW may exist after a frame.
            Me.SoundMaking(6, 1, 1);
            g.Do("frames 1");
            Assert.Empty(Object.FindObjectsOfType<SoundMakerWW>());
        }
    }
}
