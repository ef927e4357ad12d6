using UnityEngine;

/// <summary>
/// The bullet-time camera: holds the action presets, which a released bullet picks from, and the
/// state the presets write as the bullet finds and hits its target.
/// </summary>
public class AS_ActionCamera : MonoBehaviour
{
	#region Variables

	[SerializeField] private AS_ActionPreset[] m_actionPresets = new AS_ActionPreset[0];

	private static AS_ActionCamera s_instance;

	// GETSETS
	public bool Detected { get; set; }
	public bool HitTarget { get; set; }
	public GameObject ObjectLookAtRoot { get; set; }
	public Vector3 PositionHit { get; set; }

	#endregion

	#region Methods

	public static AS_ActionCamera GetInstance()
	{
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		foreach ( AS_ActionPreset preset in m_actionPresets )
		{
			preset.Initialize( this );
		}
	}

	void OnDestroy()
	{
		if ( s_instance == this )
		{
			s_instance = null;
		}
	}

	/// <summary>
	/// One of the presets at random, or null when there are none.
	/// </summary>
	public AS_ActionPreset GetRandomActionPreset()
	{
		if ( m_actionPresets.Length == 0 )
		{
			return null;
		}
		return m_actionPresets[ Random.Range( 0, m_actionPresets.Length ) ];
	}

	/// <summary>
	/// Ends the camera action: the target found and hit is forgotten.
	/// </summary>
	public void StopCameraAction()
	{
		Detected = false;
		HitTarget = false;
		ObjectLookAtRoot = null;
	}

	/// <summary>
	/// Ends the slow motion: game time runs at normal speed again.
	/// </summary>
	public void StopSlowMotionAction()
	{
		TimeManager.timeScale = 1f;
	}

	#endregion
}
