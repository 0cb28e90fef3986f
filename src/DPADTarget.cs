/*
 * Holds explicit up, down, left and right neighbours for directional navigation. Its static
 * helpers splice an object into a chain of such neighbours, or cut one out of it. Links are read
 * from a CardStack, a Deck or a DPADTarget, chosen by the source's tag. They are written back
 * through the IDPADTarget event interface, so each kind of object updates its own links.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DPADTarget : MonoBehaviour {

	public GameObject upObject;
	public GameObject downObject;
	public GameObject rightObject;
	public GameObject leftObject;

	public GameObject GetObjectForDirection(CardGame.Direction direction) {
		switch(direction) {
		case CardGame.Direction.Up:
			return upObject;
		case CardGame.Direction.Down:
			return downObject;
		case CardGame.Direction.Left:
			return leftObject;
		case CardGame.Direction.Right:
			return rightObject;
		}
		// A direction value with no case returns null.
		return null;
	}

	public static CardGame.Direction GetOppositeDirection(CardGame.Direction direction) {
		switch (direction) {
		case CardGame.Direction.Up:
			return CardGame.Direction.Down;
		case CardGame.Direction.Down:
			return CardGame.Direction.Up;
		case CardGame.Direction.Left:
			return CardGame.Direction.Right;
		case CardGame.Direction.Right:
			return CardGame.Direction.Left;
		}
		// A direction value with no case maps to Down.
		return CardGame.Direction.Down;
	}

	/// <summary>
	/// Places newObject next to source in sourceDir. Traced for sourceDir Down with oldLink B:
	/// source receives (Up, newObject), newObject receives (Down, source) and (Up, B), and B
	/// receives (Down, newObject).
	/// </summary>
	public static void InsertBetween(GameObject source, GameObject newObject, CardGame.Direction sourceDir) {
		CardGame.Direction oppositeDir = GetOppositeDirection(sourceDir);
		GameObject oldLink = null;
		if (source.tag == Tags.Stack) {
			oldLink = source.GetComponent<CardStack>().GetObjectForDirection(sourceDir);
		} else if (source.tag == Tags.Deck) {
			oldLink = source.GetComponent<Deck>().GetObjectForDirection(sourceDir);
		} else {
			oldLink = source.GetComponent<DPADTarget>().GetObjectForDirection(sourceDir);
		}
		ExecuteEvents.Execute<IDPADTarget>(source, null,
			(x, y) => x.SetReturnDirection(oppositeDir, newObject));
		ExecuteEvents.Execute<IDPADTarget>(newObject, null,
			(x, y) => x.SetReturnDirection(sourceDir, source));
		// If source had no neighbour in that direction, only source and newObject are linked.
		if (oldLink != null) {
			ExecuteEvents.Execute<IDPADTarget>(newObject, null,
				(x, y) => x.SetReturnDirection(oppositeDir, oldLink));
			ExecuteEvents.Execute<IDPADTarget>(oldLink, null,
				(x, y) => x.SetReturnDirection(sourceDir, newObject));
		}
	}

	/// <summary>
	/// Skips over the neighbour of source in sourceDir by linking source to the object beyond it,
	/// so A→B→C becomes A linked with C; B's own links are not changed.
	/// </summary>
	public static void RemoveBetween(GameObject source, CardGame.Direction sourceDir) {
		CardGame.Direction oppositeDir = GetOppositeDirection(sourceDir);
		GameObject removedObject = null;
		if (source.tag == Tags.Stack) {
			removedObject = source.GetComponent<CardStack>().GetObjectForDirection(sourceDir);
		} else if (source.tag == Tags.Deck) {
			removedObject = source.GetComponent<Deck>().GetObjectForDirection(sourceDir);
		} else {
			removedObject = source.GetComponent<DPADTarget>().GetObjectForDirection(sourceDir);
		}
		// Nothing changes when source has no neighbour in that direction.
		if (removedObject == null) {
			return;
		}
		GameObject newDest = null;
		if (removedObject.tag == Tags.Stack) {
			newDest = removedObject.GetComponent<CardStack>().GetObjectForDirection(sourceDir);
		} else if (removedObject.tag == Tags.Deck) {
			newDest = removedObject.GetComponent<Deck>().GetObjectForDirection(sourceDir);
		} else {
			newDest = removedObject.GetComponent<DPADTarget>().GetObjectForDirection(sourceDir);
		}
		// Nothing changes when the neighbour has nothing beyond it, so the end of a chain keeps
		// its link.
		if (newDest == null) {
			return;
		}
		ExecuteEvents.Execute<IDPADTarget>(source, null,
			(x, y) => x.SetReturnDirection(oppositeDir, newDest));
		ExecuteEvents.Execute<IDPADTarget>(newDest, null,
			(x, y) => x.SetReturnDirection(sourceDir, source));
	}
}
