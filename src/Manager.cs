/*
 * Handles team choice and spawning for a match. Start hides the HUD, disables the goal and
 * ManagerV2, and sets the Photon send rates. A team button checks that team's count against its
 * capacity and calls Spawn. Spawn turns on the gameplay UI, asks the master client to count the
 * player, and creates the matching team prefab, networked when connected and local otherwise. Team
 * capacities and counts are shared through OnPhotonSerializeView: the writing side streams them
 * and the others overwrite their copies.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Com.Velderio.SimpleHostile
{
    public class Manager : MonoBehaviourPunCallbacks,IPunObservable
    {
        #region Public Fields


        //player
        public GameObject player_prefabA;
        public GameObject player_prefabB;

        //spawn
        public Transform[] spawn_points;

        //ROOM
        public string extra;




        public GameObject HUD;
        public ManagerV2 mv2;



        #endregion

        #region Public methods
        public GameObject Goal;

        public GameObject TeamSettupUI;
        public GameObject SettupCamera;

        /// <summary>
        /// Array lengths act as team capacities in JoinTeamA and JoinTeamB.
        /// </summary>
        public int[] TeamAPlayersNames;
        public int[] TeamBPlayersNames;

        /// <summary>
        /// Joined counts, raised by AskMasterToIncrease on the master and copied to others by
        /// serialization.
        /// </summary>
        public int NoOfTeamAPlayer;
        public int NoOfTeamBPlayer;

        public void OnPhotonSerializeView(PhotonStream p_stream, PhotonMessageInfo p_message)
        {
            if (p_stream.IsWriting)
            {
                // Write and read order must match: two int arrays, then the A and B counts. The
                // casts on the reading side depend on it.
                p_stream.SendNext(TeamAPlayersNames);
                p_stream.SendNext(TeamBPlayersNames);
                p_stream.SendNext(NoOfTeamAPlayer);
                p_stream.SendNext(NoOfTeamBPlayer);
            }
            else
            {
                TeamAPlayersNames = (int[])p_stream.ReceiveNext();
                TeamBPlayersNames = (int[])p_stream.ReceiveNext();

                NoOfTeamAPlayer = (int)p_stream.ReceiveNext();
                NoOfTeamBPlayer = (int)p_stream.ReceiveNext();
            }
            
        }
        void Start()
        {

            Goal.GetComponent<CentralGoal>().enabled = false;
            // Per second, 30 network sends and 20 serialization passes, so team data refreshes
            // about every 50 ms.
            PhotonNetwork.SendRate = 30;
            PhotonNetwork.SerializationRate = 20;
            // GameObject.Find only finds active objects, so the HUD must be active when the scene
            // starts. The reference is kept for Spawn after it is hidden.
            HUD = GameObject.Find("HUD");
            HUD.SetActive(false);
            mv2.enabled = false;
            TeamSettupUI = GameObject.Find("TeamChooseScreen");
        }


        public void JoinTeamA()
        {
            // With capacity 3, counts 0 to 2 allow a spawn and 3 shows the full message. The count
            // checked is the last serialized one.
            if (NoOfTeamAPlayer < TeamAPlayersNames.Length)
            {
                Spawn(1);

            }
            else
            {
                FindObjectOfType<TeamChooseScript>().ShowTeamFull.text = "Team A is Full";
            }
            
        }

        public void JoinTeamB()
        {
            if (NoOfTeamBPlayer < TeamBPlayersNames.Length)
            {
                Spawn(2);

            }
            else
            {
                FindObjectOfType<TeamChooseScript>().ShowTeamFull.text = "Team B is Full";
            }
            
        }

        public void Spawn(int Team)
        {
            // Random.Range with ints excludes the upper bound, so every spawn point index can be
            // picked.
            Transform spawnPoint = spawn_points[Random.Range(0, spawn_points.Length)];
            // we're in a room. spawn a character for the local player.
            // it gets synced by using PhotonNetwork.Instantiate
            if (PhotonNetwork.IsConnected)
            {

                SettupCamera.GetComponent<AudioListener>().enabled = false;
                Goal.GetComponent<CentralGoal>().enabled = true;
                HUD.SetActive(true);
                mv2.enabled = true;
                TeamSettupUI.SetActive(false);
                // The master increments its own count; other clients learn the new value through
                // serialization.
                photonView.RPC("AskMasterToIncrease",RpcTarget.MasterClient,Team);
                // A team other than 1 or 2 still hides the setup UI and sends the count request,
                // but creates no player.
                if (Team == 1)//Team A
                {

                    // PhotonNetwork.Instantiate loads the prefab by name and creates it for every
                    // client in the room. The team number is then passed to the new Player.
                    GameObject player = PhotonNetwork.Instantiate(this.player_prefabA.name, spawnPoint.position, spawnPoint.rotation, 0);
                    player.GetComponent<Player>().SettupTeamFromManager(Team);

                }
                else if (Team == 2) //Team B
                {

                    GameObject player = PhotonNetwork.Instantiate(this.player_prefabB.name, spawnPoint.position, spawnPoint.rotation, 0);

                    player.GetComponent<Player>().SettupTeamFromManager(Team);
                    
                    
                }



            }
            else
            {
                // Offline path with the same UI changes, but the player is a plain local
                // Instantiate with no network copies.
                Debug.Log("WORKING");
                SettupCamera.GetComponent<AudioListener>().enabled = false;
                Goal.GetComponent<CentralGoal>().enabled = true;
                HUD.SetActive(true);
                mv2.enabled = true;
                Debug.Log("hud OPEN");

                TeamSettupUI.SetActive(false);
                photonView.RPC("AskMasterToIncrease", RpcTarget.MasterClient, Team);
                if (Team == 1)//Team A
                {

                    GameObject player =Instantiate(this.player_prefabA, spawnPoint.position, spawnPoint.rotation);
                    player.GetComponent<Player>().SettupTeamFromManager(Team);




                }
                else if (Team == 2) //Team B
                {


                    GameObject player = Instantiate(this.player_prefabB, spawnPoint.position, spawnPoint.rotation);

                    player.GetComponent<Player>().SettupTeamFromManager(Team);


                }
            }
        }

        #endregion
        #region Public methods
        /// <summary>
        /// Runs on the master client; team values other than 1 and 2 change nothing.
        /// </summary>
        [PunRPC]
        void AskMasterToIncrease(int Team)
        {
            if (Team == 1)
            {
                NoOfTeamAPlayer++;
            }
            else if (Team == 2)
            {
                NoOfTeamBPlayer++;
            }
        }
        

    }
        #endregion
}
