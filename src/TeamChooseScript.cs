using UnityEngine;
using UnityEngine.UI;

namespace Com.Velderio.SimpleHostile
{
    public class TeamChooseScript : MonoBehaviour
    {
        // Shows "Team X is Full" when Manager refuses a join.
        public Text ShowTeamFull;
    }
}
