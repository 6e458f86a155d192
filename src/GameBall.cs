/*
 * Keeps the ball in one of two states and syncs Attached, KinematicActive and ConnectPlayerViewID
 * through Photon. Attached means kinematic with its collider off; loose means moved by physics.
 * Only the master client attaches a loose ball, when a Player-tagged player touches it, and it
 * does so through an RPC that runs on every client. PassBall, RunAway and GoalThrow release the
 * ball and launch it. They re-enable its collider after ColliderResetDelay unless the ball was
 * caught again in the meantime.
 */
using System.Collections;
using Photon.Pun;
using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class GameBall : MonoBehaviourPunCallbacks, IPunObservable
    {
        public bool Attached;
        public bool KinematicActive;
        public int ConnectPlayerViewID;
        public TrailRenderer BallTrail;

        public float PassSpeed = 25f;
        public float PassOffset = 1.5f;
        public float RunAwaySpeed = 8f;
        public float RunAwayUpSpeed = 8f;
        public float GoalThrowHeight = 3f;
        public float ColliderResetDelay = 0.3f;

        private Rigidbody Body { get { return GetComponent<Rigidbody>(); } }
        private Collider BallCollider { get { return GetComponent<Collider>(); } }

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.IsWriting)
            {
                // The reading branch must take the values in this same order and with these types.
                stream.SendNext(Attached);
                stream.SendNext(KinematicActive);
                stream.SendNext(ConnectPlayerViewID);
            }
            else
            {
                Attached = (bool)stream.ReceiveNext();
                KinematicActive = (bool)stream.ReceiveNext();
                ConnectPlayerViewID = (int)stream.ReceiveNext();
            }
        }

        void Update()
        {
            // Brings the body in line with the synced KinematicActive each frame.
            if (Body.isKinematic != KinematicActive)
            {
                Body.isKinematic = KinematicActive;
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            TryConnect(collision.gameObject);
        }

        void OnTriggerEnter(Collider other)
        {
            // Uses the collider's rigidbody object when the collider has one, and the collider's
            // own object otherwise.
            TryConnect(other.attachedRigidbody != null ? other.attachedRigidbody.gameObject : other.gameObject);
        }

        // The master hands a loose ball to the player that touched it.
        private void TryConnect(GameObject other)
        {
            if (!PhotonNetwork.IsMasterClient || Attached || !BallCollider.enabled)
            {
                return;
            }
            Player player = other.GetComponentInParent<Player>();
            // The tag is checked on the object that holds Player, not on the collider that was
            // touched.
            if (player == null || player.gameObject.tag != "Player")
            {
                return;
            }
            ReceiveConnectBall(player.photonView.ViewID);
        }

        public void ReceiveConnectBall(int viewID)
        {
            photonView.RPC(nameof(ConnectBall), RpcTarget.All, viewID);
        }

        [PunRPC]
        private void ConnectBall(int viewID)
        {
            Attached = true;
            ConnectPlayerViewID = viewID;
            KinematicActive = true;
            Body.velocity = Vector3.zero;
            Body.isKinematic = true;
            // With the collider off, no touch can attach the ball again; only ResetCollider turns
            // it back on.
            BallCollider.enabled = false;
        }

        public void PassBall(int passer, Vector3 direction, Vector3 from)
        {
            Release();
            direction = direction.normalized;
            // For example, from (0, 1, 0) with direction (2, 0, 0), the ball starts at (1.5, 1, 0)
            // and moves at 25 along x.
            transform.position = from + direction * PassOffset;
            Body.velocity = direction * PassSpeed;
            ColliderResetting();
        }

        public void RunAway()
        {
            Release();
            float angle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
            Vector3 flat = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
            // An angle of 90 degrees gives flat (1, 0, 0) and a velocity of (8, 8, 0): 8 outwards
            // and 8 upwards.
            Body.velocity = flat * RunAwaySpeed + Vector3.up * RunAwayUpSpeed;
            ColliderResetting();
        }

        public void GoalThrow()
        {
            // Needs a CentralGoal in the scene; the ball starts GoalThrowHeight above it and is
            // thrown as in RunAway.
            transform.position = FindObjectOfType<CentralGoal>().transform.position + Vector3.up * GoalThrowHeight;
            RunAway();
        }

        public void ColliderResetting()
        {
            StartCoroutine(ResetCollider());
        }

        private IEnumerator ResetCollider()
        {
            yield return new WaitForSeconds(ColliderResetDelay);
            // A ball caught during the delay keeps its collider off.
            if (!Attached)
            {
                BallCollider.enabled = true;
            }
        }

        // A thrown ball is loose and moved by physics.
        private void Release()
        {
            Attached = false;
            KinematicActive = false;
            transform.SetParent(null);
            Body.isKinematic = false;
        }
    }
}
