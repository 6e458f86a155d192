/*
 * Drives one networked player in a team ball game: the owning client reads input, moves the
 * Rigidbody, handles air dashes, ball carrying and passing, falling resets and timed buffs, while
 * remote copies only recolour, label and aim from streamed data. State travels three ways:
 * OnPhotonSerializeView streams team flags, name, ball ids and weapon pitch; RPCs carry one-off
 * events such as launches, forces, sounds and ball detachment; and Update polls the GameBall and
 * ManagerV2 scene objects. Start runs first and caches the HUD objects, DefaultSpeed and camera
 * data that Update, FixedUpdate and the buff coroutines read. Update sets the grounded flag and
 * weapon bob target that FixedUpdate and HeadBob consume.
 */
using System.Collections;
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;
using System;
using System.Linq;
using TMPro;


namespace Com.Velderio.SimpleHostile
{

    /// <summary>
    /// Implements IPunObservable so PUN calls OnPhotonSerializeView on this component. Several
    /// public methods only wrap a photonView.RPC call, and their receivers compare a view id so
    /// that only the intended player's owner acts.
    /// </summary>
    public class Player : MonoBehaviourPunCallbacks, IPunObservable
    {

        [Header("Player Important Values")]
        public int SelfViewID;

        /// <summary>
        /// TeamA and TeamB are separate flags and the team logic expects at most one of them to be
        /// set; checks test TeamA first, so with both set TeamA wins for colours and spawn
        /// selection.
        /// </summary>
        public bool TeamA;
        public bool TeamB;
        
        public Vector3 CurrentPos;
        public float speed;
        /// <summary>
        /// Copy of speed taken in Start on the owner; Update returns speed to it whenever no ball
        /// is held.
        /// </summary>
        private float DefaultSpeed;
        public float jumpForce;
        public float BAttachedSpeed;
        /// <summary>
        /// Target x and z that a falling player slides toward; taken from spawn index 1 of the
        /// player's team once y lies between -1 and -1.6.
        /// </summary>
        public Vector3 moveToSpawnBelow;

    
        [HideInInspector]
        public float HMove = 1;
        public float AAndDReduction;
        public float sprintModifier;

 
        public Camera normalCam;
        public Camera weaponCam;
        public GameObject cameraParent;
        public Transform weaponParent;
        public Transform groundDetector;

        public LayerMask ground;


        private float sprintFOVModifier = 1.2f;
        /// <summary>
        /// Scale on baseFOV that FixedUpdate eases both cameras toward; 1 means the field of view
        /// recorded in Start.
        /// </summary>
        public float FOVModifier;

        private ChargeSystem MyChargeScript;
        [HideInInspector]
        public float ChargeMovementMultiplier;


        [Header("IsInParabola Stuff")]
        public bool IsInParabola;
        private Vector3 startPos;
        private Vector3 hit;
        public float distanceOfTravel;
        /// <summary>
        /// Length in seconds of one parabola pass; Animation is wrapped modulo this value and
        /// divided by it to give the fraction along the path.
        /// </summary>
        public float WeirdSpeed;
        public float hieghtOfParabalo;

        public GameObject Pusher;
        /// <summary>
        /// Set in ExecuteParabola from both players' charge values; the launch range scales with
        /// PushPower / 4.
        /// </summary>
        public float PushPower;

        /// <summary>
        /// Ground state from Update's 0.15 raycast; FixedUpdate reads it for drag and the animator,
        /// OnCollisionEnter for ending a launch and ResetAirDah for re-arming the dash.
        /// </summary>
        public bool grounded;

        public GameObject PushingVFX;

        [HideInInspector]
        public ProfileData playerProfile;

        [Header("PlayerSelfStuff")]    
        public GameObject standingCollider;
        public TextMeshPro playerUsername;
        public GameObject mesh;
        public Material Mat_TeamA;
        public Material Mat_TeamB;
        public SkinnedMeshRenderer PlayerMatInput;
        public Sprite TeamAColor;
        public Sprite TeamBColor;
        public string MyUserName;
        public GameObject SoundLocation;
        public GameObject MySound;

        public GameObject PlayerModel;

        [Header("AirDashStuff")]
        public bool AirDashEnable;

        /// <summary>
        /// Raised when an air dash fires and cleared by ResetAirDah after landing.
        /// </summary>
        public bool InAir;

        public float AirDashResetTime;

        public GameObject AirDashParticleEffect;

        [Header("Game Ball Stuff")]
        public bool BallAttached;

        /// <summary>
        /// View id of the scene GameBall, refreshed by Update whenever it differs; DetachBall and
        /// StartBallRemoval find the ball through it.
        /// </summary>
        public int AttachedGameBallViewId;

        public PhysicMaterial PlayerPhysicsMat;

        /// <summary>
        /// HUD indicator found in Start; Update shows it only while no ball is held.
        /// </summary>
        public GameObject OfSUI;

        [HideInInspector]
        public Text ui_username;
        
        //Calc for Weapon and Camera Stuff
        public Rigidbody rig;

        private Vector3 targetWeaponBobPosition;
        private Vector3 weaponParentOrigin;
        private Vector3 weaponParentCurrentPos;

        private float baseFOV;
        /// <summary>
        /// Local camera position captured in Start; FixedUpdate eases both cameras back toward it.
        /// </summary>
        private Vector3 origin;

        private Manager manager;

        //For Illusion Multiplayer
        private bool isAiming;
        /// <summary>
        /// Weapon pitch in degrees received from the stream; RefreshMultiplayerState turns remote
        /// weapons toward it.
        /// </summary>
        private float aimAngle;
        private Vector3 normalCamTarget;
        private Vector3 weaponCamTarget;

        //Calc For Animation
        public Animator anim;
        /// <summary>
        /// Elapsed seconds of the current launch, wrapped by WeirdSpeed; zeroed whenever a launch
        /// starts or ends.
        /// </summary>
        protected float Animation;

        /// <summary>
        /// Phase inputs for HeadBob: idleCounter advances while grounded and still, movementCounter
        /// while grounded and moving.
        /// </summary>
        private float idleCounter;
        private float movementCounter;


        #region POWERUPS
        
        /// <summary>
        /// True while a timed buff coroutine runs.
        /// </summary>
        public bool InPowerUpState;
        private GameObject BuffBox;
        private Text Buff_Name;
        private Text Buff_Time;
        #endregion

        #region PUN IPun Callbacks

        //For sending stuff round

        public void OnPhotonSerializeView(PhotonStream p_stream, PhotonMessageInfo p_message)
        {
            // The owner writes and remote copies read; the seven values must be read in exactly
            // the order and type they are written, so a field added on one side needs the same
            // position on the other.
            if (p_stream.IsWriting)
            {

                // Pitch travels as an int in hundredths of a degree: 35.27 becomes 3527 and reads
                // back as 35.27, while 12.345 becomes 1234 and reads back as 12.34.
                p_stream.SendNext((int)(weaponParent.localEulerAngles.x * 100f));

                p_stream.SendNext(TeamA);

                p_stream.SendNext(TeamB);

                p_stream.SendNext(MyUserName);

                p_stream.SendNext(BallAttached);
                p_stream.SendNext(AttachedGameBallViewId);

                p_stream.SendNext(SelfViewID);




            }
            else
            {
                // Only stored here; RefreshMultiplayerState applies it to the weapon every frame.
                aimAngle = (int)p_stream.ReceiveNext() / 100f;

                TeamA = (bool)p_stream.ReceiveNext();

                TeamB = (bool)p_stream.ReceiveNext();

                MyUserName = (string)p_stream.ReceiveNext();

                BallAttached = (bool)p_stream.ReceiveNext();
                AttachedGameBallViewId = (int)p_stream.ReceiveNext();

                SelfViewID = (int)p_stream.ReceiveNext();


            }
        }

        /// <summary>
        /// Runs on every copy; the part inside the IsMine check wires HUD, cameras and managers for
        /// the local player, so DefaultSpeed, OfSUI and BuffBox stay unset on remote copies, which
        /// never reach the code using them.
        /// </summary>
        [PunRPC]
        void Start()
        {
            MyChargeScript = this.gameObject.GetComponent<ChargeSystem>();
       

            HMove = 1;

            manager = GameObject.Find("Manager").GetComponent<Manager>();

            AirDashEnable = true;

            // Only the owner keeps its camera rig active.
            cameraParent.SetActive(photonView.IsMine);



           

            // Remote copies move the root, the standing collider and every mesh child to layer 0,
            // so layer checks can tell them from the local player's objects.
            if (!photonView.IsMine)
            {
                gameObject.layer = 0;
                standingCollider.layer = 0;
                ChangeLayerRecursively(mesh.transform, 0);
            }

            baseFOV = normalCam.fieldOfView;
            origin = normalCam.transform.localPosition;

            rig = GetComponent<Rigidbody>();

            // weaponParentCurrentPos is the fixed centre that HeadBob offsets from.
            weaponParentOrigin = weaponParent.localPosition;
            weaponParentCurrentPos = weaponParentOrigin;

            //The reference I Ripped it from uses an array of the player objects to know which are the enemies, but i use layers here, so same difference
            if (photonView.IsMine)
            {

 
                
                //The main user shouldnt see themselves.
                if (Camera.main)
                {
                    Camera.main.enabled = false;
                }

                FOVModifier = 1;

         
                // HUD lookups by path; if a path is missing, GetComponent is called on null and
                // Start stops here before the rest of the owner setup.
                ui_username = GameObject.Find("HUD/Username/UserName").GetComponent<Text>();
                ui_username.text = Launcher.myProfile.username;
                playerUsername.gameObject.layer = 9;


                // Sends the profile to all clients, this one included, so every copy sets
                // MyUserName and its label; RunSyncAgain repeats it later.
                photonView.RPC("SyncProfile", RpcTarget.All, Launcher.myProfile.username, Launcher.myProfile.level, Launcher.myProfile.xp);


                AirDashParticleEffect.SetActive(false);

             

                //ICANT USE THE PHOTON ID IN THE PUN3 VERSION, BECAUSE ITS SOMEHOW WILDLY INCERED FROM THE KNOWN VIEW ID

                SelfViewID = this.gameObject.GetComponent<PhotonView>().ViewID;


                // Registers this player's camera and object with scene singletons; Update later
                // reads ManagerV2.LocalPlayer to turn remote name labels toward it.
                FindObjectOfType<RenderPos>().playerCamera = normalCam.transform;


                FindObjectOfType<ManagerV2>().LocalPlayer = this.gameObject;


                OfSUI = GameObject.Find("HUD/OffScreenIndicator");

                PlayerPhysicsMat = standingCollider.GetComponent<CapsuleCollider>().material;

                ChargeMovementMultiplier = 0;

                // Taken after the inspector value is in place; every later change to speed is
                // reverted to this while no ball is held.
                DefaultSpeed = speed;

                BuffBox = GameObject.Find("HUD/Timers Border/BuffBox");
                Buff_Name = GameObject.Find("HUD/Timers Border/BuffBox/BuffName").GetComponent<Text>();
                Buff_Time = GameObject.Find("HUD/Timers Border/BuffBox/BuffTime").GetComponent<Text>();
                // Hidden until a buff arrives; PowerUpPlayer and PowerUpLooping show it and
                // ResetBuffBox hides it.
                BuffBox.SetActive(false);

            }
        }

        /// <summary>
        /// Depth-first walk: sets this transform's layer, then recurses into each child, so the
        /// whole hierarchy under p_trans ends on p_layer.
        /// </summary>
        void ChangeLayerRecursively(Transform p_trans, int p_layer)
        {
            p_trans.gameObject.layer = p_layer;
            foreach (Transform trans in p_trans)
            {
                ChangeLayerRecursively(trans, p_layer);
            }
        }
        #endregion

        [PunRPC]
        void OnCollisionEnter(Collision collision)
        {

            // Collision reactions run only on the owner; remote copies learn the results through
            // the stream and RPCs.
            if (!photonView.IsMine)
            {
                return;
            }

            //Charge Destroy


            if (MyChargeScript.IsCharging && collision.gameObject.tag != "ground" 
                && collision.gameObject.tag != "GameBall" && collision.gameObject.tag != "Player" 
                && collision.gameObject.tag == "ManCWalls" && //Made because i made a new charge explode, which butchered this if statement horridly.
                collision.gameObject.GetComponentInParent<OnWall>().WallTypeOnWall != 1 && collision.gameObject.GetComponentInParent<OnWall>().WallTypeOnWall != 2)
            {
                Debug.Log("Shake the booty");
                // Shakes the owner's camera when a charge hits a ManCWalls object whose
                // OnWall.WallTypeOnWall is neither 1 nor 2.
                normalCam.gameObject.GetComponentInParent<CameraShake>().Shaker();
             
            }

            // Any non-player contact while airborne cancels the launch; flag, velocity, path ends
            // and timer are cleared together so Update's parabola branch stops moving the body.
            if (IsInParabola && !grounded && collision.gameObject.tag != "Player")
            {
                IsInParabola = false;
                gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;

                startPos = Vector3.zero;

                hit = Vector3.zero;

                Animation = 0;
            }

            if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "FatGuyCollider")
            {

                // TeamA == other.TeamB holds for opposite teams when each player has one flag set:
                // A against B gives true == true, B against A gives false == false, while two A
                // players give true == false.
                if (MyChargeScript.IsCharging && TeamA == collision.gameObject.GetComponent<Player>().TeamB )
                {

                    // Calls RecieveExecuteParabola on the struck player's component so the
                    // ExecuteParabola RPC leaves through that player's photonView; passes this
                    // charge's break capacity and amount already broken, which the receiver folds
                    // into PushPower.
                    PhotonView.Find(collision.gameObject.GetComponentInParent<PhotonView>().ViewID).gameObject.GetComponent<Player>().RecieveExecuteParabola(collision.gameObject.GetComponentInParent<PhotonView>().ViewID,
                        MyChargeScript.AmountOfWallCanBeBroken_Current,
                        MyChargeScript.AmountOfWallBroken_Current,
                        SelfViewID,
                        false);

                    Debug.Log("Sent power " + MyChargeScript.AmountOfWallCanBeBroken_Current + " " + MyChargeScript.AmountOfWallBroken_Current);

           

            

                
                    Debug.Log("Parabola Execute Sent");
                    MyChargeScript.ChangeChargeState(false);



                    // Played locally only; the struck player's copies play the same sound id from
                    // ExecuteParabola.
                    SoundMaking(5, 0.2f, 1);


                }

            }

        }

        /// <summary>
        /// Has no ownership check, so it runs on each client whose copy of this player enters an
        /// SCheckG trigger; a TeamA player scores for B and a TeamB player for A, then
        /// ManagerV2.RpcRun is called.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.tag == "SCheckG")
            {
                if (TeamA)
                {
                    FindObjectOfType<ManagerV2>().TeamBScore++;
                }
                else if (TeamB)
                {
                    FindObjectOfType<ManagerV2>().TeamAScore++;
                }

                FindObjectOfType<ManagerV2>().RpcRun();

            }
        }

        // Update is called once per frame
        //PLAYERINPUT STUFFFFFFF
        void Update()
        {
            
            PlayerModel.transform.localRotation = Quaternion.Euler(0,0,0);
            PlayerModel.transform.localPosition = new Vector3(0, -0.95f, 0);
           
            // Remote copies only mirror streamed state: team material, name text, name colour and
            // a label turned toward the local player.
            if (!photonView.IsMine)
            {

                //Sync Team
                if(photonView.gameObject.GetComponent<Player>() != null)
                {
                    //Player on team A
                    if (photonView.gameObject.GetComponent<Player>().TeamA && photonView.gameObject.GetComponent<Player>().PlayerMatInput.sharedMaterial != photonView.gameObject.GetComponent<Player>().Mat_TeamA)
                    {
                        // Assigns the team material whenever the renderer's sharedMaterial is not
                        // that team's asset.
                        photonView.gameObject.GetComponent<Player>().PlayerMatInput.material = photonView.gameObject.GetComponent<Player>().Mat_TeamA;
                    }
                    //Player on team B
                    else if (photonView.gameObject.GetComponent<Player>().TeamB && photonView.gameObject.GetComponent<Player>().PlayerMatInput.sharedMaterial != photonView.gameObject.GetComponent<Player>().Mat_TeamB)
                    {
                        photonView.gameObject.GetComponent<Player>().PlayerMatInput.material = photonView.gameObject.GetComponent<Player>().Mat_TeamB;
                    }
                }


                if (MyUserName != playerUsername.text) {

                    // A client whose label differs from the streamed MyUserName broadcasts
                    // WriteMyUserName; each receiver then copies its own MyUserName into the
                    // label.
                    photonView.RPC("WriteMyUserName", RpcTarget.All, MyUserName);
                }


                if (TeamA && playerUsername.color != Color.green)
                {
                    playerUsername.color = Color.green;
                }
                else if (TeamB && playerUsername.color != Color.blue)
                {
                    playerUsername.color = Color.blue;
                }

                if (FindObjectOfType<ManagerV2>().LocalPlayer != null)
                {
                    // Billboard: the vector to the local player is flattened to the ground plane,
                    // LookRotation aims the label's forward along it, and the extra 180 degree yaw
                    // turns the label around.
                    Vector3 lookPos = FindObjectOfType<ManagerV2>().LocalPlayer.transform.position - playerUsername.rectTransform.position;

                    lookPos.y = 0;

                    playerUsername.rectTransform.rotation = Quaternion.LookRotation(lookPos, Vector3.up) * Quaternion.Euler(0, 180, 0);
                }

            }

        
            
            // Remote copies stop after aiming their weapon; everything below is owner-only input,
            // ball and movement logic.
            if (!photonView.IsMine)
            {
                RefreshMultiplayerState();
                
                return;
            }

            //Find the key used in unity.
            if (PhotonNetwork.LocalPlayer.NickName != SelfViewID.ToString())
            {
                //If no then syncronize it so that it equals our viewid because of some goofball photon bs bug
                //ISSUE: This technically renders all gamecode using photon.pun.Photonnetwork.localplayer.ID obsolete because its all bugged.
                //The INT32 value should equal our view id, however, in reality it seems as if we take the view id and subtract 31, thus end up at 1. Most likely a bug with photon view.
                //      Best case: Normalization to ASSume that this is how it is when sending RPCs
                //      Worst Case: Find out why the view ID is so incorrectly reflected.
                PhotonNetwork.LocalPlayer.NickName = SelfViewID.ToString();

            }

            // Passing needs all four: the local flag, the scene ball marked attached, its
            // ConnectPlayerViewID equal to ours and ManagerV2 allowing passes.
            if (Input.GetKeyDown(KeyCode.E) && BallAttached == true 
                && FindObjectOfType<GameBall>().Attached == true 
                && FindObjectOfType<GameBall>().ConnectPlayerViewID == SelfViewID
                && FindObjectOfType<ManagerV2>().PassingAllowed)
            {
                //Cant break it yet, when RPC is sent, the one receiving it 

                BallAttached = false;

                // DetachBall releases the ball's attachment, parent and kinematic state on every
                // client; PUN runs an All target on the sender at once, so PassBall below acts on
                // a ball already detached here.
                photonView.RPC("DetachBall", RpcTarget.All);


                FindObjectOfType<GameBall>().PassBall(SelfViewID, normalCam.transform.forward, normalCam.transform.position);

                BallAttached = false;
            }

            if (Input.GetKeyDown(KeyCode.P))
            {
                // P makes this client request the master role; ChangeMaster does the same and
                // waits for it.
                PhotonNetwork.SetMasterClient(PhotonNetwork.LocalPlayer);





            }

            
            
            

            //Game Ball Sync stuff

            if (FindObjectOfType<GameBall>() != null && FindObjectOfType<GameBall>().Attached == true &&
                FindObjectOfType<GameBall>().ConnectPlayerViewID == SelfViewID)
            {
                // When the scene ball reports itself attached to our view id, the local flag is
                // raised and the ball is parented to this player so it moves with it.
                BallAttached = true;


                FindObjectOfType<GameBall>().gameObject.transform.SetParent(this.gameObject.transform);


            }

            // This and the next check clear the flag and unparent the ball when the ball
            // disagrees: attached to another view id, or no longer attached while still naming us.
            if (BallAttached == true && FindObjectOfType<GameBall>().Attached == true &&
                FindObjectOfType<GameBall>().ConnectPlayerViewID != this.gameObject.GetComponent<PhotonView>().ViewID)
            {
                BallAttached = false;
                FindObjectOfType<GameBall>().gameObject.transform.parent = null;
            }

            if (BallAttached == true && FindObjectOfType<GameBall>().Attached == false 
                && FindObjectOfType<GameBall>().ConnectPlayerViewID == this.gameObject.GetComponent<PhotonView>().ViewID)
            {
                BallAttached = false;

                FindObjectOfType<GameBall>().gameObject.transform.parent = null;
            }


            // The off-screen indicator shows only while no ball is held; the comparison avoids
            // calling SetActive every frame.
            if (OfSUI.active == BallAttached)
            {
                OfSUI.SetActive(!BallAttached);
            }



            // The HUD image is enabled exactly while a ball is held; it is looked up by path each
            // frame.
            if (GameObject.Find("HUD/BallORNot").GetComponent<Image>().enabled != BallAttached)
            {
                GameObject.Find("HUD/BallORNot").GetComponent<Image>().enabled = BallAttached;
            }



            //Ball's Attached so slow the crap down
            if (BallAttached == true && speed != BAttachedSpeed)
            {
                // Because this reverts any other change while no ball is held, PowerUpLooping
                // rewrites speed every frame; its coroutine resumes after Update, so the next
                // FixedUpdate sees the boosted value.
                speed = BAttachedSpeed;
            }else if(BallAttached != true && speed != DefaultSpeed){
                speed = DefaultSpeed;
            }

            // Keeps AttachedGameBallViewId on the current ball's view id, so DetachBall and
            // StartBallRemoval resolve the right object even before any attachment.
            if (FindObjectOfType<GameBall>() != null && AttachedGameBallViewId != FindObjectOfType<GameBall>().gameObject.GetComponent<PhotonView>().ViewID)
            {
                AttachedGameBallViewId = FindObjectOfType<GameBall>().gameObject.GetComponent<PhotonView>().ViewID;
            }

            //Drop the ball as if a goal was scored
            if (Input.GetKeyDown(KeyCode.Comma))
            {
                // Comma drops the ball with Goaled true, taking the GoalThrow path;
                // StartBallRemoval itself does not check BallAttached, CheckRemoval is the guarded
                // form.
                StartBallRemoval(true);
            }

            //Sound Mute
            if (Input.GetKeyDown(KeyCode.M))
            {
                // Toggles the global AudioListener pause, muting all audio on this client.
                AudioListener.pause = !AudioListener.pause;
            }

            if (MyUserName != playerUsername.text)
            {

                photonView.RPC("WriteMyUserName", RpcTarget.All, MyUserName);
            }

            // Fall handling has bands: between -1 and -1.6 the team's spawn index 1 becomes the
            // slide target; below -1.65 x and z slide toward it; below -25 the body is lifted.
            // Heights from -1.6 to -1.65 match neither of the first two branches.
            if ((transform.position.y < -1 && transform.position.y > -1.6f) == true)
            {
                

                if (TeamA)
                {
                    moveToSpawnBelow = FindObjectOfType<ManagerV2>().TeamASpawnPoints[1].position;
                }
                else if (TeamB)
                {
                    moveToSpawnBelow = FindObjectOfType<ManagerV2>().TeamBSpawnPoints[1].position;
                }
            }
            else if ((transform.position.y < -1.65f) && transform.position != new Vector3(moveToSpawnBelow.x, transform.position.y, moveToSpawnBelow.z) == true)
            {
                
                // The step per frame is deltaTime * 0.7 * speed squared, so faster falls slide
                // harder: at 10 units per second and 60 fps that is 70 / 60, about 1.17 units; at
                // rest nothing moves.
                transform.position = new Vector3(Mathf.MoveTowards(transform.position.x, moveToSpawnBelow.x, Time.deltaTime * 0.7f * rig.velocity.magnitude * rig.velocity.magnitude),
                    transform.position.y, Mathf.MoveTowards(transform.position.z, moveToSpawnBelow.z, Time.deltaTime * 0.7f * rig.velocity.magnitude * rig.velocity.magnitude));
            }


            // Past -25 the player is moved up 79 units with drag off, so -26 becomes 53; only
            // vertical velocity is kept, so sideways motion stops while the fall speed carries
            // over.
            if (this.gameObject.transform.position.y < -25)
            {

                rig.drag = 0;

                Vector3 ResetVector3 = rig.velocity;

                this.gameObject.transform.position = this.transform.position + new Vector3(0, 79f, 0);

                rig.velocity = new Vector3(0, ResetVector3.y, 0);


            }

            // Public snapshot taken after the fall corrections but before the parabola moves the
            // body this frame.
            CurrentPos = this.gameObject.transform.position;

            if (
                IsInParabola
               )
            {

                // Animation wraps at WeirdSpeed, so the fraction passed to MathParabola.Parabola
                // climbs from 0 toward 1 and restarts at 0 if the end test below has not finished
                // the launch; WeirdSpeed 2 after 1.5 seconds gives 0.75.
                Animation += Time.deltaTime;
                Animation %= WeirdSpeed;

                // With PushPower 8 the end point lies twice distanceOfTravel along hit from
                // startPos.
                transform.position = MathParabola.Parabola(
                    startPos,
                    startPos + (hit * distanceOfTravel * (PushPower / 4)),
                    hieghtOfParabalo,
                    Animation / WeirdSpeed);

                Debug.Log(PushPower / 4);
            }


            // Ends the launch within 1 unit of the end point; the hit check skips launches whose
            // fields were already cleared.
            if (hit != Vector3.zero && IsInParabola && Vector3.Distance(transform.position, startPos + (hit * distanceOfTravel * (PushPower / 4))) < 1)
            {
                IsInParabola = false;
                startPos = Vector3.zero;
                hit = Vector3.zero;

                Animation = 0;
            }



            // Update reads input only for bob and jump logic; FixedUpdate reads the axes again for
            // the actual force.
            float hMove = Input.GetAxisRaw("Horizontal") * HMove * AAndDReduction;



            float vMove = Input.GetAxisRaw("Vertical");

            bool IsSprinting = false;
            bool pause = Input.GetKeyDown(KeyCode.Escape);

            //Ground Raycast
            bool isGrounded = Physics.Raycast(groundDetector.position, Vector3.down, .15f, ground);

            bool jump = IsSprinting && isGrounded;

            bool jumppad = vMove > 0 && !jump;
            // Published before the pause override, so grounded keeps the real ground state even
            // while paused.
            grounded = isGrounded;

            if (pause)
            {
                GameObject.Find("Pause").GetComponent<Pause>().TogglePause();
            }

            // Pause.paused is a static flag; while set, input and ground state are zeroed for the
            // rest of this frame.
            if (Pause.paused)
            {
                hMove = 0;
                vMove = 0;
                pause = false;
                isGrounded = false;
                jump = false;
            }

            //Steals jump if player pushes forward and hits ground with jump pad
            if (jump)
            {
                rig.AddForce(Vector3.up * jumpForce);
            }


            // Three bob modes: airborne freezes idleCounter and eases slowly, idle advances at 1
            // radian per second with small amplitude, moving advances at 13.5 or 16 radians per
            // second with larger amplitude and eases five times faster.
            if (!isGrounded)
            {
                HeadBob(idleCounter, 0.01f, 0.01f);
                idleCounter += 0 * Time.deltaTime;
                weaponParent.localPosition = Vector3.MoveTowards(weaponParent.localPosition, targetWeaponBobPosition, Time.deltaTime * 2f * 0.2f);
            }
            else if (hMove == 0 && vMove == 0)
            {
                HeadBob(idleCounter, 0.01f, 0.01f);
                idleCounter += Time.deltaTime;
                weaponParent.localPosition = Vector3.MoveTowards(weaponParent.localPosition, targetWeaponBobPosition, Time.deltaTime * 2f * 0.2f);
            }
            else
            {
                HeadBob(movementCounter, 0.15f, 0.055f);
                movementCounter += Time.deltaTime * (IsSprinting ? 16f : 13.5f);
                weaponParent.localPosition = Vector3.MoveTowards(weaponParent.localPosition, targetWeaponBobPosition, Time.deltaTime * 10f * 0.2f);
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Needs the dash armed, no ball carried and the HUD slider at 0.95 or more; the
                // slider acts as the cooldown meter and is emptied on use.
                if (AirDashEnable == true && !BallAttached && FindObjectOfType<AirDashUI>().AirDashSlider.value >= 0.95f)//Slider Percentage
                {

                    FindObjectOfType<AirDashUI>().AirDashSlider.value = 0;

                    InAir = true;
                    rig.drag = 0;
                    // Cancels any launch first; because IsInParabola was just cleared, the branch
                    // below depends only on grounded, giving an upward impulse of 150 in the air
                    // and 100 on the ground.
                    IsInParabola = false;






                    photonView.RPC("SoundMaking", RpcTarget.All, 3, 0.2f, 2f);

                    if (!grounded && !IsInParabola)
                    {
                        rig.AddForce(Vector3.up * 150, ForceMode.Impulse);
                    }
                    else
                    {
                        rig.AddForce(Vector3.up * 100, ForceMode.Impulse);
                    }

                    // Stays disarmed until ResetAirDah sees a landing at least one second later.
                    AirDashEnable = false;

                    //Particle
                    StartCoroutine(ResetAirDah());

                    AirDashParticleEffect.SetActive(true);
                }
                else
                {
                    // Refusal: calls AirDashUI.RunNope and plays sound id 4 on this client only.
                    FindObjectOfType<AirDashUI>().RunNope();
                    SoundMaking(4, 0.15f, 1);
                }
            }


            

        }

        /// <summary>
        /// Owner-only physics step: builds a horizontal force from input relative to the player's
        /// facing, sets drag from ground state, eases FOV and camera targets and feeds the
        /// animator.
        /// </summary>
        void FixedUpdate()
        {
            if (!photonView.IsMine)
            {
                return;
            }

            
            float hMove = Input.GetAxisRaw("Horizontal") * HMove * AAndDReduction;



            //If they arnt charging, let the player move another direction from the one they are charging in, otherwise, if i dont do this, it would cause bugs with the direction the character is moving while charging
            //Rather than this though, some form of active dummy would be useful, similar to AC, HUD needs to be used for that, some sort of limiter to layerMask
            if (!MyChargeScript.IsCharging)
            {
                // While charging the previous value stays, so the charge keeps its forward drive
                // even if the key is released.
                ChargeMovementMultiplier = Input.GetAxisRaw("Vertical");
            }

            float vMove = ChargeMovementMultiplier;
      
            bool IsSprinting = false;
            bool jump = Input.GetKeyDown(KeyCode.Space);
            bool aim = Input.GetMouseButton(1);

            //Ground Raycast
            bool isGrounded = Physics.Raycast(groundDetector.position, Vector3.down, .2f, ground);

            //SPRINT BREAKS, if moving vertical at all, causes the charge/player movepad to not function
            bool jump2 = jump && isGrounded;

            // True when driving forward on the ground without a jump; used only to block aiming.
            bool jumppad = (vMove > 0 && !jump2 && isGrounded);

            //Handles is you can aim or not. Checks to see if we are on the ground, prevents movepad bug
            isAiming = aim && !jumppad;

            //Hck for now. It will not rebooot in 3.9 that bug
            if (Pause.paused)
            {
                // With both axes zero the force below is zero, and the apply check then passes
                // only when velocity is also zero, so pause adds no movement force.
                hMove = 0;
                vMove = 0;

                isGrounded = false;
                jump2 = false;
                jumppad = false;
                isAiming = false;

            }

            //Cashes our targeted direction/speed variable
            Vector3 targetDirection = Vector3.zero;
            var targetSpeed = speed;
            
 
            //CHANGED TO RELATIVE FORCE STUFF BECAUSE KEYPRESSES ARE IFFY
            targetDirection = new Vector3(hMove* AAndDReduction, 0, vMove);


            // Sideways input meets AAndDReduction three times: in hMove, in this vector and after
            // normalising. With HMove 1, reduction 0.5 and both keys held, (0.25, 0, 1) normalises
            // to about (0.243, 0, 0.970) and x then becomes about 0.121.
            targetDirection.Normalize();

            //Just applies the reduced speed values for A and D to the direction we go towards
            targetDirection.x *= AAndDReduction;

            //Applies movement to our model
            targetDirection = transform.TransformDirection(targetDirection);
         

            // Time.deltaTime returns the fixed step inside FixedUpdate; speed 500, a 0.02 step and
            // sprintModifier 1 give a wanted horizontal velocity of magnitude 10.
            Vector3 force = targetDirection * targetSpeed * Time.deltaTime * sprintModifier;
            //Kinda clutch, not like before, but important. Prevents the objects from going slower than they already are.
            Vector3 thisforce = force - new Vector3(rig.velocity.x,0,rig.velocity.z);


            // Applied only while the wanted magnitude is at least the current total speed,
            // vertical included; thisforce pulls horizontal velocity toward the wanted vector, so
            // above the wanted speed input adds nothing.
            bool TwirlClutcher = force.magnitude >= rig.velocity.magnitude;

            if (TwirlClutcher)
            {

                //Changed the Velocity vector to a forceMode. Prevents some issues with the walls not breaking when too fast. As well as limiting the max speed the player can achieve by making it more like acceleration and less speed upward.
                rig.AddForce(thisforce * 10);
            }

            // Drag is 1 on the ground and 0 in the air, from Update's 0.15 ray rather than this
            // step's 0.2 ray; the force RPCs zero drag, which lasts until the next grounded step.
            if (grounded)
            {
                rig.drag = 1;
            }
            else
            {
                rig.drag = 0;
            }

            //Change FOV
            normalCam.fieldOfView = Mathf.Lerp(normalCam.fieldOfView, baseFOV * FOVModifier, Time.deltaTime * 8f);
            weaponCam.fieldOfView = Mathf.Lerp(weaponCam.fieldOfView, baseFOV * FOVModifier, Time.deltaTime * 8f);

            //Camera Animations That I'll Never Use

            normalCamTarget = Vector3.MoveTowards(normalCam.transform.localPosition, origin, Time.deltaTime);
            // Targets move toward origin by at most deltaTime per step and are written to the
            // cameras in LateUpdate.
            weaponCamTarget = Vector3.MoveTowards(weaponCam.transform.localPosition, origin, Time.deltaTime);


            float sideSpeedTilt;
            float weaponPivotSpeedTilt;

            // Animator blend values come from the smoothed axes on the ground and drop to zero in
            // the air.
            if (isGrounded)
            {
                sideSpeedTilt = Input.GetAxis("Horizontal");
                weaponPivotSpeedTilt = Input.GetAxis("Vertical");
            }
            else
            {
                sideSpeedTilt = 0;
                weaponPivotSpeedTilt = 0;
            }


            anim.SetFloat("Horizontal", sideSpeedTilt);
            anim.SetFloat("Vertical", weaponPivotSpeedTilt);
            anim.SetBool("IsNotGrounded", !grounded);

        }

        /// <summary>
        /// Has no ownership check; on remote copies the targets keep their default zero and the
        /// cameras sit under the deactivated cameraParent.
        /// </summary>
        private void LateUpdate()
        {



            //Camera Applications

            normalCam.transform.localPosition = normalCamTarget;
            weaponCam.transform.localPosition = weaponCamTarget;


        }

        /// <summary>
        /// Remote-only aim: slerps the weapon's world rotation toward a pure pitch of aimAngle at 8
        /// * deltaTime, then restores the local yaw cached first, so only pitch follows the stream.
        /// </summary>
        void RefreshMultiplayerState()
        {
            //Bruh, this didnt hardlock unity whenever you joined a match without a pistol. Ggooooood.

            float cacheEulerY = weaponParent.localEulerAngles.y;


            Quaternion targetRotation = Quaternion.identity * Quaternion.AngleAxis(aimAngle, Vector3.right);


            weaponParent.rotation = Quaternion.Slerp(weaponParent.rotation, targetRotation, Time.deltaTime * 8f);

            Vector3 finalRotation = weaponParent.localEulerAngles;
            //I know that this is usually bad, but this was the fix in that case, because there was nowhere else to push it. I tried. Blame localEulerAngles
            finalRotation.y = cacheEulerY;

            weaponParent.localEulerAngles = finalRotation;

        }


        /// <summary>
        /// After half a second an odd ManagerV2.PlayerCount puts this player on A and an even one
        /// on B, so 3 gives A and 4 gives B; then sets the HUD team sprite and body material and
        /// registers with ManagerV2 by view id.
        /// </summary>
        IEnumerator SettupTeam()
        {

            yield return new WaitForSeconds(0.5f);

            if (FindObjectOfType<ManagerV2>().PlayerCount % 2 != 0)
            {

                TeamA = true;

                GameObject.Find("HUD/Username/TMCOLOR").GetComponent<Image>().sprite = TeamAColor;

                PlayerMatInput.material = Mat_TeamA;

                FindObjectOfType<ManagerV2>().SettupMyTeam("A", this.gameObject.GetComponent<PhotonView>().ViewID);

            }
            else
            {
                


                TeamB = true;

                GameObject.Find("HUD/Username/TMCOLOR").GetComponent<Image>().sprite = TeamBColor;

                PlayerMatInput.material = Mat_TeamB;



                

                FindObjectOfType<ManagerV2>().SettupMyTeam("B", this.gameObject.GetComponent<PhotonView>().ViewID);





            }

           
        }

        /// <summary>
        /// Same setup chosen by number: 1 selects A, 2 selects B, any other value changes nothing;
        /// the other flag is left as it was.
        /// </summary>
        public void SettupTeamFromManager(int Team)
        {
            if (Team == 1)
            {
                TeamA = true;

                GameObject.Find("HUD/Username/TMCOLOR").GetComponent<Image>().sprite = TeamAColor;

                PlayerMatInput.material = Mat_TeamA;

                FindObjectOfType<ManagerV2>().SettupMyTeam("A", this.gameObject.GetComponent<PhotonView>().ViewID);

            }else if(Team == 2)
            {
                TeamB = true;

                GameObject.Find("HUD/Username/TMCOLOR").GetComponent<Image>().sprite = TeamBColor;

                PlayerMatInput.material = Mat_TeamB;

                FindObjectOfType<ManagerV2>().SettupMyTeam("B", this.gameObject.GetComponent<PhotonView>().ViewID);
            }
        }

        /// <summary>
        /// Spawns ManagerV2's SoundMakerWW prefab at this player, plays clip SoundID from its
        /// ListedSounds with the given volume and pitch and hands it DestroyInSec(3). An index
        /// outside the list, such as 6 on six clips, destroys the object and plays nothing.
        /// </summary>
        [PunRPC]
        public void SoundMaking(int SoundID,float Vol, float Pitch)
        {
            GameObject SoundObj = Instantiate(FindObjectOfType<ManagerV2>().SoundMakerWW, this.transform.position, Quaternion.identity);

            var sounds = SoundObj.GetComponent<SoundMakerWW>().ListedSounds;
            if (SoundID < 0 || SoundID >= sounds.Count())
            {
                Destroy(SoundObj);
                return;
            }

            SoundObj.GetComponent<AudioSource>().clip = sounds[SoundID];

           

            SoundObj.GetComponent<SoundMakerWW>().VolAdj(Vol);

            SoundObj.GetComponent<AudioSource>().pitch = Pitch;
            SoundObj.GetComponent<AudioSource>().Play();

            SoundObj.GetComponent<SoundMakerWW>().DestroyInSec(3);
        }

        /// <summary>
        /// Finds an AudioSource by view id: enabling plays it and clears looping, disabling stops
        /// it and sets looping.
        /// </summary>
        [PunRPC]
        private void Sound(int ObjectM, bool Enable)
        {
            if (Enable == true)
            {

                PhotonView.Find(ObjectM).GetComponent<AudioSource>().Play();
                PhotonView.Find(ObjectM).GetComponent<AudioSource>().loop = false;
            }
            else
            {
                PhotonView.Find(ObjectM).GetComponent<AudioSource>().Stop();
                PhotonView.Find(ObjectM).GetComponent<AudioSource>().loop = true;



            }
        }

        /// <summary>
        /// Hides the dash particles after one second, then polls grounded each frame and re-arms
        /// only after landing, so a second dash needs ground contact.
        /// </summary>
        IEnumerator ResetAirDah()
        {

            yield return new WaitForSeconds(1);

            AirDashParticleEffect.SetActive(false);



            while (!grounded)
            {

                yield return null;

            }


            InAir = false;

            AirDashEnable = true;

        }

        /// <summary>
        /// Guarded entry that starts a removal only while a ball is held.
        /// </summary>
        public void CheckRemoval(bool goaled)
        {
            if (BallAttached)
            {
                StartBallRemoval(goaled);
            }
        }

        /// <summary>
        /// Clears the flag, detaches the ball on all clients, then tells the ball found by
        /// AttachedGameBallViewId to run GoalThrow for a goal or RunAway otherwise.
        /// </summary>
        public void StartBallRemoval(bool Goaled)
        {
          
            BallAttached = false;

            photonView.RPC("DetachBall", RpcTarget.All);


            if (Goaled)
            {
                PhotonView.Find(AttachedGameBallViewId).gameObject.GetComponent<GameBall>().GoalThrow();
            }
            else if(Goaled == false)
            {
                PhotonView.Find(AttachedGameBallViewId).gameObject.GetComponent<GameBall>().RunAway();
                
            }
        }

        /// <summary>
        /// Runs on every client and finds the ball through this copy's AttachedGameBallViewId,
        /// which the owner streams, so remote copies use the id the owner last sent.
        /// </summary>
        [PunRPC]
        private void DetachBall()
        {

            PhotonView.Find(AttachedGameBallViewId).gameObject.GetComponent<GameBall>().Attached = false;

            PhotonView.Find(AttachedGameBallViewId).transform.parent = null;

            PhotonView.Find(AttachedGameBallViewId).gameObject.GetComponent<GameBall>().KinematicActive = false;
        }

        [PunRPC]
        private void EnableBallCollider()
        {

        }

        IEnumerator ResetBallCollider()
        {

            yield return new WaitForSeconds(0.25f);

            

            
        }

        /// <summary>
        /// Parents the object with view id Child under this player on each receiving client.
        /// </summary>
        [PunRPC]
        private void SetParent(int Child)
        {
            

            PhotonView.Find(Child).gameObject.transform.SetParent(this.gameObject.transform);
        }

        /// <summary>
        /// Target is weaponParentCurrentPos plus x = cos(p_z) * p_x_intensity and y = sin(2 * p_z)
        /// * p_y_intensity, a figure-eight over one cycle; aiming scales both by 0.1. Moving at p_z
        /// 0 gives x 0.15 and y 0, or 0.015 when aiming.
        /// </summary>
        private void HeadBob(float p_z, float p_x_intensity, float p_y_intensity)
        {
        

            float aimingStrength = 1f;
            if (isAiming)
            {
                aimingStrength = 0.1f;
            }

            targetWeaponBobPosition = weaponParentCurrentPos + new Vector3(Mathf.Cos(p_z) * p_x_intensity * aimingStrength, Mathf.Sin(p_z * 2f) * p_y_intensity * aimingStrength, 0);





        }

        /// <summary>
        /// Runs on every client for this player's copy: stores the profile, sets MyUserName and the
        /// label, then colours it green for A or blue for B; with no team the colour stays.
        /// </summary>
        [PunRPC]
        void SyncProfile(string p_username, int p_level, int p_xp)
        {
            playerProfile = new ProfileData(p_username, p_level, p_xp);
            MyUserName = p_username;


            playerUsername.text = playerProfile.username;
            

            if (TeamA)
            {
                playerUsername.color = Color.green;
            }
            else if (TeamB)
            {
                playerUsername.color = Color.blue;
            }
        }

        /// <summary>
        /// Skips the owner's copy; elsewhere copies the streamed MyUserName into the label and
        /// reapplies the team colour.
        /// </summary>
        [PunRPC]
        void WriteMyUserName(string Name)
        {
            if (!photonView.IsMine)
            {
                playerUsername.text = MyUserName;

                if (TeamA)
                {
                    playerUsername.color = Color.green;
                }
                else if (TeamB)
                {
                    playerUsername.color = Color.blue;
                }
            }

        }

        /// <summary>
        /// Spawns PushingVFX at this player, facing the same way as the object with view id HitID.
        /// </summary>
        [PunRPC]
        private void ChargeHitExplosion(int HitID)
        {
            Instantiate(PushingVFX, transform.position, Quaternion.LookRotation(PhotonView.Find(HitID).transform.forward));
        }

        //A function ran at initialization to make sure that the local player and enemy player data is the same. SORRY FOR THE BRUTE FORCE BUT THIS IS IMPORTANT
        //25 ping would get for everyone but the person whos local
        public void RunSyncAgain()
        {
            // Owner-only resend of SyncProfile for copies that missed the first one.
            if (photonView.IsMine)
            {
                photonView.RPC("SyncProfile", RpcTarget.All, Launcher.myProfile.username, Launcher.myProfile.level, Launcher.myProfile.xp);

            }
        }

        /// <summary>
        /// Every client receives it, but only the owner of the matching view id moves, passing team
        /// and spawn index on.
        /// </summary>
        [PunRPC]
        public void IDCheck(int t, int p, int MyID)
        {
            if(MyID == this.gameObject.GetComponent<PhotonView>().ViewID && photonView.IsMine == true)
            {
                GameStartPositions(t, p);
            }
        }
 
        /// <summary>
        /// Clears launch and velocity first so neither the parabola nor old momentum moves the
        /// player off the spawn. Team 1 uses TeamASpawnPoints[pos], team 2 TeamBSpawnPoints[pos],
        /// other values keep the position; the body then yaws toward CentralGoal at its own height
        /// and the camera looks straight at it.
        /// </summary>
        private void GameStartPositions(int team, int pos)
        {
            IsInParabola = false;
            rig.velocity = Vector3.zero;
            

            if(team == 1)
            {
               
                transform.position = FindObjectOfType<ManagerV2>().TeamASpawnPoints[pos].position;
            }
            else if(team == 2)
            {
                transform.position = FindObjectOfType<ManagerV2>().TeamBSpawnPoints[pos].position;
            }

            transform.LookAt(new Vector3(FindObjectOfType<CentralGoal>().gameObject.transform.position.x, transform.position.y, FindObjectOfType<CentralGoal>().gameObject.transform.position.z));
            normalCam.transform.LookAt(FindObjectOfType<CentralGoal>().transform.position);

            StartCoroutine(FadeIn());
        }

        /// <summary>
        /// Lowers the BlackScreen alpha by 0.05 per frame until it is no longer positive; from
        /// opaque that takes about 20 frames whatever the frame time.
        /// </summary>
        IEnumerator FadeIn()
        {
            Image Fader = GameObject.Find("HUD/BlackScreen").GetComponent<Image>();

            while (Fader.color.a > 0)
            {
                Fader.color -= new Color(0, 0, 0, 0.05f);

                yield return null;

            }
        }

        public void FadeinConfirm()
        {
            StartCoroutine(FadeIn());
        }

        /// <summary>
        /// Broadcasts an explosion force for the player with view id ID; only that player's owner
        /// applies it.
        /// </summary>
        public void ForceApplyRPCRunner(Vector3 targetObject, float ForceValue, int ID, float Radius)
        {
        
                photonView.RPC("ApplyForceToMe", RpcTarget.All, targetObject, ForceValue, ID, Radius);
        
        }

        [PunRPC]
        void ApplyForceToMe(Vector3 Target, float Force, int ID, float Radius)
        {
            if(ID == gameObject.GetComponent<PhotonView>().ViewID && photonView.IsMine)
            {
                // Zeroed so drag does not damp the push until the next grounded physics step.
                rig.drag = 0;

                rig.AddExplosionForce(Force, Target, Radius);
            }
        }




        /// <summary>
        /// Owner-only: requests the master role and, once granted, reconnects the ball to this
        /// player.
        /// </summary>
        public void ChangeMaster()
        {
            if (!photonView.IsMine)
            {
                return;
            }

            StartCoroutine(MasterChangeCheck());
        }

        IEnumerator MasterChangeCheck()
        {
            PhotonNetwork.SetMasterClient(PhotonNetwork.LocalPlayer);



            // The master switch completes later, so this polls each frame until the local player
            // is master before calling ReceiveConnectBall.
            while (PhotonNetwork.LocalPlayer.IsMasterClient == false)
            {

                yield return null;

            }

            //Testing. If the ball is supposed to be with us then we run the code to connect it.
            FindObjectOfType<GameBall>().ReceiveConnectBall(SelfViewID);
        }


        /// <summary>
        /// Call it on the target player's component so the RPC leaves through that player's
        /// photonView and reaches its copy on every client.
        /// </summary>
        public void RecieveExecuteParabola(int PersonToExecute, int PPCanBroke, float PPBroke, int PlayerWhoPushed, bool wall)
        {
            photonView.RPC("ExecuteParabola", RpcTarget.All, PersonToExecute, PPCanBroke, PPBroke, PlayerWhoPushed, wall);
        }

        [PunRPC]
        void ExecuteParabola(int PersonToExecute, int PPCanBroke, float PPBroke, int PlayerWhoPushed,bool WallExplodee)
        {


            // Each client's copy of the targeted player passes this check, so position, direction
            // and PushPower are set on all copies; only the owner's Update then drives the motion.
            if (PersonToExecute == gameObject.GetComponent<PhotonView>().ViewID)
            {
                if(!WallExplodee)
                    SoundMaking(5, 0.2f, 1);

                startPos = transform.position;

                // A player naming itself as pusher travels backwards along its own facing;
                // otherwise it travels along the pusher's facing.
                if (PersonToExecute == PlayerWhoPushed)
                {
                    hit = -PhotonView.Find(PlayerWhoPushed).gameObject.transform.forward;
                }
                else
                {
                    hit = PhotonView.Find(PlayerWhoPushed).gameObject.transform.forward;
                }

                Pusher = PhotonView.Find(PlayerWhoPushed).gameObject;

                Animation = 0;

                // Adds this player's own leftover charge capacity to four times the pusher's: own
                // 3 minus 1 is 2, pusher 2 minus 0.5 is 1.5, times 4 is 6, so PushPower is 8 and
                // the range is twice distanceOfTravel.
                PushPower = MyChargeScript.AmountOfWallCanBeBroken_Current - MyChargeScript.AmountOfWallBroken_Current + ((PPCanBroke - PPBroke) * 4);

                // Every client runs this for its copy of the pushed player; only the owner's copy
                // sends the effect and lets the ball go.
                if (photonView.IsMine)
                    photonView.RPC("ChargeHitExplosion", RpcTarget.All, Pusher.GetComponentInParent<PhotonView>().ViewID);

                IsInParabola = true;

                // Only the owner drops a carried ball, as a runaway rather than a goal, and only
                // when the launch is not from a wall.
                if (BallAttached && !WallExplodee && photonView.IsMine)
                {
                    StartBallRemoval(false);
                }
            }
        }

        /// <summary>
        /// Broadcasts a plain force for the player with view id ID; only its owner applies it, with
        /// drag zeroed, as one AddForce in the default force mode.
        /// </summary>
        public void ApplyMovementForce(Vector3 Direction, float ForceValue, int ID)
        {
            photonView.RPC("ApplyMovementForceToMe", RpcTarget.All, Direction, ForceValue, ID);
        }

        [PunRPC]
        void ApplyMovementForceToMe(Vector3 Direction, float Force, int ID)
        {
            if (ID == gameObject.GetComponent<PhotonView>().ViewID && photonView.IsMine)
            {
                rig.drag = 0;
                rig.AddForce(Direction * Force);
            }
        }

        public void PowerUpPlayerReceieve(int PlayerID, string WhatPowerUp, float Amount, float LastingTime)
        {
            
            photonView.RPC("PowerUpPlayer", RpcTarget.All, PlayerID, WhatPowerUp, Amount, LastingTime);
        }

        /// <summary>
        /// Amount is a percentage. AirDash adds Amount / 100 to the dash slider, so 50 adds 0.5;
        /// Charge adds it to ChargeTimer capped at 1, so 0.8 becomes 1; Bullet adds that fraction
        /// of CurrentWallTimer to cTime and grows Dt by it, so Dt 4 with 25 becomes 5. Any other
        /// name starts the timed coroutine.
        /// </summary>
        [PunRPC]
        public void PowerUpPlayer(int PlayerID, string WhatPowerUp, float Amount, float LastingTime)
        {
            if (PlayerID == gameObject.GetComponent<PhotonView>().ViewID && photonView.IsMine)
            {
                if(WhatPowerUp == "AirDash")
                {
                    FindObjectOfType<AirDashUI>().AirDashSlider.value += Amount / 100;
                    BuffBox.SetActive(true);
                    Buff_Name.text = "Air Dash Refilled";
                    Buff_Time.text = "";
                    StartCoroutine(ResetBuffBox(false, 0));

                }else if(WhatPowerUp == "Charge")
                {
                    MyChargeScript.ChargeTimer += Amount / 100;
                    if (MyChargeScript.ChargeTimer > 1)
                    {
                        MyChargeScript.ChargeTimer = 1;
                    }

                    BuffBox.SetActive(true);
                    Buff_Name.text = "Charge Refilled";
                    Buff_Time.text = "";
                    StartCoroutine(ResetBuffBox(false, 0));
                }
                else if (WhatPowerUp == "Bullet")
                {
                    gameObject.GetComponent<WallCreaterDestroyer>().cTime += (Amount / 100) * gameObject.GetComponent<WallCreaterDestroyer>().CurrentWallTimer;
                    gameObject.GetComponent<WallCreaterDestroyer>().Dt += (Amount / 100) * gameObject.GetComponent<WallCreaterDestroyer>().Dt;

                    BuffBox.SetActive(true);
                    Buff_Name.text = "Walls Recharged";
                    Buff_Time.text = "";
                    StartCoroutine(ResetBuffBox(false, 0));
                }
                else
                {
                    InPowerUpState = true;
                    StartCoroutine(PowerUpLooping(WhatPowerUp, Amount, LastingTime));
                }
            }
        }

        /// <summary>
        /// BaseSpeed multiplies the speed captured at start by Amount every frame and restores it
        /// after LastingTime; WallScale sets WallScaleToSend to Amount and back to 1. An unmatched
        /// name clears InPowerUpState at once.
        /// </summary>
        IEnumerator PowerUpLooping(string PowerUpType, float Amount, float LastingTime)
        {

            float t = 0;

            if(PowerUpType == "BaseSpeed")
            {

                BuffBox.SetActive(true);
                Buff_Name.text = "Speed Increased";

                float BaseSpeed = speed;
                float NewSpeed = speed;

                while (t < LastingTime)
                {
                    t += Time.deltaTime;



                    // Shows whole seconds left: LastingTime 10 at t 3.6 shows 6, since Round gives
                    // 4.
                    Buff_Time.text = (LastingTime - Mathf.Round(t)).ToString();

                    // A new ResetBuffBox starts every frame with the time left; they all finish
                    // near the buff's end, and the first to finish hides the box.
                    StartCoroutine(ResetBuffBox(true, LastingTime - t));

                    speed = NewSpeed * Amount;



                    yield return null;
                }

                // Restores the pre-buff value; Update then holds speed on DefaultSpeed or
                // BAttachedSpeed.
                speed = BaseSpeed;




            }

            else if(PowerUpType == "WallScale")
            {
                BuffBox.SetActive(true);
                Buff_Name.text = "Wall Scale Increased";

                while (t < LastingTime)
                {
                    t += Time.deltaTime;



                    Buff_Time.text = (LastingTime - Mathf.Round(t)).ToString();

                    StartCoroutine(ResetBuffBox(true, LastingTime - t));

                    gameObject.GetComponent<WallCreaterDestroyer>().WallScaleToSend = 1 * Amount;



                    yield return null;
                }

                gameObject.GetComponent<WallCreaterDestroyer>().WallScaleToSend = 1;
            }

            InPowerUpState = false;
        }

        /// <summary>
        /// Hides BuffBox after one second for instant buffs, or after RemainingTime counted down by
        /// per-frame deltaTime for timed ones.
        /// </summary>
        IEnumerator ResetBuffBox(bool Timer, float RemainingTime)
        {

            if (!Timer)
            {
                yield return new WaitForSeconds(1f);
            }
            else
            {
                while (RemainingTime > 0)
                {
                    RemainingTime -= Time.deltaTime;
                    yield return null;
                }
            }

            BuffBox.SetActive(false);
        }

    }

}
