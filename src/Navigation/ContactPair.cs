/*
 * Keeps one static singly linked list of unordered shape pairs, newest first, and recycles pair
 * objects through a stack. CreateContact returns null for a pair already listed in either order.
 * ClearContacts moves every listed pair into the cache and empties the list. Deinitialize drops
 * both the list and the cache without recycling. All callers share the same list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Navigation
{
	internal class ContactPair
	{
		public ContactPair next;

		public CollisionShape shapeA;

		public CollisionShape shapeB;

		private static ContactPair contactList;

		private ContactPair()
		{
		}

		private static Stack<ContactPair> pairCache = new Stack<ContactPair>();

		public static ContactPair CreateContact(CollisionShape shapeA, CollisionShape shapeB)
		{
			if (!ContactPair.IsNewContact(shapeA, shapeB))
			{
				return null;
			}
			ContactPair contactPair = null;
			if (ContactPair.pairCache.Count == 0)
			{
				contactPair = new ContactPair();
			}
			else
			{
				contactPair = ContactPair.pairCache.Pop();
			}
			contactPair.shapeA = shapeA;
			contactPair.shapeB = shapeB;
			contactPair.next = ContactPair.contactList;
			ContactPair.contactList = contactPair;
			return contactPair;
		}

		private static bool IsNewContact(CollisionShape shapeA, CollisionShape shapeB)
		{
			// This scans the whole list, so building n contacts costs about n²/2 comparisons.
			for (ContactPair contactPair = ContactPair.contactList; contactPair != null; contactPair = contactPair.next)
			{
				if ((contactPair.shapeA == shapeA && contactPair.shapeB == shapeB) || (contactPair.shapeA == shapeB && contactPair.shapeB == shapeA))
				{
					return false;
				}
			}
			return true;
		}

		public static ContactPair GetFirstContact()
		{
			return ContactPair.contactList;
		}

		public static void ClearContacts()
		{
			ContactPair nextPair;
			for (ContactPair contactPair = ContactPair.contactList; contactPair != null; contactPair = nextPair)
			{
				nextPair = contactPair.next;
				// Clearing references keeps pooled pairs from holding shapes alive.
				contactPair.next = null;
				contactPair.shapeA = null;
				contactPair.shapeB = null;
				ContactPair.pairCache.Push(contactPair);
			}
			ContactPair.contactList = null;
		}

		public static void Deinitialize()
		{
			ContactPair.contactList = null;
			ContactPair.pairCache = new Stack<ContactPair>();
		}
	}
}
