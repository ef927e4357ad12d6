using UnityEngine;
using ProtoBuf;
using Beldavik.SceneManagement;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class DynamicCharacterSpawnSaveData : ComponentStorage
    {
		// NOTE: array indices should match array-index of CharacterSpawner's [positions]

		// The following is the dynamic state of the spawner; we explicitly saving data as so because
		// we only want to preserve the state of the corresponding spawn.
		[ProtoMember(1)]
		public int[] health;            // current health

		[ProtoMember(2)]
		public float[] cooldown;        // Only NPC has this in terms of dynamic state.

		[ProtoMember(3)]
		public float[] normalizedHealth;    // last time we checked the normalized health of the spawned dynamic entity


		[ProtoMember(4)]
		public Vector3[] position;      // current position

		[ProtoMember(5)]
		public Quaternion[] rotation;       // current rotation

		[ProtoMember(7)]
		public bool[] isSpawned;        // is this spawn spawned?

		[ProtoMember(8)]
		public bool[] isPositionSaved;	// Is position & rotation of this spawn saved?
	}
}
