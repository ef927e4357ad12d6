/*
 * When the Character's health runs out, waits m_destroyDelay and switches every material on the
 * listed renderers to the dissolve shader in place. It then raises _Amount from 0 to 1 and finally
 * disables or destroys the object according to destroyMode. Avatar creation and equipment loading
 * refresh the renderer list, so the effect covers the current meshes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DisolveBodyOnCharacterDeath : MonoBehaviour
{
    public enum DestroyMode
    {
        Destroy,
        Disable,
    }

    [SerializeField]
    private Material m_disolveMaterial;

    [SerializeField]
    private Renderer[] m_renderers;

    [MinValue(0f)]
    [SerializeField]
    private float m_disolveSpeed = 1f;

    [MinValue(0f)]
    [SerializeField]
    private float m_destroyDelay = 5f;

    [SerializeField]
    private DestroyMode m_destroyMode = DestroyMode.Disable;

    public DestroyMode destroyMode
    {
        get
        {
            return m_destroyMode;
        }
        set
        {
            m_destroyMode = value;
        }
    }

    void Awake()
    {
        var character = GetComponent<Character>();
        if (character != null)
        {
            // The lambda is never removed and starts one OnDead run each time HealthDepleted is
            // raised.
            character.HealthDepleted += (Character obj) => { StartCoroutine(OnDead()); } ;
        }

        var runtimeGenerator = GetComponent<RuntimeAvatarGenerator>();
        if(runtimeGenerator != null)
        {
            runtimeGenerator.CharacterCreated += HandleRuntimeCharacterCreated;
        }
    }

    private void HandleRuntimeCharacterCreated()
    {
        m_renderers = GetComponentsInChildren<Renderer>();
    }

    private void OnAIEquipmentLoaded()
    {
        m_renderers = GetComponentsInChildren<Renderer>();
    }

    private IEnumerator OnDead()
    {
        yield return new WaitForSeconds(m_destroyDelay);

        var disolveMaterials = new List<Material>();

        float disolveAmount = 0f;

        foreach(Renderer renderer in m_renderers)
        {
            // renderer.materials returns instanced copies, so editing them leaves the shared
            // assets alone; assigning the array back applies the edits.
            var materials = renderer.materials;
            foreach (var mat in materials)
            {
                var mainTex = mat.GetTexture("_MainTex");
                var bumpTex = mat.HasProperty("_BumpTex") ? mat.GetTexture("_BumpTex") : null;

                // Copying properties from the dissolve material overwrites the textures, so the
                // original main and bump textures are put back afterwards.
                mat.shader = m_disolveMaterial.shader;
                mat.CopyPropertiesFromMaterial(m_disolveMaterial);
                mat.SetTexture("_MainTex", mainTex);
                mat.SetTexture("_BumpTex", bumpTex);
                mat.SetFloat("_Amount", disolveAmount);

                disolveMaterials.Add(mat);
            }
            renderer.materials = materials;            
        }

        while(disolveAmount < 1f)
        {
            // With the default speed of 1, the fade takes about one second of TimeManager time
            // after the default 5-second delay.
            disolveAmount += m_disolveSpeed * TimeManager.deltaTime;
            if(disolveAmount > 1f)
            {
                disolveAmount = 1f;
            }

            for (int i = 0; i < disolveMaterials.Count; ++i)
            {
                disolveMaterials[i].SetFloat("_Amount", disolveAmount);
            }

            yield return null;
        }

        // The materials are never restored, so a disabled body stays fully dissolved if it is
        // shown again.
        if(m_destroyMode == DestroyMode.Disable)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
