// Stand-in for UMA's generator: builds the avatars that were shown (marked dirty), one pass each Update.
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
	public class UMAGeneratorBase : MonoBehaviour
	{
		readonly List<UMAData> m_dirtyList = new List<UMAData> ();

		internal void AddDirtyUMA (UMAData umaData)
		{
			if (!m_dirtyList.Contains (umaData))
			{
				m_dirtyList.Add (umaData);
			}
		}

		void Update ()
		{
			List<UMAData> dirtyList = new List<UMAData> (m_dirtyList);
			m_dirtyList.Clear ();
			foreach (UMAData umaData in dirtyList)
			{
				// An avatar destroyed before its turn is skipped.
				if (umaData != null)
				{
					umaData.Build ();
				}
			}
		}
	}
}
