/*
 * Sends a Master Audio variation's clip through the SALSA audio source on the UMA character, with
 * the same volume and pitch, so the lip-sync is driven by that audio.
 */
using UnityEngine;
using CrazyMinnow.SALSA.UMA;
using DarkTonic.MasterAudio;

public class SalsaLipSyncBridge : MonoBehaviour
{
	[SerializeField] private CM_UmaSync m_umaSync;

	/// <summary>
	/// Uses a CM_UmaSync on the same object when none is assigned in the inspector.
	/// </summary>
	private void Awake()
	{
		if(m_umaSync == null)
		{
			m_umaSync = GetComponent<CM_UmaSync>();
		}
	}

	// Deal with MasterAudio, which delivers pitch and a non-normalized volume before the clip is played
	public void Play(SoundGroupVariation soundGroup)
	{
		if(m_umaSync.salsa3D != null)
		{
			m_umaSync.salsa3D.audioSrc.volume = soundGroup.VarAudio.volume;
			m_umaSync.salsa3D.audioSrc.pitch = soundGroup.VarAudio.pitch;
			m_umaSync.salsa3D.SetAudioClip(soundGroup.VarAudio.clip);
			m_umaSync.salsa3D.Play();
			soundGroup.VarAudio.volume = 0f; // Hack to mute the original clip
		}
	}
}
