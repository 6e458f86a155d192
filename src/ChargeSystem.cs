/*
 * Runs the owning client's charge meter. Holding the left mouse button starts a charge while
 * ChargeTimer is above zero. During a charge the meter drains at DrainRate per second; otherwise
 * it refills at RefillRate, and it is clamped to 0..1 every frame. The level of walls a charge may
 * break rises with its length. Every start and stop goes through ChangeChargeState, which resets
 * the counters on a new charge, sets waitForRelease on a stop and reports the state with this
 * view's ID to ManagerV2.SoundCheck.
 */
using Photon.Pun;
using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class ChargeSystem : MonoBehaviourPunCallbacks
    {
        public bool IsCharging;
        public int AmountOfWallCanBeBroken_Current = 1;
        public int AmountOfWallBroken_Current;
        public float ChargeTimer = 1f;
        public AudioSource OnMeChargeSound;

        // Meter per second spent while charging and regained otherwise.
        public float DrainRate = 0.5f;
        public float RefillRate = 0.1f;
        public float SecondsPerLevel = 0.5f;
        public int MaxLevel = 3;

        private float timeCharged;
        // After a charge ends the button must be let go before the next one starts.
        private bool waitForRelease;

        void Start()
        {
            // ManagerV2.SoundCheck reads loop == true as "not playing".
            if (!OnMeChargeSound.isPlaying)
            {
                OnMeChargeSound.loop = true;
            }
        }

        void Update()
        {
            if (!photonView.IsMine)
            {
                return;
            }
            if (Pause.paused)
            {
                if (IsCharging)
                {
                    ChangeChargeState(false);
                }
                return;
            }

            bool held = Input.GetMouseButton(0);
            if (!held)
            {
                waitForRelease = false;
            }

            // waitForRelease stops a charge that emptied the meter, or was ended by pausing, from
            // restarting while the button is still held.
            if (!IsCharging && held && !waitForRelease && ChargeTimer > 0)
            {
                ChangeChargeState(true);
            }
            else if (IsCharging && !held)
            {
                ChangeChargeState(false);
            }

            if (IsCharging)
            {
                ChargeTimer -= DrainRate * Time.deltaTime;
                timeCharged += Time.deltaTime;
                // With SecondsPerLevel 0.5 and MaxLevel 3: 0.3 s of charging gives level 1, 0.6 s
                // gives 2, and from 1.0 s on it stays at 3.
                AmountOfWallCanBeBroken_Current = Mathf.Min(MaxLevel, 1 + (int)(timeCharged / SecondsPerLevel));
                if (ChargeTimer <= 0)
                {
                    ChargeTimer = 0;
                    ChangeChargeState(false);
                }
            }
            else
            {
                ChargeTimer += RefillRate * Time.deltaTime;
            }
            ChargeTimer = Mathf.Clamp01(ChargeTimer);
        }

        public void ChangeChargeState(bool state)
        {
            if (state && !IsCharging)
            {
                AmountOfWallCanBeBroken_Current = 1;
                AmountOfWallBroken_Current = 0;
                timeCharged = 0;
            }
            if (!state)
            {
                waitForRelease = true;
            }
            IsCharging = state;

            FindObjectOfType<ManagerV2>().SoundCheck(photonView.ViewID, state);
        }
    }
}
