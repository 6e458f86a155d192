/*
 * Scores a goal when the owning client's ball-carrying player enters this trigger. Awake stores
 * the placed position, and RandomizeGoalPos moves the goal anywhere within plus or minus
 * RandomRange of that point. A goal raises the player's team score on ManagerV2, then calls
 * RpcRun, CheckRemoval(true) and ScoredCheck in that order.
 */
using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class CentralGoal : MonoBehaviour
    {
        // Half extents of the box around the start position that RandomizeGoalPos picks from.
        public Vector3 RandomRange = new Vector3(10f, 0f, 10f);

        private Vector3 startPos;

        void Awake()
        {
            startPos = transform.position;
        }

        public void RandomizeGoalPos()
        {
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
            Player player = other.GetComponentInParent<Player>();
            // The IsMine check means only the client that owns the carrier counts the goal, not
            // every client that sees the carrier enter.
            if (player == null || !player.photonView.IsMine || !player.BallAttached)
            {
                return;
            }
            ManagerV2 mv2 = FindObjectOfType<ManagerV2>();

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
