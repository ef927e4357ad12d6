/*
 * Holds one reusable combat visual effect for each of nine skill effects. Awake builds each effect
 * from its prefab through CombatUtils, read-only properties hand the built instances to callers,
 * and OnDestroy passes each one back to CombatUtils. The effects are therefore created and
 * released together with this component.
 */
using UnityEngine;

namespace Beldavik.Skills
{
    public class OverrideSkillEffects : MonoBehaviour
    {
        /// <summary>
        /// Prefabs assigned in the inspector; each is read only in Awake, so replacing one at
        /// runtime does not rebuild its effect.
        /// </summary>
        [SerializeField]
        private GameObject m_heavySmashStunEffectPrefab;

        [SerializeField]
        private GameObject m_iceShotEffectPrefab;

        [SerializeField]
        private GameObject m_poisonShotEffectPrefab;

        [SerializeField]
        private GameObject m_shackleStunEffectPrefab;

        [SerializeField]
        private GameObject m_rainOfArrowsStunEffectPrefab;

        [SerializeField]
        private GameObject m_deepBurnEffectPrefab;

        [SerializeField]
        private GameObject m_burnDownEffectPrefab;

        [SerializeField]
        private GameObject m_skyOnFireStunEffectPrefab;

        [SerializeField]
        private GameObject m_precisionShotStunEffectPrefab;

        /// <summary>
        /// Instances built from the prefabs above; they hold null until Awake has run, so the
        /// properties return null before then.
        /// </summary>
        CombatVisualEffect m_heavySmashStunEffect;
        CombatVisualEffect m_iceShotEffect;
        CombatVisualEffect m_poisonShotEffect;
        CombatVisualEffect m_shackleStunEffect;
        CombatVisualEffect m_rainOfArrowsStunEffect;
        CombatVisualEffect m_deepBurnEffect;
        CombatVisualEffect m_burnDownEffect;
        CombatVisualEffect m_skyOnFireStunEffect;
        CombatVisualEffect m_precisionShotStunEffect;

        #region Properties

        /// <summary>
        /// The getters return the shared instances themselves, so every caller that plays an effect
        /// works on the same object.
        /// </summary>
        public CombatVisualEffect HeavySmashStunEffect { get { return m_heavySmashStunEffect; } }
        public CombatVisualEffect IceShotEffect { get { return m_iceShotEffect; } }
        public CombatVisualEffect PoisonShotEffect { get { return m_poisonShotEffect; } }
        public CombatVisualEffect ShackleStunEffect { get { return m_shackleStunEffect; } }
        public CombatVisualEffect RainOfArrowsStunEffect { get { return m_rainOfArrowsStunEffect; } }
        public CombatVisualEffect DeepBurnEffect { get { return m_deepBurnEffect; } }
        public CombatVisualEffect BurnDownEffect { get { return m_burnDownEffect; } }
        public CombatVisualEffect SkyOnFireStunEffect { get { return m_skyOnFireStunEffect; } }
        public CombatVisualEffect PrecisionShotStunEffect { get { return m_precisionShotStunEffect; } }

        #endregion

        /// <summary>
        /// Builds one instance per prefab. Adding an effect needs a prefab field, an instance
        /// field, a property, a line here and a matching line in OnDestroy.
        /// </summary>
        private void Awake()
        {
            m_heavySmashStunEffect = CombatUtils.InstantiateVisualEffect(m_heavySmashStunEffectPrefab);
            m_iceShotEffect = CombatUtils.InstantiateVisualEffect(m_iceShotEffectPrefab);
            m_poisonShotEffect = CombatUtils.InstantiateVisualEffect(m_poisonShotEffectPrefab);
            m_shackleStunEffect = CombatUtils.InstantiateVisualEffect(m_shackleStunEffectPrefab);
            m_rainOfArrowsStunEffect = CombatUtils.InstantiateVisualEffect(m_rainOfArrowsStunEffectPrefab);
            m_deepBurnEffect = CombatUtils.InstantiateVisualEffect(m_deepBurnEffectPrefab);
            m_burnDownEffect = CombatUtils.InstantiateVisualEffect(m_burnDownEffectPrefab);
            m_skyOnFireStunEffect = CombatUtils.InstantiateVisualEffect(m_skyOnFireStunEffectPrefab);
            m_precisionShotStunEffect = CombatUtils.InstantiateVisualEffect(m_precisionShotStunEffectPrefab);
        }

        /// <summary>
        /// Releases each instance built in Awake; every field created there has a matching call
        /// here.
        /// </summary>
        private void OnDestroy()
        {
            CombatUtils.DestroyVisualEffect(m_heavySmashStunEffect);
            CombatUtils.DestroyVisualEffect(m_iceShotEffect);
            CombatUtils.DestroyVisualEffect(m_poisonShotEffect);
            CombatUtils.DestroyVisualEffect(m_shackleStunEffect);
            CombatUtils.DestroyVisualEffect(m_rainOfArrowsStunEffect);
            CombatUtils.DestroyVisualEffect(m_deepBurnEffect);
            CombatUtils.DestroyVisualEffect(m_burnDownEffect);
            CombatUtils.DestroyVisualEffect(m_skyOnFireStunEffect);
            CombatUtils.DestroyVisualEffect(m_precisionShotStunEffect);
        }
    }
}
