/*
 * Plays left and right footstep sounds through MasterAudio, choosing a sound group and variation
 * from the surface under the character. Update raycasts down each frame to remember the ground
 * object; OnFootOnGround then asks GetFootstepsVariation for an entry matched by the ground's tag
 * or layer. A water flag set by the enter and exit methods overrides the ground choice.
 * FootstepsVariation is the serialized per-surface entry.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// 足音を管理
/// </summary>
public class FootstepsController : MonoBehaviour
{
    [SerializeField]
    private bool m_allowFootsteps;
    /// <summary>
    /// Index into m_groundFootsteps used when there is no ground or no entry matches; it must be a
    /// valid index or the lookup throws.
    /// </summary>
    [SerializeField]
    private int m_defaultFootstepsVariation;
    [SerializeField]
    private LayerMask m_surfaceMask = 1; //デフォルトはDefaultレイヤー
    [SerializeField]
    private FootstepsFilterType m_filterType;
    [SerializeField]
    [FormerlySerializedAs("m_footstepsVariations")]
    private FootstepsVariation[] m_groundFootsteps;
    [SerializeField]
    private FootstepsVariation m_waterFootsteps;
    [SerializeField]
    private bool m_registerTriggers = true;
    
    private GameObject m_ground;
    /// <summary>
    /// Set only by OnCharacterEnterWater and OnCharacterExitWater; while true, m_waterFootsteps is
    /// used regardless of the ground.
    /// </summary>
    private bool m_isInWater;
    
    /// <summary>
    /// Unity's Update()
    /// </summary>
    private void Update()
    {
        if (m_allowFootsteps)
        {
            // In water the raycast is skipped, so m_ground keeps the value it had before entering
            // the water.
            if (m_isInWater == false)
            {
                // 立っている地面を調べる
                RaycastHit hit;
                QueryTriggerInteraction interaction = m_registerTriggers ? QueryTriggerInteraction.Collide : QueryTriggerInteraction.Ignore;
                // The ray starts 0.5 above the pivot and is 0.6 long, so it finds surfaces from
                // 0.5 above to 0.1 below the pivot; a miss clears m_ground and the default entry
                // is used.
                if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out hit, 0.6f, m_surfaceMask, interaction))
                {
                    m_ground = hit.collider.gameObject;
                }
                else
                {
                    m_ground = null;
                }
            }
        }
    }
    
    /// <summary>
    /// 足が地面に着いた時
    /// </summary>
    /// <param name="foot">0: Left Foot, 1: Right Foot</param>
    private void OnFootOnGround(int foot)
    {
        // 足音
        if (m_allowFootsteps)
        {
            // Any other foot value plays nothing.
            if (foot == 0 || foot == 1)
            {
                FootstepsVariation footsteps = GetFootstepsVariation();
                string variation = foot == 0 ? footsteps.leftFootVariation : footsteps.rightFootVariation;
                MasterAudio.PlaySound3DAndForget(footsteps.soundGroup, transform, true, 1f, null, 0f, variation);
            }
        }
    }

    /// <summary>
    /// 足音のバリエーションを選択する
    /// </summary>
    /// <returns>足音のバリエーション</returns>
    private FootstepsVariation GetFootstepsVariation()
    {
        if (m_isInWater)
        {
            return m_waterFootsteps;
        }
        else
        {
            // 立っている地面を調べる
            if (m_ground == null)
            {
                return m_groundFootsteps[m_defaultFootstepsVariation];
            }
            // Entries are checked in array order, and the first whose tagFilter equals the
            // ground's tag wins.
            if (m_filterType == FootstepsFilterType.Tag)
            {
                for (int i = 0; i < m_groundFootsteps.Length; i++)
                {
                    if (m_groundFootsteps[i].tagFilter == m_ground.tag)
                    {
                        return m_groundFootsteps[i];
                    }
                }
            }
            else if (m_filterType == FootstepsFilterType.Layer)
            {
                for (int i = 0; i < m_groundFootsteps.Length; i++)
                {
                    // Matches if the entry's mask contains the ground's layer: ground on layer 4
                    // gives 1 << 4 = 16, so a mask with value 16 or 48 matches and one with value
                    // 8 does not.
                    if ((m_groundFootsteps[i].layerFilter.value & (1 << m_ground.layer)) != 0)
                    {
                        return m_groundFootsteps[i];
                    }
                }
            }
            return m_groundFootsteps[m_defaultFootstepsVariation];
        }
    }

    /// <summary>
    /// キャラクターが水に入った時
    /// </summary>
    private void OnCharacterEnterWater()
    {
        m_isInWater = true;
    }

    /// <summary>
    /// キャラクターが水を出た時
    /// </summary>
    private void OnCharacterExitWater()
    {
        m_isInWater = false;
    }
}

/// <summary>
/// 足音バリエーション
/// </summary>
[System.Serializable]
public class FootstepsVariation
{
    /// <summary>
    /// 足音のサウンドグループ名
    /// </summary>
    public string soundGroup;
    /// <summary>
    /// 左足の足音のサウンドバリエーション(Voice Group Controller)
    /// </summary>
    public string leftFootVariation;
    /// <summary>
    /// 右足の足音のサウンドバリエーション(Voice Group Controller)
    /// </summary>
    public string rightFootVariation;
    /// <summary>
    /// 足音が鳴る条件のTagフィルタ
    /// </summary>
    public string tagFilter;
    /// <summary>
    /// 足音が鳴る条件のLayerフィルタ
    /// </summary>
    public LayerMask layerFilter;
}
