/*
 * Concrete types that let Unity create GameObject collection assets and serialize GameObject
 * entries.
 */
using UnityEngine;
using System;

namespace GardeVik
{
    [CreateAssetMenu]
    public class GameObjectCollection : ObjectCollection<GameObject>
    {
    }

    [Serializable]
    public class GameObjectEntry : ObjectEntry<GameObject>
    {
    }
}
