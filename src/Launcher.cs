/*
 * ProfileData holds a serializable username, level and xp, and Launcher keeps one as a shared
 * static profile. Launcher connects to Photon on Awake with scene syncing turned on. Join tries a
 * random room and falls back to creating a new room when that fails.
 */
using Photon.Pun;
using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    [System.Serializable]
    public class ProfileData
    {
        public string username;
        public int level;
        public int xp;

        public ProfileData(string u, int l, int x)
        {
            username = u;
            level = l;
            xp = x;
        }
    }

    public class Launcher : MonoBehaviourPunCallbacks
    {
        public static ProfileData myProfile = new ProfileData("Player", 0, 0);

        void Awake()
        {
            PhotonNetwork.AutomaticallySyncScene = true;
            PhotonNetwork.ConnectUsingSettings();
        }

        public void Join()
        {
            PhotonNetwork.JoinRandomRoom();
        }

        public void Create()
        {
            // A null room name lets the Photon server pick one.
            PhotonNetwork.CreateRoom(null);
        }

        public override void OnJoinRandomFailed(short returnCode, string message)
        {
            Create();
        }

        public override void OnJoinedRoom()
        {
            // Only the first player loads the match; later ones follow through AutomaticallySyncScene.
            if (PhotonNetwork.CurrentRoom.PlayerCount == 1)
            {
                PhotonNetwork.LoadLevel(1);
            }
        }
    }
}
