using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class CentralGoal : MonoBehaviour
    {
        // Half extents of the box around the start position that RandomizeGoalPos picks from.
        public Vector3 RandomRange = new Vector3(10f, 0f, 10f);

        private Vector3 startPos;
        private bool startKnown;

        // Start runs once Manager enables the goal; the scene has placed it by then.
        void Start()
        {
            RememberStart();
        }

        private void RememberStart()
        {
            if (!startKnown)
            {
                startPos = transform.position;
                startKnown = true;
            }
        }

        public void RandomizeGoalPos()
        {
            RememberStart();
            transform.position = startPos + new Vector3(
                Random.Range(-RandomRange.x, RandomRange.x),
                Random.Range(-RandomRange.y, RandomRange.y),
                Random.Range(-RandomRange.z, RandomRange.z));
        }

        void OnTriggerEnter(Collider other)
        {
            // Trigger messages reach disabled behaviours too.
            if (!enabled)
            {
                return;
            }
            Player player = other.attachedRigidbody != null
                ? other.attachedRigidbody.GetComponent<Player>()
                : other.GetComponentInParent<Player>();
            if (player == null || !player.photonView.IsMine || !player.BallAttached)
            {
                return;
            }
            ManagerV2 mv2 = FindObjectOfType<ManagerV2>();
            if (mv2 == null)
            {
                return;
            }

            if (player.TeamA)
            {
                mv2.TeamAScore++;
            }
            else
            {
                mv2.TeamBScore++;
            }
            mv2.RpcRun();
            player.CheckRemoval(true);
            mv2.ScoredCheck();
        }
    }
}
