/*
 * Plays a named Master Audio sound that follows this object in 3D, and keeps the result so Stop
 * can end it: looping sounds stop at once, and others fade out. A SoundFinished handler drops the
 * stored result when the sound ends on its own.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PlayCombatSoundAction : MonoBehaviour
{
	// Fields
	//****************************************************************************
	[SerializeField]
	private string m_soundName;

	private PlaySoundResult m_soundResult;

	[SerializeField]
	private float m_fadeOutTime = 0.25f;

	// Methods
	//****************************************************************************
	public void Play()
	{
		// An earlier sound still finishing is no longer kept, so its end leaves this one alone.
		if(m_soundResult != null)
		{
			m_soundResult.ActingVariation.SoundFinished -= HandleSoundFinished;
		}
		m_soundResult = MasterAudio.PlaySound3DFollowTransform(m_soundName, transform);
		if(m_soundResult != null)
		{
			if (m_soundResult.SoundPlayed)
			{
				m_soundResult.ActingVariation.SoundFinished += HandleSoundFinished;
			}
			else
			{
				// A sound that did not play is not kept, so a later Stop has nothing to act on.
				m_soundResult = null;
			}
		}
	}

	// The kept sound ended on its own.
	private void HandleSoundFinished()
	{
		if(m_soundResult != null && m_soundResult.ActingVariation != null)
		{
			m_soundResult.ActingVariation.SoundFinished -= HandleSoundFinished;
			m_soundResult = null;
		}
	}

	public void Stop()
	{
		if(m_soundResult != null && m_soundResult.SoundPlayed)
		{
			m_soundResult.ActingVariation.SoundFinished -= HandleSoundFinished;
			if(m_soundResult.ActingVariation.AudioLoops)
			{
				m_soundResult.ActingVariation.Stop(false);
			}
			else
			{
				// Non-looping sounds fade over m_fadeOutTime, which is 0.25 seconds by default.
				m_soundResult.ActingVariation.FadeOutNow(m_fadeOutTime);
			}
		}
		m_soundResult = null;
	}
}
