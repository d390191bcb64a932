/*
 * One weighted slot in an ObjectCollection. It holds an object, or a nested collection when
 * Collection is set, with Chance as its weight. Allowed returns true for every entry.
 */
using UnityEngine;

namespace GardeVik
{
    public class ObjectEntry<T> where T : Object
    {
        public T Object;
        public ObjectCollection<T> Collection;

        [Range(1, 10000)]
        public int Chance = 100;

        public bool Allowed
        {
            get
            {
                return true;
            }
        }
    }
}
