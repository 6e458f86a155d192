/*
 * Drives the local player's view and targeting each frame. Mouse movement yaws the player
 * transform and pitches the main camera within a limit, the weapon camera copies that rotation,
 * and Escape toggles the shared cursor lock. It also places screen icons over visible teammates
 * listed by ManagerV2. It runs a lock-on too: a forward ray picks an enemy player, ball or dummy,
 * holding a charge locks it and turns the body toward it, and an RPC tells other clients when a
 * target is locked or released. Only the owning client does this work, and only while unpaused;
 * other clients just receive the RPC.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Com.Velderio.SimpleHostile
{
    public class Look : MonoBehaviourPunCallbacks, IPunObservable
    {

        #region Private Fields
        //player turning and looking

        public Transform player;
        public Transform normalCam;
        public Transform weaponCam;
        public Transform weapon;
        public float xSensitivity;
        public float ySensitivity;
        public float maxAngle;
        public static bool cursorLocked = true;
        /// <summary>
        /// Camera rotation captured in Start. SetY measures the pitch limit against it, so maxAngle
        /// is degrees away from this starting pose in any direction.
        /// </summary>
        private Quaternion camCenter;
        private Player Myplayer;
        private ChargeSystem MyCharge;
        #endregion

        //lock on targeting

        //locking on
        private bool LockedOn = false;
        private GameObject LockedTarget;
        public float LockOnPower = 50f;
        private GameObject LockedOnObjectUI;
        //activate lock on
        private float ActiveMouse = 1f;
        public bool ChargeLockingActive = true;

        /// <summary>
        /// Scale of the first teammate icon at start. Both the teammate icons and the lock-on
        /// marker are scaled from it by distance.
        /// </summary>
        private Vector2 DefaultIconSize;
        //team mate icons 
        private bool ToggleTeamMatesIcons;
        /// <summary>
        /// Filled in Start with three HUD icons. Slot i of the team array drives icon i, so team
        /// arrays are expected to hold at most three entries.
        /// </summary>
        private List<GameObject> TeamMateIcon = new List<GameObject>();

        #region MonoBehaviour CallBacks

        /// <summary>
        /// Team view-ID array last taken from ManagerV2. The != tests in Update compare array
        /// references, so icons are recolored only when the manager hands over a different array
        /// instance.
        /// </summary>
        private int[] myTeam;
        void Start()
        {

            camCenter = normalCam.localRotation;
            Myplayer = gameObject.GetComponent<Player>();
            ToggleTeamMatesIcons = true;
            ChargeLockingActive = true;
            MyCharge = gameObject.GetComponent<ChargeSystem>();
            // HUD lookups happen only for the owner, because Update returns before using them on
            // other clients.
            if (photonView.IsMine)
            {
                LockedOnObjectUI = GameObject.Find("HUD/LockedOnUi");
                TeamMateIcon.Add(GameObject.Find("HUD/TeamMateUI"));
                TeamMateIcon.Add(GameObject.Find("HUD/TeamMateUI (1)"));
                TeamMateIcon.Add(GameObject.Find("HUD/TeamMateUI (2)"));
                // Reads icon 0, so the first teammate icon must exist under HUD when this runs.
                DefaultIconSize = TeamMateIcon[0].GetComponent<RectTransform>().localScale;
            }

        }

        public void OnPhotonSerializeView(PhotonStream p_stream, PhotonMessageInfo p_message)
        {
            if (p_stream.IsWriting)
            {

            }
            else
            {

            }
        }

#endregion

        #region Private Methods
        void Update()
        {
            if (!photonView.IsMine)
            {
                return;
            }
            if (Pause.paused)
            {
                return;
            }
            // Charging slows looking to 60 percent. This is recomputed before SetY and SetX read
            // it.
            if (gameObject.GetComponent<ChargeSystem>().IsCharging)
            {
                ActiveMouse = 0.6f;
            }
            else
            {
                ActiveMouse = 1f;
            }
            SetY();
            SetX();

            UpdateCursorLock();
            // Copied after both look steps so the weapon camera matches this frame's final camera
            // rotation.
            weaponCam.rotation = normalCam.rotation;




            if (Input.GetKeyDown(KeyCode.U))
            {
                ToggleTeamMatesIcons = !ToggleTeamMatesIcons;
            }
            if (ToggleTeamMatesIcons)
            {
                // Green marks team A icons and light blue team B. If neither team flag is set,
                // myTeam keeps its earlier value.
                if (Myplayer.TeamA && myTeam != FindObjectOfType<ManagerV2>().TeamAPlayers)
                {
                    myTeam = FindObjectOfType<ManagerV2>().TeamAPlayers;
                    foreach (GameObject g in TeamMateIcon)
                    {
                        g.GetComponent<Image>().color = Color.green;
                    }
                }
                else if (Myplayer.TeamB && myTeam != FindObjectOfType<ManagerV2>().TeamBPlayers)
                {
                    myTeam = FindObjectOfType<ManagerV2>().TeamBPlayers;
                    foreach (GameObject g in TeamMateIcon)
                    {
                        g.GetComponent<Image>().color = new Color(0.42f, 0.72f, 1f, 1f);
                    }
                }



                // Zero entries are treated as empty slots and skipped, as is the player's own view
                // ID; both hide their icon.
                for (int i = 0; i < myTeam.Length; i++)
                {
                    if (myTeam[i] != 0 && myTeam[i] != Myplayer.SelfViewID)
                    {

                        GameObject TeamMate = PhotonView.Find(myTeam[i]).gameObject;
                        Vector3 relativePosition = TeamMate.transform.position - transform.position;
                        // Compares the angle between the camera's forward and the direction to the
                        // teammate, in degrees, with the camera's fieldOfView value. With 60, a
                        // teammate 45 degrees off-centre passes and one at 70 hides its icon.
                        if (Vector3.Angle(relativePosition, normalCam.forward) < normalCam.GetComponent<Camera>().fieldOfView)
                        {
                            
                            RaycastHit hit;

                            // The ray starts at the camera, but its direction runs from this
                            // object's position to the teammate. When it hits nothing within 500
                            // units, the icon keeps its previous state.
                            if (Physics.Raycast(normalCam.position, relativePosition, out hit, 500f))
                            {

                                // The icon shows only when the first thing hit is not tagged
                                // Player, and hides when it is.
                                if (hit.transform.gameObject.tag != "Player")
                                {
                                    TeamMateIcon[i].GetComponent<Image>().enabled = true;
                                    // Placed 1.5 units above the teammate's origin and converted
                                    // to screen pixels by the player's camera.
                                    TeamMateIcon[i].transform.position = Myplayer.normalCam.WorldToScreenPoint(TeamMate.transform.position + new Vector3(0, 1.5f, 0));
                                    // Scale falls with distance: at 10 units the icon has its
                                    // default size, at 20 half of it, at 5 double.
                                    TeamMateIcon[i].GetComponent<RectTransform>().localScale = DefaultIconSize * 10f / Vector3.Distance(TeamMate.transform.position, transform.position);
                                }
                                else
                                {
                                    TeamMateIcon[i].GetComponent<Image>().enabled = false;
                                }
                            }


                        }
                        else
                        {
                            TeamMateIcon[i].GetComponent<Image>().enabled = false;
                        }

                    }
                    else
                    {
                        TeamMateIcon[i].GetComponent<Image>().enabled = false;
                    }
                }


            }
            else
            {
                // With icons toggled off, all three are hidden every frame.
                TeamMateIcon[0].GetComponent<Image>().enabled = false;
                TeamMateIcon[1].GetComponent<Image>().enabled = false;
                TeamMateIcon[2].GetComponent<Image>().enabled = false;
            }




            if (Input.GetKeyDown(KeyCode.L))
            {
                ChargeLockingActive = !ChargeLockingActive;
            }

            // Lock-on runs only while it is enabled with L and the player holds no ball. Otherwise
            // the final branch releases it.
            if (ChargeLockingActive && !Myplayer.BallAttached)
            {
                

                RaycastHit hit;

                // Scanning stops once locked, so the target chosen before the charge stays fixed
                // until release.
                if (!LockedOn)
                {
                    if (Physics.Raycast(normalCam.position, normalCam.forward, out hit, 200f))
                    {
                        // && binds tighter than ||, so this reads as (Player tag and the target's
                        // TeamA equal to own TeamB) or GameBall or Dummy. The tag comes from the
                        // object the ray hit, while the team flag comes from the nearest Player in
                        // its parents.
                        if (hit.transform.gameObject.tag == "Player" && hit.transform.GetComponentInParent<Player>().TeamA == Myplayer.TeamB || hit.transform.gameObject.tag == "GameBall" || hit.transform.gameObject.tag == "Dummy")
                        {
                            LockedTarget = hit.transform.gameObject;
                            LockedOnObjectUI.transform.position = Myplayer.normalCam.WorldToScreenPoint(LockedTarget.transform.position + new Vector3(0, 2, 0));
                            // The candidate marker sits 2 units above the target and uses factor
                            // 6, so at 6 units it has the default icon size.
                            LockedOnObjectUI.GetComponent<RectTransform>().localScale = DefaultIconSize * 6f / Vector3.Distance(LockedTarget.transform.position, transform.position);
                            LockedOnObjectUI.GetComponent<Image>().enabled = true;
                            if (hit.transform.tag == "GameBall")
                            {
                                LockedOnObjectUI.GetComponent<Image>().color = Color.yellow;
                            }
                            else
                            {
                                LockedOnObjectUI.GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f, 1);
                            }
                            

                            
                        }
                        else
                        {
                            LockedTarget = null;
                            LockedOnObjectUI.GetComponent<Image>().enabled = false;

                        }

                    }
                    else
                    {
                        LockedTarget = null;
                        LockedOnObjectUI.GetComponent<Image>().enabled = false;
                    }
                }
                // A lock starts on the first charging frame that has a candidate from the scan.
                // The marker turns red and other clients are told which view ID is now targeted.
                if (MyCharge.IsCharging && !LockedOn && LockedTarget != null)
                {
                    LockedOn = true;
                    // Sent on this object's view to every other client; each compares the ID with
                    // its own local player in CheckIfILockedOn.
                    photonView.RPC("CheckIfILockedOn", RpcTarget.Others, LockedTarget.GetComponentInParent<PhotonView>().ViewID,true);
                    LockedOnObjectUI.transform.position = Myplayer.normalCam.WorldToScreenPoint(LockedTarget.transform.position + new Vector3(0, 2, 0));
                    LockedOnObjectUI.GetComponent<Image>().enabled = true;
                    LockedOnObjectUI.GetComponent<Image>().color = Color.red;
                    LockedOnObjectUI.GetComponent<RectTransform>().localScale = DefaultIconSize * 6f / Vector3.Distance(LockedTarget.transform.position, transform.position);



                }
                else if (!MyCharge.IsCharging && LockedOn)
                {

                    // Releasing the lock sends false so the target's warning icon clears; a target
                    // destroyed or gone during the charge gets nothing.
                    if (LockedTarget != null)
                        photonView.RPC("CheckIfILockedOn", RpcTarget.Others, LockedTarget.GetComponentInParent<PhotonView>().ViewID, false);
                    LockedOn = false;
                    LockedTarget = null;


                }
                // This also runs on the locking frame, so marker tracking and the body turn start
                // at once. Each charging frame keeps the marker on the target and turns this
                // object's yaw toward it.
                if (MyCharge.IsCharging && LockedTarget != null)
                {
                    LockedOnObjectUI.transform.position = Myplayer.normalCam.WorldToScreenPoint(LockedTarget.transform.position + new Vector3(0, 2, 0));
                    LockedOnObjectUI.GetComponent<RectTransform>().localScale = DefaultIconSize * 6f / Vector3.Distance(LockedTarget.transform.position, transform.position);
                    Quaternion lookOnLook = Quaternion.LookRotation(LockedTarget.transform.position - transform.position, Vector3.up);
                    // Zeroing x and z keeps only yaw so the body never tilts; normalising makes it
                    // a unit rotation again.
                    lookOnLook.x = 0f;
                    lookOnLook.z = 0f;
                    lookOnLook = Quaternion.Normalize(lookOnLook);
                    // RotateTowards caps the turn at LockOnPower degrees per second. With 50 and a
                    // 0.02 s frame, that is at most 1 degree per frame.
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, lookOnLook, Time.deltaTime * LockOnPower);


                }
                

            }
            else if (!ChargeLockingActive || Myplayer.BallAttached)
            {
                // Turning lock-on off or picking up the ball mid-lock sends the same release
                // message, so the target's warning does not stay on.
                if (LockedOn && LockedTarget != null)
                    photonView.RPC("CheckIfILockedOn", RpcTarget.Others, LockedTarget.GetComponentInParent<PhotonView>().ViewID, false);
                LockedOn = false;
                if (LockedOnObjectUI.GetComponent<Image>().enabled)
                {
                    LockedOnObjectUI.GetComponent<Image>().enabled = false;
                    
                }
            }
            

        }

        void SetY()
        {
            // Rotating about the negative right axis makes upward mouse movement raise the view.
            // For example, Mouse Y 1, ySensitivity 200, a 0.02 s frame and ActiveMouse 1 give a 4
            // degree step.
            Quaternion reletive = Quaternion.AngleAxis(Input.GetAxis("Mouse Y") * ySensitivity * Time.deltaTime * ActiveMouse, -Vector3.right);
            Quaternion target = normalCam.localRotation * reletive;
            // A step that would reach maxAngle or more from camCenter is dropped whole, not
            // clamped. At 79 degrees with maxAngle 80, a 2 degree step leaves the camera at 79.
            if (Quaternion.Angle(camCenter, target) < maxAngle)
            {
                normalCam.localRotation = target;

            }
        }


        void SetX()
        {
            Quaternion reletive = Quaternion.AngleAxis(Input.GetAxis("Mouse X") * xSensitivity * Time.deltaTime * ActiveMouse, Vector3.up);
            // Yaw has no limit and turns the player transform instead of the camera.
            Quaternion target = player.localRotation * reletive;


            player.localRotation = target;

        }
        /// <summary>
        /// cursorLocked is static, so all Look instances read the same flag. A change made by
        /// Escape is applied to the cursor on the next call.
        /// </summary>
        void UpdateCursorLock()
        {

            if (cursorLocked)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    cursorLocked = false;
                    
                }
                
            }
            else
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    cursorLocked = true;
                    
                }
                
            }
            
        }

        /// <summary>
        /// Runs on receiving clients. Only the one whose local player's SelfViewID matches the sent
        /// ID shows or hides its Targetted HUD image, following the Active flag.
        /// </summary>
        [PunRPC]
        void CheckIfILockedOn(int ID,bool Active)
        {
            if (ID == FindObjectOfType<ManagerV2>().LocalPlayer.GetComponent<Player>().SelfViewID)
            {
                GameObject.Find("HUD/Targetted").GetComponent<Image>().enabled = Active;
            }

        }
    }

    #endregion
}
