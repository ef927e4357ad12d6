/*
 * Stores the list of fast travel points as an asset created from the editor's asset menu. The list
 * order is the order that saves and group queries walk.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Beldavik.SceneManagement
{
    [CreateAssetMenu(fileName = "New Fast Travel Database", menuName = "Example Studio/Fast Travel Database")]
    public class FastTravelDatabaseAsset : ScriptableObject
    {
        public List<FastTravelPoint> fastTravelPoints;
    }
}
