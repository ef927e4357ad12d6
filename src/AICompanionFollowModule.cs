/*
 * In Pre, each tick, this publishes two values for following the player. One is the companion's
 * follow offset, taken in the player's local space and turned into a world point; the other is the
 * horizontal distance to the player. The player controller comes from its global instance and the
 * companion from the body, both fetched once in AIInit.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Action;
using RAIN.Serialization;

[RAINSerializableClass, RAINElement("AICompanionFollowModule")]
public class AICompanionFollowModule : CustomAIElement {
	PlayerController m_playerController;
	ICompanionNPC m_companion;

	#region Constructors
	public AICompanionFollowModule()
	{
	}
	#endregion // Constructors

	#region Public
	#region AIElement
	public override void AIInit() {
		base.AIInit();
		m_playerController = PlayerController.GetInstance();
		m_companion = AI.Body.GetComponent<ICompanionNPC>();
	}

	public override void Pre() {
		base.Pre();

		var playerTarget = m_playerController.transform.TransformPoint(m_companion.FollowOffset);
		var distanceToPlayer = CalculateDistanceToPlayer(AI.Body.transform.position, m_playerController.transform.position);

		AI.WorkingMemory.SetItem<Vector3>("playerFollowTarget", playerTarget);
		AI.WorkingMemory.SetItem<float>("distanceToPlayer", distanceToPlayer);
	}
	#endregion AIElement

	#endregion // Public

	#region Protected
	#endregion // Protected

	#region Private
	/// <summary>
	/// Ignores height: self (0,0,0) and player (0,10,2) give 2.
	/// </summary>
	private float CalculateDistanceToPlayer(Vector3 self, Vector3 player)
	{
		player.y = self.y;

		return Vector3.Distance(self, player);
	}
	#endregion // Private
}
