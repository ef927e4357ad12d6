/*
 * Dissolves a body's renderers over time and then puts back their own materials. Awake records
 * each renderer's shared materials and builds a matching set of dissolve-material copies that
 * carry over the main and bump textures, with list entry i belonging to renderer i. Play waits
 * m_disolveDelay, swaps in the copies, raises their _Amount from 0 to 1, then restores the
 * originals, and Stop cuts this short. When the avatar is generated or equipment loads, the
 * renderers are fetched again, their materials recorded again and the copies rebuilt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DisolveBodyEffect : MonoBehaviour
{
    [SerializeField]
    private Material m_disolveMaterial;
    [MinValue(0f)]
    [SerializeField]
    private float m_disolveDelay;

    [SerializeField]
    private Renderer[] m_renderers;

    private List<Material[]> m_disolveMaterials;
    private List<Material[]> m_originalMaterials;

    [SerializeField]
    [MinValue(0f)]
    private float m_disolveSpeed = 1f;

    /// <summary>
    /// Is the body disolving at the moment?
    /// </summary>
    /// <value><c>true</c> if it is dissolving; otherwise, <c>false</c>.</value>
    public bool IsDissolving { get; private set; }

    void Awake()
    {
        var runtimeGenerator = GetComponent<RuntimeAvatarGenerator>();
        if (runtimeGenerator != null)
        {
            runtimeGenerator.CharacterCreated += HandleRuntimeCharacterCreated;
        }

        m_disolveMaterials = new List<Material[]>();
        m_originalMaterials = new List<Material[]>();

        CacheOriginalMaterials();

        CreateDissolveMaterials();
    }
        
    /// <summary>
    /// The copies are instances made with Instantiate, so they are destroyed here together with the
    /// component.
    /// </summary>
    void OnDestroy()
    {
        DestroyDissolveMaterials();
    }

    private void HandleRuntimeCharacterCreated()
    {
        m_renderers = GetComponentsInChildren<Renderer>();
        CacheOriginalMaterials();
        DestroyDissolveMaterials();
        CreateDissolveMaterials();
    }

    private void OnAIEquipmentLoaded()
    {
        m_renderers = GetComponentsInChildren<Renderer>();
        CacheOriginalMaterials();
        DestroyDissolveMaterials();
        CreateDissolveMaterials();
    }

    public void Play()
    {
        // Stopping first makes a repeated Play start over from the original materials instead of
        // running two coroutines.
        Stop();

        StartCoroutine(PlayInternal());
    }

    public void Stop()
    {
        // IsDissolving is already true during the delay, so a Stop at that point also ends the
        // coroutine.
        if (IsDissolving)
        {
            StopAllCoroutines();

            for (int i = 0; i < m_renderers.Length; ++i)
            {
                m_renderers[i].materials = m_originalMaterials[i];
            }

            IsDissolving = false;
        }
    }

    private IEnumerator PlayInternal()
    {
        float disolveAmount = 0f;

        IsDissolving = true;

        yield return new WaitForSeconds(m_disolveDelay);

        for (int i = 0; i < m_renderers.Length; ++i)
        {
            m_renderers[i].materials = m_disolveMaterials[i];
        }

        while (disolveAmount < 1f)
        {
            // For example, a speed of 2 at 0.02 seconds per frame adds 0.04 per frame and reaches
            // 1 after 25 frames; with a speed of 0 the loop runs until Stop.
            disolveAmount += m_disolveSpeed * TimeManager.deltaTime;
            if (disolveAmount > 1f)
            {
                disolveAmount = 1f;
            }

            for (int i = 0; i < m_disolveMaterials.Count; ++i)
            {
                for (int j = 0; j < m_disolveMaterials[i].Length; ++j)
                {
                    m_disolveMaterials[i][j].SetFloat("_Amount", disolveAmount);
                }
            }
            yield return null;
        }

        for (int i = 0; i < m_renderers.Length; ++i)
        {
            m_renderers[i].materials = m_originalMaterials[i];
        }

        IsDissolving = false;
    }

    private void CreateDissolveMaterials()
    {
        for (int i = 0; i < m_renderers.Length; ++i)
        {
            // There is one copy per material slot, so each renderer's copy array lines up with its
            // sharedMaterials.
            Material[] materials = new Material[m_renderers[i].sharedMaterials.Length];
            for (int j = 0; j < materials.Length; ++j)
            {
                var mainTex = m_renderers[i].sharedMaterials[j].GetTexture("_MainTex");
                // The bump texture is read only where the source shader has that property;
                // otherwise the copy gets null.
                var bumpTex = m_renderers[i].sharedMaterials[j].HasProperty("_BumpTex") ?
                  m_renderers[i].sharedMaterials[j].GetTexture("_BumpTex") : null;

                // Instantiate gives each slot its own material, so setting _Amount never changes
                // the shared dissolve asset.
                materials[j] = Object.Instantiate(m_disolveMaterial);
                materials[j].SetTexture("_MainTex", mainTex);
                materials[j].SetTexture("_BumpTex", bumpTex);
                materials[j].SetFloat("_Amount", 0f);
            }

            m_disolveMaterials.Add(materials);
        }
    }

    private void DestroyDissolveMaterials()
    {
        for (int i = 0; i < m_disolveMaterials.Count; ++i)
        {
            for (int j = 0; j < m_disolveMaterials[i].Length; ++j)
            {
                Destroy(m_disolveMaterials[i][j]);
            }
        }

        m_disolveMaterials.Clear();
    }

    private void CacheOriginalMaterials()
    {
        m_originalMaterials.Clear();
        for (int i = 0; i < m_renderers.Length; ++i)
        {
            m_originalMaterials.Add(m_renderers[i].sharedMaterials);
        }
    }
}
