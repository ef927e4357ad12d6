// Stand-in for RAIN AI's sensors (and the behaviour tree's detect node that writes what they sense to memory).
using System;
using System.Collections.Generic;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Entities.Aspects;
using UnityEngine;

namespace RAIN.Perception.Sensors
{
    /// <summary>
    /// Senses the aspects of every active entity within Range of the AI's body, its own entity
    /// left out, and writes them as an IList&lt;RAINAspect&gt; to working memory under
    /// MemoryVariable on every tick. An empty AspectName senses every aspect.
    /// </summary>
    [Serializable]
    public class RangeSensor
    {
        public string AspectName = "";
        public float Range = 10f;
        public string MemoryVariable = "detectedCharacters";

        internal void Sense(AI ai)
        {
            var detected = new List<RAINAspect>();
            Vector3 origin = ai.Body.transform.position;

            foreach (EntityRig rig in UnityEngine.Object.FindObjectsOfType<EntityRig>())
            {
                Entity entity = rig.Entity;
                if (!entity.IsActive || entity.Form == null || entity.Form == ai.Body)
                {
                    continue;
                }

                foreach (RAINAspect aspect in entity.Aspects)
                {
                    if ((string.IsNullOrEmpty(AspectName) || aspect.AspectName == AspectName) &&
                        (aspect.Position - origin).sqrMagnitude <= Range * Range)
                    {
                        detected.Add(aspect);
                    }
                }
            }

            ai.WorkingMemory.SetItem<IList<RAINAspect>>(MemoryVariable, detected);
        }
    }
}
