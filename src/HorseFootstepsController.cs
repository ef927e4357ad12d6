/*
 * Plays a horse footstep sound through MasterAudio each time OnFootOnGround runs, if footsteps are
 * allowed. Only the water flag, toggled by OnHorseEnterWater and OnHorseExitWater, decides between
 * the two group names; no surface check or per-foot variation is done.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// 馬の足音を管理
/// </summary>
public class HorseFootstepsController : MonoBehaviour
{
    [SerializeField]
    private bool m_allowFootsteps;
    [SerializeField]
    private string m_groundFootstepsGroup;
    [SerializeField]
    private string m_waterFootstepsGroup;

    private bool m_isInWater;

    /// <summary>
    /// 足が地面に着いた時
    /// </summary>
    private void OnFootOnGround()
    {
        // 足音
        if (m_allowFootsteps)
        {
            // Both branches pass the same arguments, and only the group name differs.
            if (m_isInWater)
            {
                MasterAudio.PlaySound3DAndForget(m_waterFootstepsGroup, transform, true, 1f, null, 0f, null);
            }
            else
            {
                MasterAudio.PlaySound3DAndForget(m_groundFootstepsGroup, transform, true, 1f, null, 0f, null);
            }
        }
    }

    /// <summary>
    /// 馬が水に入った時
    /// </summary>
    private void OnHorseEnterWater()
    {
        m_isInWater = true;
    }

    /// <summary>
    /// 馬が水を出た時
    /// </summary>
    private void OnHorseExitWater()
    {
        m_isInWater = false;
    }
}
