/*
 * Trigger pickup that grants experience to the player, then disables its collider and renderer for
 * 15 seconds before showing itself again.
 */
using UnityEngine;

namespace Beldavik.Tests
{
    public class AssignExperienceToPlayer : MonoBehaviour
    {
        [SerializeField]
        private bool m_fixedXPAmount = false;

        [SerializeField]
        private int m_xpAmount = 0;

        private void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Player")
            {
                ILevelingCharacter character = other.GetComponent<ILevelingCharacter>();
                if (m_fixedXPAmount)
                {
                    character.GainXP(m_xpAmount);
                }
                else
                {
                    // Without a fixed amount, the grant is a third of the current level's XP span
                    // plus 10, using integer division: a span of 100 to 300 gives 200 / 3 = 66,
                    // plus 10, for 76.
                    character.GainXP(((character.NextLevelExperience - character.PreviousLevelExperience) / 3) + 10);
                }
                GetComponent<Collider>().enabled = false;
                GetComponent<Renderer>().enabled = false;
                Invoke("EnableCollidersAndRenderer", 15f);
            }
        }

        private void EnableCollidersAndRenderer()
        {
            GetComponent<Collider>().enabled = true;
            GetComponent<Renderer>().enabled = true;
        }
    }
}
