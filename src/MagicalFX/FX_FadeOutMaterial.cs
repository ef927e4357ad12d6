/*
 * Fades the renderer's material tint by lowering its alpha at m_fadeSpeed per second from
 * m_beginTintAlpha, writing m_color with the current alpha into the named shader colour each
 * frame. ResetColor restores the alpha read at Awake and restarts the fade.
 */
using UnityEngine;
namespace  MagicalFX{
[RequireComponent(typeof(Renderer))]
public class FX_FadeOutMaterial : MonoBehaviour {
	[SerializeField]
	string m_shaderColorName = "_TintColor";
	[SerializeField]
	float m_fadeSpeed = 1f;
	[SerializeField]
	float m_beginTintAlpha = 0.5f;
	[SerializeField]
	Color m_color = Color.white;
	Renderer m_renderer;
	float m_currentAlpha;
	float m_originalAlpha;
	// Use this for initialization
	void Awake () {
		m_renderer = GetComponent<Renderer>();
		m_originalAlpha = m_renderer.material.GetColor(m_shaderColorName).a;
		m_currentAlpha = m_beginTintAlpha;
	}
	
	// Update is called once per frame
	void Update () {
		// With the defaults the alpha reaches zero after 0.5 / 1 = 0.5 seconds and keeps
		// decreasing from there.
		m_currentAlpha -= Time.deltaTime*m_fadeSpeed;
		m_renderer.material.SetColor(m_shaderColorName,new Color(m_color.r,m_color.g,m_color.b,m_currentAlpha));
	}

	public void ResetColor()
	{
		m_renderer.material.SetColor(m_shaderColorName,new Color(m_color.r,m_color.g,m_color.b,m_originalAlpha));
		m_currentAlpha = m_beginTintAlpha;
	}
}
}
