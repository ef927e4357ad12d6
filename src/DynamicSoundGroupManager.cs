using UnityEngine;

/// <summary>
/// Dynamic Sound Group マネージャー
/// </summary>
public class DynamicSoundGroupManager : MonoBehaviour
{
    [SerializeField]
    private GameObject[] m_dynamicSoundGroups;

    /// <summary>
    /// ゲームが開始された時
    /// </summary>
    private void Awake()
    {
        // Dynamic Sound Groupのオブジェクトをすべて生成する
        for (int i = 0; i < m_dynamicSoundGroups.Length; i++)
        {
            // Every instance of this manager creates its own copies of each group, once per Awake.
            Instantiate(m_dynamicSoundGroups[i]);
        }
    }
}
