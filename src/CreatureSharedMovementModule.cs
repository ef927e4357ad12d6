/*
 * Records the creature's spawn position and facing (as Euler angles) in working memory and marks
 * it as being at that position.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Serialization;
using RAIN.Action;
using RAIN.Entities.Aspects;
using RAIN.BehaviorTrees;

[RAINSerializableClass, RAINElement("CreatureSharedMovementModule")]
public class CreatureSharedMovementModule : CustomAIElement
{

    public override void AIInit()
    {
        base.AIInit();

        this.AI.WorkingMemory.SetItem<Vector3>("startPosition", this.AI.Body.transform.position);
        this.AI.WorkingMemory.SetItem<Vector3>("startRotation", this.AI.Body.transform.eulerAngles);

        this.AI.WorkingMemory.SetItem<bool>("isAtStartPosition", true);
    }

}
