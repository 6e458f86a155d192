/*
 * Holds the shared state of a networked team ball match over Photon: both teams' scores, team
 * rosters of PhotonView IDs, the start countdown and the match settings, written by the owning
 * client and read by all others in OnPhotonSerializeView. Update polls every frame to request the
 * ball, start or end the match, refresh the score HUD, place beacons over the ball or its carrier,
 * and drive the local vignette. A match starts in this order: each client's Start sends Add to the
 * master, the master broadcasts AllStartSeq once enough players have spawned, each countdown ends
 * with CheckReady, and when every player has reported, the master runs SendPosToMaster to reset
 * positions and launch the ball. A goal takes the same CheckReady path through Scored, but the
 * scores are kept.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace Com.Velderio.SimpleHostile
{
    /// <summary>
    /// Update reads the Manager component on this same GameObject, while other methods find a
    /// Manager anywhere in the scene, so a single Manager is expected to sit beside this component.
    /// </summary>
    public class ManagerV2 : MonoBehaviourPunCallbacks, IPunObservable
    {
        /// <summary>
        /// Must hold this client's own player object before Update runs, since the vignette and
        /// beacon logic read its Player and ChargeSystem components every frame.
        /// </summary>
        public GameObject LocalPlayer;

        /// <summary>
        /// Raised only by Add on the master and streamed to the other clients.
        /// </summary>
        public int PlayerCount;
        public int TeamAScore;
        public int TeamBScore;

        public GameObject GameBall;
        /// <summary>
        /// True once a ball has been requested or exists. It is set before the CreateBall RPC so
        /// that only one request is sent, and the owner clears it when no GameBall is left in the
        /// scene.
        /// </summary>
        private bool ballishere;
        public AudioClip NarutoRun;
        public GameObject SoundMakerWW;
        public GameObject ActiveWorldBall;

        public GameObject BallSpawn;

        #region Gameplay System
        [Header("Gameplay System")] [Space(20)]
        public Transform[] TeamASpawnPoints;
        public Transform[] TeamBSpawnPoints;

        public int CurrentPlayerCount;
        /// <summary>
        /// Raised by Add and lowered in OnPlayerLeftRoom. The master compares it with
        /// RequiredPlayersToStart to decide when to start.
        /// </summary>
        public int CountOfPlayersSpawnedIn;

        public int WinScore;
        public bool GameStarted;
        public int RequiredPlayersToStart;
        //Team Side Identifier
        public int[] TeamAPlayers;
        public int[] TeamBPlayers;

        public bool GameEnd;
        public Sprite TeamAWinImage;
        public Sprite TeamBWinImage;

        public Sprite TeamAScoredSprite;
        public Sprite TeamBScoredSprite;

        /// <summary>
        /// Keeps the start check in Update from firing more than once. GameStartingActive sets it
        /// on non-master clients, and RestartGame clears it.
        /// </summary>
        public bool GameAlreadyRunning;
        /// <summary>
        /// Counts CheckReady calls on the master. Position reset begins when it equals the room's
        /// player count.
        /// </summary>
        public int ReadyRPCRecieved;
        /// <summary>
        /// Seconds left before the match starts. Only the master decreases it, and the other
        /// clients receive its value through the stream.
        /// </summary>
        private float Countdown;

        public GameObject BBeacon;
        public GameObject PlayerBeacon;

        public Material TeamABeaconMat;
        public Material TeamBBeaconMat;
        
        /// <summary>
        /// Set only by AllStartSeq. CheckWhenJoined reads it half a second later to detect late
        /// joiners.
        /// </summary>
        public bool JoinedAtStart;
        public GameObject IndicatorArrow;
        
        public bool GoalRandomMap;
        public bool PassingAllowed;
        #endregion
        
        #region Post Processing
        public Volume GlobalPostProcess;

        /// <summary>
        /// Filled by TryGet in Start from the global volume profile and written every frame by
        /// Update.
        /// </summary>
        private Vignette vig;
        #endregion
        private GameObject WinImage;
        
        /// <summary>
        /// ReceiveNext must read values in exactly the order and types that SendNext wrote them, so
        /// any new field has to be added at the same position in both branches.
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream p_stream, PhotonMessageInfo p_message)
        {
            //From Master Client To Others
            if (p_stream.IsWriting)
            {
                p_stream.SendNext(PlayerCount);
                p_stream.SendNext(TeamAScore);
                p_stream.SendNext(TeamBScore);
                p_stream.SendNext(ballishere);

                //Gameplay System
                p_stream.SendNext(GameStarted);
                // The whole arrays are sent, and receivers replace their own rosters with the
                // received ones.
                p_stream.SendNext(TeamAPlayers);
                p_stream.SendNext(TeamBPlayers);
                p_stream.SendNext(RequiredPlayersToStart);
                p_stream.SendNext(GameStarted);
                p_stream.SendNext(Countdown);
                p_stream.SendNext(WinScore);
                p_stream.SendNext(GoalRandomMap);
                p_stream.SendNext(PassingAllowed);
            }
            //From Others To Master Client 
            else
            {
                PlayerCount = (int)p_stream.ReceiveNext();
                TeamAScore = (int)p_stream.ReceiveNext();
                TeamBScore = (int)p_stream.ReceiveNext();
                ballishere = (bool)p_stream.ReceiveNext();

                GameStarted = (bool)p_stream.ReceiveNext();
                TeamAPlayers = (int[])p_stream.ReceiveNext();
                TeamBPlayers = (int[])p_stream.ReceiveNext();
                RequiredPlayersToStart = (int)p_stream.ReceiveNext();
                GameStarted = (bool)p_stream.ReceiveNext();
                Countdown = (float)p_stream.ReceiveNext();
                WinScore = (int)p_stream.ReceiveNext();
                GoalRandomMap = (bool)p_stream.ReceiveNext();
                PassingAllowed = (bool)p_stream.ReceiveNext();
            }
        }
        
        /// <summary>
        /// Each client that runs Start reports itself to the master once, so the master's counters
        /// grow by one per loaded client. GameObject.Find only returns active objects, so the win
        /// image must be active in the scene at load; it is hidden here.
        /// </summary>
        private void Start()
        {
            photonView.RPC(nameof(Add), RpcTarget.MasterClient);
            WinImage = GameObject.Find("HUD/GameplayStuff/WinImage");
            WinImage.SetActive(false);
            GameAlreadyRunning = false;

            IndicatorArrow = GameObject.Find("HUD/IndicatorArrow");

            PassingAllowed = true;
            Countdown = 5;
            //For Post Processing
            GlobalPostProcess.profile.TryGet(out vig);
            
        }
        /// <summary>
        /// Forwards the score refresh to the master, which rewrites its own HUD texts.
        /// </summary>
        [PunRPC]
        public void RpcRun()
        {
            photonView.RPC(nameof(UpdateScoreUI), RpcTarget.MasterClient);
        }
        private void Update()
        {
            // Comparing the HUD texts with the scores each frame lets streamed score changes
            // appear without a dedicated RPC.
            if (GameObject.Find("HUD/ScoreRegionTop/Score_TeamA").GetComponent<Text>().text != TeamAScore.ToString() ||
                GameObject.Find("HUD/ScoreRegionTop/Score_TeamB").GetComponent<Text>().text != TeamBScore.ToString())
            {
                UpdateScoreUI();
            }
            
            // When either Manager team count is exactly 1, the owner requests the ball once.
            // Setting ballishere first stops the next frame from sending a second request.
            if (gameObject.GetComponent<Manager>().NoOfTeamAPlayer == 1
                || gameObject.GetComponent<Manager>().NoOfTeamBPlayer == 1)
            {
                if (ballishere == false)
                {
                    if (photonView.IsMine)
                    {
                        ballishere = true;
                        photonView.RPC(nameof(CreateBall), RpcTarget.MasterClient);
                    }
                }
            }

            // Lowers the start requirement by one on this client only; the owner's value then
            // reaches the others through the stream.
            if (Input.GetKeyDown(KeyCode.I))
            {
                RequiredPlayersToStart -= 1;
            }
            
            //End Game Management
            if (FindObjectOfType<GameBall>() == null && ballishere == true)
            {
                // Only the owner clears the flag, which lets the spawn check above request a new
                // ball on a later frame.
                if (photonView.IsMine)
                {
                    ballishere = false;
                }
            }
            //Other Client Can Set ActiveWorldBall
            if (ActiveWorldBall == null && ballishere == true)
            {
                // Only the master's CreateBall assigns ActiveWorldBall, so other clients find the
                // ball in the scene once the streamed flag says it exists.
                ActiveWorldBall = FindObjectOfType<GameBall>().gameObject;
            }
            
            if (CurrentPlayerCount != PhotonNetwork.CurrentRoom.PlayerCount)
            {
                CurrentPlayerCount = PhotonNetwork.CurrentRoom.PlayerCount;
            }
            
            // On the master, Add raises the spawned count. For example, with
            // RequiredPlayersToStart set to 2, the second Add makes the count 2, so the master
            // sets the guard and broadcasts AllStartSeq. Every client that gets here also runs
            // CheckWhenJoined.
            if (CountOfPlayersSpawnedIn>= RequiredPlayersToStart && GameAlreadyRunning == false && PhotonNetwork.IsConnectedAndReady == true)
            {
                GameAlreadyRunning = true;
                if (PhotonNetwork.LocalPlayer.IsMasterClient)
                {
                    photonView.RPC(nameof(AllStartSeq), RpcTarget.All);
                }
                StartCoroutine(CheckWhenJoined());
            }
            
            // Team A is tested first, so it takes the win when both scores reach WinScore. GameEnd
            // stops this block from running every frame until RestartGame clears it. For example,
            // with WinScore 5 and scores of 5 to 3, TeamAWinImage is shown.
            if (TeamAScore >= WinScore || TeamBScore >= WinScore)
            {
                if (GameEnd == false)
                {
                    WinImage.SetActive(true);
                    if (TeamAScore >= WinScore)
                    {
                        GameObject.Find("HUD/GameplayStuff/WinImage").GetComponent<Image>().sprite = TeamAWinImage;
                    }
                    else
                    {
                        GameObject.Find("HUD/GameplayStuff/WinImage").GetComponent<Image>().sprite = TeamBWinImage;
                    }
                    photonView.RPC(nameof(restart), RpcTarget.All);
                    GameEnd = true;
                }
            }
            
            //Managing Beacon
            if (FindObjectOfType<GameBall>() == null)
            {
                // With no ball in the scene, the ball beacon is hidden. Otherwise it is moved 7
                // units above the ball in every branch, so it is already in place when it appears.
                BBeacon.SetActive(false);
            }
            else if (FindObjectOfType<GameBall>().Attached == false && FindObjectOfType<GameBall>().KinematicActive == false)
            {
                // A loose ball gets the beacon only when it is slow and not rising. For example, a
                // velocity of (1, 1, 0) has a magnitude of about 1.41, but its y of 1 is above 0,
                // so the beacon stays hidden.
                if (ActiveWorldBall.GetComponent<Rigidbody>().velocity.magnitude <= 2 &&
                    ActiveWorldBall.GetComponent<Rigidbody>().velocity.y <= 0)
                {
                    BBeacon.transform.position = FindObjectOfType<GameBall>().gameObject.transform.position + new Vector3(0, 7, 0);
                    BBeacon.SetActive(true);
                }
                else
                {
                    BBeacon.transform.position = FindObjectOfType<GameBall>().gameObject.transform.position + new Vector3(0, 7, 0);
                    BBeacon.SetActive(false);
                }
            }
            else
            {
                BBeacon.transform.position = FindObjectOfType<GameBall>().gameObject.transform.position + new Vector3(0, 7, 0);
                BBeacon.SetActive(false);
            }
            
            if (FindObjectOfType<GameBall>() != null && FindObjectOfType<GameBall>().Attached == true)
            {
                // The carrier beacon shows 8.6 units above a carrier only when the carrier is not
                // the local player. The carrier's TeamA or TeamB flag picks its material, and a
                // carrier with neither flag keeps the current one.
                if (FindObjectOfType<GameBall>().ConnectPlayerViewID != FindObjectOfType<ManagerV2>().LocalPlayer.GetComponent<PhotonView>().ViewID)
                {
                    PlayerBeacon.SetActive(true);
                    PlayerBeacon.transform.position = PhotonView.Find(FindObjectOfType<GameBall>().ConnectPlayerViewID).transform.position + new Vector3(0,8.6f, 0);
                    if (PhotonView.Find(FindObjectOfType<GameBall>().ConnectPlayerViewID).GetComponent<Player>().TeamA == true
                        && PlayerBeacon.GetComponent<MeshRenderer>().sharedMaterial != TeamABeaconMat)
                    {
                        PlayerBeacon.GetComponent<MeshRenderer>().material = TeamABeaconMat;
                    }
                    else if(PhotonView.Find(FindObjectOfType<GameBall>().ConnectPlayerViewID).GetComponent<Player>().TeamB == true
                        && PlayerBeacon.GetComponent<MeshRenderer>().sharedMaterial != TeamBBeaconMat)
                    {
                        PlayerBeacon.GetComponent<MeshRenderer>().material = TeamBBeaconMat;
                    }
                }
                else
                {
                    PlayerBeacon.SetActive(false);
                }
                
            }
            else
            {
                PlayerBeacon.SetActive(false);
            }
            
            //Ball Attatched Vignette Level
            if (LocalPlayer.GetComponent<Player>().BallAttached == true && vig.intensity.value != 0.5f)
            {
                // MoveTowards with deltaTime moves the intensity by 1 per second, so it goes from
                // 0 to 0.5 in about half a second. When the player is neither carrying nor
                // charging, it fades back to 0 at the same rate.
                vig.intensity.value = Mathf.MoveTowards(vig.intensity.value, 0.5f, Time.deltaTime);
                vig.color.value = new Color( 87f/255f,  87f/255f,  87f/255f);
            }
            else if (LocalPlayer.GetComponent<Player>().BallAttached == false && vig.intensity.value != 0f && LocalPlayer.GetComponent<ChargeSystem>().IsCharging == false)
            {
                vig.intensity.value = Mathf.MoveTowards(vig.intensity.value, 0f, Time.deltaTime);
            }
            //Vignette Colour
            if (LocalPlayer.GetComponent<ChargeSystem>().IsCharging == true)
            {
                // Charging pulls the intensity toward 0.3. The colour follows the current number
                // of breakable walls from 1 to 3, and any other value leaves the last colour in
                // place.
                vig.intensity.value = Mathf.MoveTowards(vig.intensity.value, 0.3f, Time.deltaTime);
                switch (LocalPlayer.GetComponent<ChargeSystem>().AmountOfWallCanBeBroken_Current)
                {
                    default:
                        break;
                    case 1:
                        vig.color.value = new Color(102f/255f, 255f/255f, 255f/255f);
                        break;
                    case 2:
                        vig.color.value = new Color(222f / 255f, 255f / 255f, 87f / 255f);
                        break;
                    case 3:
                        vig.color.value = new Color(255f / 255f, 76f / 255f, 76f / 255f);
                        break;
                }
            }
        }

        public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
        {
            // Only the owner edits the rosters. The leaving player's NickName is parsed as an
            // integer and must equal the view ID stored by SettupTeamMaster for the slot to match.
            // int.Parse throws on a non-numeric nickname before any slot is cleared.
            if (!photonView.IsMine) return;
            base.OnPlayerLeftRoom(otherPlayer);

            for (int i = 0; i < TeamAPlayers.Length; i++)
            {
                // A matched slot is zeroed both here and in Manager's name array, and the team and
                // spawned counts drop by one each.
                if (TeamAPlayers[i] == int.Parse(otherPlayer.NickName))
                {
                    FindObjectOfType<Manager>().NoOfTeamAPlayer -= 1;
                    FindObjectOfType<Manager>().TeamAPlayersNames[i] = 0;
                    TeamAPlayers[i] = 0;
                    CountOfPlayersSpawnedIn -= 1;
                }
            }
            for (int i = 0; i < TeamBPlayers.Length; i++)
            {
                if (TeamBPlayers[i] == int.Parse(otherPlayer.NickName))
                {
                    FindObjectOfType<Manager>().NoOfTeamBPlayer -= 1;
                    FindObjectOfType<Manager>().TeamBPlayersNames[i] = 0;
                    TeamBPlayers[i] = 0;
                    CountOfPlayersSpawnedIn -= 1;
                }
            }
        }
        
        [PunRPC]
        private void restart()
        {
            // Runs on every client that receives the restart RPC.
            StartCoroutine(RestartGame());
        }

        /// <summary>
        /// After 7 seconds, hides the win image and zeroes the scores and flags. Clearing
        /// GameAlreadyRunning lets the start check in Update fire again while the spawned count
        /// still meets the requirement.
        /// </summary>
        private IEnumerator RestartGame()
        {
            GameObject.Find("HUD/GameplayStuff/GameInfo").GetComponent<Text>().text = "Restarting Match Soon";
            yield return new WaitForSeconds(7f);
            GameObject.Find("HUD/GameplayStuff/WinImage").GetComponent<Image>().sprite = null;
            GameObject.Find("HUD/GameplayStuff/WinImage").SetActive(false);
            TeamAScore = 0;
            TeamBScore = 0;
            GameEnd = false;
            GameStarted = false;
            GameAlreadyRunning = false;
        }
        [PunRPC]
        private void AllStartSeq()
        {
            // Marks this client as present when the start was broadcast, so CheckWhenJoined sees
            // true and does not treat it as a late joiner.
            JoinedAtStart = true;
            StartCoroutine(InitiateStartSequence());
        }

        private IEnumerator CheckWhenJoined()
        {
            // The half-second wait gives AllStartSeq time to arrive. A client whose flag is still
            // false is shown the in-progress message, which QuickCleanUp clears 1.5 seconds later.
            yield return new WaitForSeconds(0.5f);
            if (JoinedAtStart == false)
            {
                GameObject.Find("HUD/GameplayStuff/GameInfo").GetComponent<Text>().text =
                    "Joined Game Already in Progress";
                StartCoroutine(QuickCleanUp());
            }
        }
        
        /// <summary>
        /// Shows a 2-second message, then counts down from 5. The loop runs while Countdown is at
        /// least 0, and Mathf.Round turns a value of 4.6 into "5" and 0.4 into "0". Only the master
        /// decrements, so other clients show the value streamed to them.
        /// </summary>
        private IEnumerator InitiateStartSequence()
        {
            GameObject.Find("HUD/GameplayStuff/GameInfo").GetComponent<Text>().text =
                "Minimum Requirement Fulfilled";
            yield return new WaitForSeconds(2f);
            GameObject.Find("HUD/GameplayStuff/GameInfo").GetComponent<Text>().text = "Starting Game In";
            Countdown = 5;
            StartCoroutine(FadeOut());
            while (Countdown >= 0)
            {
                if (PhotonNetwork.LocalPlayer.IsMasterClient)
                {
                    Countdown -= Time.deltaTime;
                }
                GameObject.Find("HUD/GameplayStuff/Timer").GetComponent<Text>().text =
                    Mathf.Round(Countdown).ToString();
                yield return null;
            }

            ReadyRPCRecieved = 0;
            GameStarted = true;
            GameAlreadyRunning = true;
            GameObject.Find("HUD/GameplayStuff/Timer").GetComponent<Text>().text = "0";
            GameObject.Find("HUD/GameplayStuff/GameInfo").GetComponent<Text>().text =
                "Game Start!";
            yield return new WaitForSeconds(1f);
            GameObject.Find("HUD/GameplayStuff/GameInfo").GetComponent<Text>().text =
                "";
            GameObject.Find("HUD/GameplayStuff/Timer").GetComponent<Text>().text =
                "";
            // Sending false marks this as a fresh start, so SendPosToMaster zeroes the scores.
            // Every client sends one, which fills the master's ready count.
            photonView.RPC(nameof(CheckReady), RpcTarget.MasterClient, false);
        }
        
        /// <summary>
        /// Waits until the countdown drops below 1, then adds 0.05 alpha per frame to the black
        /// screen. It takes 20 frames from fully clear to opaque, so the speed depends on frame
        /// rate.
        /// </summary>
        private IEnumerator FadeOut()
        {
            while (Countdown >= 1)
            {
                yield return null;
            }
            Debug.Log("Fade Out Start");
            Image Fader = GameObject.Find("HUD/BlackScreen").GetComponent<Image>();
            while (Fader.color.a < 1)
            {
                Fader.color = Fader.color + new Color(0,0,0,0.05f);
                yield return null;
            }
        }
        //Called On All Players
        public void ScoredCheck()
        {
            // Broadcasts Scored so that every client reports ready to the master.
            photonView.RPC(nameof(Scored), RpcTarget.All);
        }
        
        [PunRPC]
        private void Scored()
        {
            Debug.Log("Reached To Scored function");
            // Each client zeroes its own counter and reports with true, so the master keeps the
            // scores. When the goal position is random, each receiving client calls
            // RandomizeGoalPos.
            ReadyRPCRecieved = 0;
            photonView.RPC(nameof(CheckReady), RpcTarget.MasterClient, true);

            if (GoalRandomMap)
            {
                FindObjectOfType<CentralGoal>().RandomizeGoalPos();
            }
        }
        /// <summary>
        /// Runs on the master once per reporting client and expects a GameBall in the scene. A
        /// carried ball is first detached through its carrier's CheckRemoval, and the other clients
        /// get GameAlreadyRunning. For example, with 4 players, the fourth call makes the count 4
        /// and triggers SendPosToMaster.
        /// </summary>
        [PunRPC]
        private void CheckReady(bool Goaled)
        {
            //Detatch Player
            if (FindObjectOfType<GameBall>().Attached == true)
            {
                PhotonView.Find(FindObjectOfType<GameBall>().ConnectPlayerViewID).gameObject.GetComponent<Player>()
                    .CheckRemoval(false);
            }

            photonView.RPC(nameof(GameStartingActive), RpcTarget.Others);
            ReadyRPCRecieved++;
            if (ReadyRPCRecieved == PhotonNetwork.CurrentRoom.PlayerCount)
            {
                photonView.RPC(nameof(SendPosToMaster), RpcTarget.MasterClient, Goaled);
                
            }
        }
        [PunRPC]
        private void GameStartingActive()
        {
            GameAlreadyRunning = true;
        }
        
        /// <summary>
        /// Runs on the master. False means a fresh start, so the scores are zeroed; true keeps them
        /// after a goal.
        /// </summary>
        [PunRPC]
        private void SendPosToMaster(bool Scored)
        {
            Debug.Log("SendPosToMaster");
            int TeamALocationIterator = 0;
            int TeamBLocationIterator = 0;
            
            if (Scored == false)
            {
                TeamAScore = 0;
                TeamBScore = 0;
                GameEnd = false;
            }

            //Position Reset

            for (int i = 0; i < TeamAPlayers.Length; i++)
            {
                // Empty slots are skipped, so spawn locations stay consecutive. For example,
                // TeamAPlayers {1001, 0, 2001} sends locations 0 and 1. Team numbers are 1 for A
                // and 2 for B.
                if (TeamAPlayers[i] != 0)
                {
                    photonView.RPC(nameof(PositionReset), RpcTarget.All, 1, TeamALocationIterator, TeamAPlayers[i]);
                    TeamALocationIterator++;
                }
            }

            for (int i = 0; i < TeamBPlayers.Length; i++)
            {
                if (TeamBPlayers[i] != 0)
                {
                    photonView.RPC(nameof(PositionReset), RpcTarget.All, 2, TeamBLocationIterator, TeamBPlayers[i]);
                    TeamBLocationIterator++;
                }
            }

            // A fresh start without a random goal pins and then launches the ball through
            // WaitASecToThrow. A random goal moves the ball to BallSpawn and stops it, whether or
            // not a goal was scored. A goal without a random goal takes neither branch and leaves
            // the ball where it is.
            if (Scored == false && GoalRandomMap == false)
            {
                StartCoroutine(WaitASecToThrow());

            }
            else if (GoalRandomMap == true)
            {
                FindObjectOfType<GameBall>().transform.position = BallSpawn.transform.position;
                FindObjectOfType<GameBall>().GetComponent<Rigidbody>().velocity = Vector3.zero;
                FindObjectOfType<GameBall>().ColliderResetting();
            }
        }

        [PunRPC]
        private void PositionReset(int team, int location, int PlayerID)
        {
            Debug.Log("Position reset reached");
            // Runs on every client and hands the team, slot index and view ID to that player's
            // IDCheck.
            PhotonView.Find(PlayerID).GetComponent<Player>()
                .IDCheck(team, location, PlayerID); 
        }
        
        /// <summary>
        /// Runs only on the master. For 2.5 seconds it pins the ball 3 units above the central goal
        /// every frame, with zero velocity and its trail off. It then re-enables the trail, calls
        /// RunAway and confirms the fade-in for the master's own player.
        /// </summary>
        private IEnumerator WaitASecToThrow()
        {
            float t = 0;
            while (t < 2.5f)
            {
                FindObjectOfType<GameBall>().BallTrail.enabled = false;
                FindObjectOfType<GameBall>().transform.position =
                    FindObjectOfType<CentralGoal>().transform.position + new Vector3(0, 3, 0);
                FindObjectOfType<GameBall>().GetComponent<Rigidbody>().velocity = Vector3.zero;
                t += Time.deltaTime;
                yield return null;
            }

            FindObjectOfType<GameBall>().BallTrail.enabled = true;
            FindObjectOfType<GameBall>().RunAway();
            FindObjectOfType<ManagerV2>().LocalPlayer.GetComponent<Player>().FadeinConfirm();

        }

        public void SettupMyTeam(string Team, int ID)
        {
            // Hands the team letter and view ID to the master, which owns the rosters.
            photonView.RPC(nameof(SettupTeamMaster), RpcTarget.MasterClient, Team, ID);
        }
        
        [PunRPC]
        private void SettupTeamMaster(string TeamSide, int Viewid)
        {
            // Fills only the first free slot, because setting i to Length ends the loop. For
            // example, {5, 0, 0} with ID 9 becomes {5, 9, 0}. A full roster or a letter other than
            // "A" or "B" leaves everything unchanged.
            if (TeamSide == "A")
            {
                for (int i = 0; i < TeamAPlayers.Length; i++)
                {
                    if (TeamAPlayers[i] == 0)
                    {
                        FindObjectOfType<Manager>().TeamAPlayersNames[i] = Viewid;
                        TeamAPlayers[i] = Viewid;
                        i = TeamAPlayers.Length;
                    }
                }
            }
            else if (TeamSide == "B")
            {
                for (int i = 0; i < TeamBPlayers.Length; i++)
                {
                    if (TeamBPlayers[i] == 0)
                    {
                        FindObjectOfType<Manager>().TeamBPlayersNames[i] = Viewid;
                        TeamBPlayers[i] = Viewid;
                        i = TeamBPlayers.Length;
                    }
                }
            }
        }
        
        /// <summary>
        /// The ball is created by prefab name as a room-owned scene object at BallSpawn. It is
        /// skipped if this client already holds a ball reference.
        /// </summary>
        [PunRPC] public void CreateBall() //MasterClient only
        {
            //For First Master Clients
            if (ActiveWorldBall == null)
            {
                ActiveWorldBall = PhotonNetwork.InstantiateSceneObject(this.GameBall.name, BallSpawn.transform.position, Quaternion.identity, 0);
            }
        }
        [PunRPC]
        public void UpdateScoreUI()
        {
            // Writes the current scores into the HUD texts. The Update comparison calls it
            // locally, and RpcRun calls it on the master.
            GameObject.Find("HUD/ScoreRegionTop/Score_TeamA").GetComponent<Text>().text = TeamAScore.ToString();
            GameObject.Find("HUD/ScoreRegionTop/Score_TeamB").GetComponent<Text>().text = TeamBScore.ToString();
        }

        [PunRPC]
        public void Add()
        {
            // Runs on the master once for each client's Start.
            PlayerCount++;
            CountOfPlayersSpawnedIn++;
        }

        
        private IEnumerator QuickCleanUp()
        {
            yield return new WaitForSeconds(1.5f);
            GameObject.Find("HUD/GameplayStuff/GameInfo").GetComponent<Text>().text = "";
            GameObject.Find("HUD/GameplayStuff/Timer").GetComponent<Text>().text = "";
        }

        //When Somebody Left
        public void RemoveReach(int pos, string team)
        {
            // Only the roster slot is cleared. Unlike OnPlayerLeftRoom, the counts and Manager's
            // name arrays are left unchanged.
            photonView.RPC(nameof(RemoveStart), RpcTarget.MasterClient, pos, team);
        }
        
        [PunRPC]
        private void RemoveStart(int pos, string team)
        {
            if (team == "A")
            {
                // An out-of-range position or an unknown team letter does nothing.
                if (pos >= 0 && pos < TeamAPlayers.Length)
                {
                    TeamAPlayers[pos] = 0;
                }
            }
            else if (team == "B")
            {
                if (pos >= 0 && pos < TeamBPlayers.Length)
                {
                    TeamBPlayers[pos] = 0;
                }
            } 
        }
        
        /// <summary>
        /// Uses the loop flag of the target player's charge sound as its play state: true means
        /// idle. Starting plays the sound once and clears loop; stopping stops it and sets loop
        /// back to true. A repeated call with the same state does nothing.
        /// </summary>
        public void SoundCheck(int ByID, bool SoundState)
        {
            if (SoundState == true && PhotonView.Find(ByID).GetComponent<ChargeSystem>().OnMeChargeSound.loop == true)
            {
                PhotonView.Find(ByID).GetComponent<ChargeSystem>().OnMeChargeSound.Play();
                PhotonView.Find(ByID).GetComponent<ChargeSystem>().OnMeChargeSound.loop = false;
            }
            else if(SoundState == false && PhotonView.Find(ByID).GetComponent<ChargeSystem>().OnMeChargeSound.loop == false)
            {
                PhotonView.Find(ByID).GetComponent<ChargeSystem>().OnMeChargeSound.Stop();
                PhotonView.Find(ByID).GetComponent<ChargeSystem>().OnMeChargeSound.loop = true;
            }
        }
    }
}
