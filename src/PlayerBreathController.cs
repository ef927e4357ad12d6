/*
 * Tracks the player's air while swimming underwater and drives the on-screen breath meter. Awake
 * subscribes to the player controller's underwater start and end events: start sets the air supply
 * and shows the meter, end clears the underwater state and hides it. While underwater, Update
 * drains air by frame time until it reaches zero, then switches to drowning and deals a percentage
 * of max health once per accumulated second. RestoreAir and SetAirSupply let other code refill air
 * and lift the drowning state, and GetAirSupply reports the fraction left.
 */
using UnityEngine;

public class PlayerBreathController : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every instance; while true, Update skips the drain and the meter
    /// holds its current level.
    /// </summary>
    public static bool InfiniteAir = false;

    /// <summary>
    /// Seconds a full supply lasts, and the divisor of every fill fraction computed here.
    /// </summary>
    [SerializeField] private float m_breathDuration;
    [Tooltip("Damage as a percentage of max health.")]
    [SerializeField, Range(0, 100)] private int m_drowningDamage;
    private Beldavik.UI.UIBreathMeter BreathMeter => Beldavik.UI.UIInterface.Instance.BreathMeter;

    private PlayerController m_playerController;
    private PlayerCharacter m_playerCharacter;

    /// <summary>
    /// Air stored by SetAirSupply and used by the next swim start instead of a full tank; both swim
    /// events clear it.
    /// </summary>
    private float? m_savedAirSupply;
    private float m_remainingBreath;
    private float m_damageElapsedTime;
    private bool m_isUnderWater;
    private bool m_isOutOfBreath;

    private void Awake()
    {
        m_savedAirSupply = null;
        m_isUnderWater = false;
        m_isOutOfBreath = false;

        m_remainingBreath = m_breathDuration;

        m_playerController = PlayerController.GetInstance();
        // Update does nothing until the start event sets m_isUnderWater.
        m_playerController.UnderwaterSwimStarted += OnUnderwaterSwimStarted;
        m_playerController.UnderwaterSwimEnded += OnUnderwaterSwimEnded;
        m_playerCharacter = m_playerController.Character;
    }

    private void Update()
    {
        if (!m_isUnderWater)
            return;

        if (m_isOutOfBreath)
        {
            m_damageElapsedTime += TimeManager.deltaTime;
            // Damage lands once per second of accumulated time, and the timer resets to zero
            // rather than carrying over the overshoot.
            if (m_damageElapsedTime >= 1.0f)
            {
                // Example: MaxHealth 95 and m_drowningDamage 10 give 95 * 0.10 = 9.5, and the int
                // cast truncates it to 9.
                int damage = (int)(m_playerCharacter.Stats.MaxHealth * (m_drowningDamage / 100.0f));

                m_playerController.IsTakingLethalDamage = true;
                    m_playerCharacter.TakeDamage(null, damage);
                m_playerController.IsTakingLethalDamage = false;
                m_damageElapsedTime = 0.0f;
            }
        }
        else
        {
            if (!InfiniteAir)
            {
                // Clamped at zero so the meter fill never goes negative.
                m_remainingBreath = Mathf.Max(m_remainingBreath - TimeManager.deltaTime, 0.0f);
            }

            BreathMeter.SetFillAmount(m_remainingBreath / m_breathDuration);

            if (m_remainingBreath <= 0.0f)
            {
                m_isOutOfBreath = true;
                // Resetting the timer here makes the first drowning hit land one full second after
                // air runs out.
                m_damageElapsedTime = 0.0f;
            }
        }
    }

    private void OnUnderwaterSwimStarted()
    {
        // Resumes from a saved supply if SetAirSupply ran since the last swim, otherwise starts
        // from a full tank.
        m_remainingBreath = m_savedAirSupply ?? m_breathDuration;
        m_isUnderWater = true;
        m_isOutOfBreath = false;
        m_savedAirSupply = null;

        BreathMeter.Show();
        BreathMeter.SetFillAmount(1.0f);
    }

    private void OnUnderwaterSwimEnded()
    {
        m_savedAirSupply = null;
        m_isUnderWater = false;
        m_isOutOfBreath = false;

        BreathMeter.Hide();
    }

    public void RestoreAir(int percentage)
    {
        // The percentage is clamped to 0–100 first. Example: duration 30 and percentage 50 add 15
        // seconds, and the total is then capped at 30.
        m_remainingBreath += m_breathDuration * (Mathf.Clamp(percentage, 0, 100) / 100.0f);
        m_remainingBreath = Mathf.Clamp(m_remainingBreath, 0.0f, m_breathDuration);

        // Any air at all ends the drowning.
        if (m_remainingBreath > 0.0f)
            m_isOutOfBreath = false;
    }

    public void SetAirSupply(float airSupply)
    {
        // Inputs outside 0–1 are pinned. Example: 0.4 with duration 30 gives 12 seconds, which is
        // also kept for the next swim start.
        m_remainingBreath = Mathf.Clamp01(airSupply) * m_breathDuration;
        m_savedAirSupply = m_remainingBreath;

        // Any air at all ends the drowning.
        if (m_remainingBreath > 0.0f)
            m_isOutOfBreath = false;
    }

    public float GetAirSupply()
    {
        // Returns the same 0–1 fraction that SetAirSupply accepts, so a value read here can be
        // passed back unchanged.
        return m_remainingBreath / m_breathDuration;
    }
}
