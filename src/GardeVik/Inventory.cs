/*
 * Tracks stored items and equipped items. Awake builds an inactive, unsaved container and
 * subscribes to the hold and release events of each tracked mount, and only those events change
 * EquippedItems. Store unmounts an item and parks it under the container, and Remove returns it to
 * the scene root. Equip takes the item out of storage and then hands it to a mount. Awake must run
 * before Store, because Store needs the container it creates.
 */
using System;
using UnityEngine;

using System.Collections.Generic;

namespace GardeVik
{
    public class Inventory : MonoBehaviour
    {
        public Mount[] TrackedMounts;

        [NonSerialized]
        public List<Item> Items = new List<Item>();

        [NonSerialized]
        public List<Item> EquippedItems = new List<Item>();

        Transform HiddenContainer;

		#region Runtime Methods

        void Awake()
        {
            // Items parented under this inactive object become inactive in the hierarchy, and
            // DontSave keeps the object out of saved scenes.
            var go = new GameObject(string.Format("{0} Inventory", name));
            go.hideFlags = HideFlags.DontSave;
            go.SetActive(false);
            HiddenContainer = go.transform;

            foreach ( Mount mount in TrackedMounts )
            {
                mount.OnHold += OnEquipped;
            }

            foreach ( Mount mount in TrackedMounts )
            {
                mount.OnRelease += OnUnequipped;
            }
        }

        void OnDestroy()
        {
            // Destroying the container also destroys any items still stored under it.
            DestroyImmediate(HiddenContainer.gameObject);

			foreach (Mount mount in TrackedMounts)
			{
				// Unity's null check also skips mounts that have already been destroyed.
				if (mount != null)
				{
					mount.OnHold -= OnEquipped;
				}
			}

			foreach (Mount mount in TrackedMounts)
			{
				if (mount != null)
				{
					mount.OnRelease -= OnUnequipped;
				}
			}
		}

        void OnEquipped(Mountable mountable)
        {
            Item item = mountable as Item;
            // Only Item mountables are tracked, and a repeated hold adds no duplicate.
            if ( item != null && !EquippedItems.Contains( item ) )
            {
                EquippedItems.Add( item );
            }
        }

        void OnUnequipped(Mountable mountable)
        {
            Item item = mountable as Item;
            if ( item != null && EquippedItems.Contains(item) )
            {
                EquippedItems.Remove( item );
            }
        }

        public void Store( Item item )
        {
            if ( item != null && !Items.Contains( item ) )
            {
                Items.Add( item );

                item.Unmount();
                // worldPositionStays keeps the item's world position and rotation as it moves
                // under the hidden container.
                item.transform.SetParent( HiddenContainer, true );
            }
        }

        public void Remove( Item item )
        {
            int index = Items.IndexOf( item );
            if ( index >= 0 )
            {
                Items.RemoveAt( index );
                // At the scene root the item is active again if its own active flag is set.
                item.transform.SetParent( null, true );
            }
        }

        public void Equip(Item item, Mount mount)
        {
			if ( item != null && mount != null )
			{
				// Remove does nothing for items that are not stored, so an unstored item can be
				// equipped too.
				Remove( item );
				mount.Holding = item;
			}
        }

		#endregion
    }
}
