/*
 * A weighted pool of objects that can nest other pools. Each entry holds either an object or a
 * child collection, along with a Chance weight. TotalChance sums the weights of entries that pass
 * the filter. RandomPrefabEntry rolls against that sum plus ChanceOfNothing, which can return
 * null, and recurses into a chosen child collection. The ByFilter methods instead search or
 * flatten the tree, expanding child collections depth-first. Filters test object entries directly,
 * while collection entries always match and pass the filter down.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace GardeVik
{
    public class ObjectCollection<T> : ScriptableObject where T : Object
    {
        /// <summary>
        /// When set, a child collection picked by a roll skips its own null outcome.
        /// </summary>
        public bool ForceChildren = false;

        /// <summary>
        /// Weight of the null outcome, on the same scale as entry Chance; e.g. 100 against two
        /// entries of 100 gives null one roll in three.
        /// </summary>
        [Range(0, 10000)]
        public int ChanceOfNothing = 0;

        [HideInInspector]
        public ObjectEntry<T>[] ObjectEntries;

        public delegate bool PrefabEntryFilter(ObjectEntry<T> entry);

        bool IsMatch(ObjectEntry<T> entry, PrefabEntryFilter filter)
        {
            if (!entry.Allowed)
            {
                return false;
            }

            // Child collections bypass the filter here, and it is applied to their own entries
            // after recursing.
            if (entry.Collection != null)
            {
                return true;
            }

            if (filter != null && !filter(entry))
            {
                return false;
            }

            return true;
        }

        public int TotalChance(PrefabEntryFilter filter = null)
        {
            int chances = 0;

            foreach (ObjectEntry<T> entry in ObjectEntries)
            {
                // Rewrites zero or negative weights in the asset itself to 100, so the cumulative
                // walk in RandomPrefabEntry sees the same weights this sum used.
                if (entry.Chance <= 0) entry.Chance = 100;

                if (!IsMatch(entry, filter))
                {
                    continue;
                }

                chances += entry.Chance;
            }

            return chances;
        }

        public T RandomPrefab(PrefabEntryFilter filter = null)
        {
            ObjectEntry<T> result = RandomPrefabEntry(filter);
            // An object entry whose Object is null can be chosen, and it also yields null here.
            return result != null ? result.Object : null;
        }

        /// <summary>
        /// Strips the suffix Unity adds to instantiated copies; e.g. "Tree(Clone)" becomes "Tree".
        /// </summary>
        string PrefabSafeName(string name)
        {
            const string CLONE_MARKER = "(Clone)";

            if (name.EndsWith(CLONE_MARKER))
            {
                name = name.Substring(0, name.Length - CLONE_MARKER.Length);
            }

            return name;
        }

        public T PrefabByFilter(PrefabEntryFilter filter = null)
        {
            ObjectEntry<T> result = PrefabEntryByFilter(filter);
            return result != null ? result.Object : null;
        }

        public ObjectEntry<T> PrefabEntryByFilter(PrefabEntryFilter filter = null)
        {
            // Direct object entries are searched first, in order, and child collections only
            // afterwards, so a later direct match beats an earlier nested one.
            foreach (ObjectEntry<T> entry in ObjectEntries)
            {
                if (entry.Collection == null && IsMatch(entry, filter))
                {
                    return entry;
                }
            }

            foreach (ObjectEntry<T> entry in ObjectEntries)
            {
                if (entry.Collection != null)
                {
                    ObjectEntry<T> result = entry.Collection.PrefabEntryByFilter(filter);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        public T[] AllPrefabs()
        {
            return AllPrefabsByFilter();
        }

        public T[] AllPrefabsByFilter(PrefabEntryFilter filter = null)
        {
            ObjectEntry<T>[] entries = PrefabEntriesByFilter(filter);

            T[] result = new T[entries.Length];
            for (int e = entries.Length - 1; e >= 0; e--)
            {
                result[e] = entries[e].Object;
            }

            return result;
        }

        public ObjectEntry<T>[] AllPrefabEntries()
        {
            return PrefabEntriesByFilter();
        }

        public ObjectEntry<T>[] PrefabEntriesByFilter(PrefabEntryFilter filter = null)
        {
            List<ObjectEntry<T>> result = new List<ObjectEntry<T>>();
            _PrefabEntriesByFilter(result, filter);
            return result.ToArray();
        }

        void _PrefabEntriesByFilter(List<ObjectEntry<T>> list, PrefabEntryFilter filter = null)
        {
            // Child collections expand in place, so the flattened order follows the tree
            // depth-first, and object entries without an Object are left out.
            foreach (ObjectEntry<T> entry in ObjectEntries)
            {
                if (entry.Collection != null)
                {
                    entry.Collection._PrefabEntriesByFilter(list, filter);
                }
                else if (entry.Object != null && IsMatch(entry, filter))
                {
                    list.Add(entry);
                }
            }
        }

        public int CountEntries(PrefabEntryFilter filter = null)
        {
            return PrefabEntriesByFilter(filter).Length;
        }

        /// <summary>
        /// A collection entry becomes a roll inside that collection, while an object entry is
        /// returned as it is.
        /// </summary>
        ObjectEntry<T> RandomPrefabEntry(ObjectEntry<T> baseEntry, PrefabEntryFilter filter, bool forceSomething = false)
        {
            return baseEntry.Collection != null ? baseEntry.Collection.RandomPrefabEntry(filter, forceSomething) : baseEntry;
        }

        public ObjectEntry<T> RandomPrefabEntry(PrefabEntryFilter filter = null, bool forceSomething = false)
        {
            int chances = TotalChance(filter);
            // Integer Random.Range excludes the top, so the roll lies in [-ChanceOfNothing,
            // chances). With ChanceOfNothing 50, A 100 and B 300, rolls -50..-1 give null, 0..99
            // give A and 100..399 give B.
            int random = UnityEngine.Random.Range(forceSomething ? 0 : -ChanceOfNothing, chances);
            if (random < 0)
            {
                return null;
            }

            int cumulative = 0;
            foreach (ObjectEntry<T> entry in ObjectEntries)
            {
                if (!IsMatch(entry, filter))
                {
                    continue;
                }

                cumulative += entry.Chance;
                // This walks the entries in the same order and with the same filter as
                // TotalChance, so the first running total above the roll picks the entry.
                if (cumulative > random)
                {
                    // ForceChildren or an inherited force removes the child's null outcome; the
                    // child still returns null when none of its entries match.
                    return RandomPrefabEntry(entry, filter, ForceChildren || forceSomething);
                }
            }

            // Reached only when the matching weight totals zero.
            return null;
        }
    }
}
