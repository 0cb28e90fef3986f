/*
 * Moves one or more cards along a queue of AnimationSegments and releases them when the queue
 * empties. Each Start method fills the card list, the segments, the target stack and the behaviour
 * flags, and resets progress. Update is then called once per frame: it advances curPos through the
 * first segment by deltaTime times that segment's speed, drops the segment at 1, and calls Finish
 * after the last one. Finish clears IsAnimating, flips the cards, handles the recycle and win
 * cases, and refreshes the target stack's layout. The flags are only raised by the Start methods
 * that need them, and only updateStackPosition is ever lowered (in StartDiscardAnimation), so a
 * reused instance keeps earlier flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardAnimation {

	/// <summary>
	/// Only StartInitialAnimation and StartAnimationToDeck read this, to choose their faster
	/// speeds.
	/// </summary>
	public static bool QuickAnimations = false;

	/// <summary>
	/// Queue of legs. Only element 0 is ever evaluated, and it is removed once curPos reaches 1.
	/// </summary>
	List<AnimationSegment> segments;

	/// <summary>
	/// Stack whose card positions are refreshed in Finish. It is null for the discard, to-deck and
	/// win animations.
	/// </summary>
	CardStack cs;

	List<Card> cards;
	/// <summary>
	/// Filled only by StartMoveCancelAnimation, in the same order as cards, so IndexOf in Update
	/// finds each card's own start.
	/// </summary>
	List<Vector3> startPoints;
	Deck deck;

	bool isFinished;
	/// <summary>
	/// Progress through segments[0], kept in 0..1.
	/// </summary>
	float curPos;

	bool flipDown = false;
	bool deckRecycle = false;
	bool isWinAnimation = false;
	bool updateStackPosition = false;

	/// <summary>
	/// Must run only after a Start method has filled cards and segments, because cards[0] and
	/// segments[0] are read unguarded.
	/// </summary>
	public void Update(){
		if (!isFinished) {
			// Captured before anything moves, so the offsets of the other cards from the lead card
			// can be kept below.
			Vector3 leadPosition = cards[0].transform.position;

			// Clamping ensures curPos reaches exactly 1, so the segment's end is hit and the
			// removal below fires. Any time beyond that is discarded. For example, at speed 3 and
			// 60 fps each frame adds 0.05, so the segment takes 20 frames; a leg at speed 21 takes
			// about 3 frames.
			curPos = Mathf.Clamp01 (curPos + Time.deltaTime * segments [0].speed);

			if(updateStackPosition){
				// Stack positions are refreshed every frame and written into endPoint, so a
				// cancelled drag still lands if the stack moves; each card follows the straight
				// line from where it started toward its own slot.
				cards[0].GetCardStack().UpdateCardPositions();
				// Rotation is computed once for all cards. Only the positions differ, because the
				// single segment's endpoints are rewritten before each GetPoint call.
				Quaternion rot =  segments [0].GetRotation (curPos);
				foreach (Card c in cards) {
					Vector3 stackPos = c.GetStackPosition();
					segments [0].startPoint = startPoints [cards.IndexOf (c)];
					segments [0].endPoint = stackPos;
					Vector3 position = segments [0].GetPoint (curPos);
					c.transform.position = position;
					c.transform.rotation = rot;
				}
			}else{
				// The path is sampled once for the lead card. Every card is shifted by the same
				// amount, so the group keeps its shape.
				Vector3 position = segments [0].GetPoint (curPos);
				Quaternion rot =  segments [0].GetRotation (curPos);
				
				foreach (Card c in cards) {
					c.transform.position = position + (c.transform.position-leadPosition);
					c.transform.rotation = rot;
				}
			}

			if (curPos >= 1f) {
				segments.RemoveAt (0);
				if (segments.Count <= 0) {
					Finish ();
				} else {
					// Each new segment restarts from 0 rather than carrying over the remainder.
					curPos = 0.0f;	
				}
			}
		}
	}

	public bool ContainsCard(Card c){
		// Null-checked because cards stays null on a fresh instance until a Start method runs.
		if (cards != null && cards.Contains (c)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Releases the cards immediately. Unlike Finish, it does not set isFinished, flip the cards or
	/// refresh cs. Recycled cards are still parked at their current transform and deactivated.
	/// </summary>
	public void QuickFinish(){
		foreach (Card c in cards) {
			c.IsAnimating = false;
			c.HideTrail();

			if (deckRecycle) {
				c.SetStackPosition (c.transform.position, c.transform.rotation);
				c.gameObject.SetActive (false);
			}
		}
	}

	public void Finish(){
		isFinished = true;

		foreach (Card c in cards) {
			c.IsAnimating = false;
			c.HideTrail();

			if(flipDown){
				c.FlipDown();
			}else{
				c.UpdateFlip();
			}

			if(isWinAnimation){
				c.EndEndAnimation();
			}

			if (deckRecycle) {
				// Records where the card stopped as its stack position before hiding it.
				c.SetStackPosition (c.transform.position, c.transform.rotation);
				c.gameObject.SetActive (false);
			}
		}

		if (cs != null) {
			cs.UpdateCardPositions ();
		}
	}

	public void StartWasteRefreshAnimation(CardStack waste, Card card){
		cs = waste;

		cards = new List<Card> ();
		cards.Add (card);

		card.IsAnimating = true;
		// The card is added to the stack before GetStackPosition is read, so the target reflects
		// its place in that stack.
		cs.AddCard (cards);

		card.transform.Rotate(new Vector3(0f, 0f, 180f));

		Vector3 cp2 = card.GetStackPosition ();
		// The midpoint is pushed 0.1 to 0.15 against the card's up. The second leg runs seven
		// times faster, at speed 21, than the first.
		Vector3 cp1 = Vector3.Lerp (card.transform.position, cp2, 0.5f) - card.transform.up * Random.Range (0.1f, 0.15f);

		Quaternion cp2rot = card.GetStackRotation();
		Quaternion cp1rot = Quaternion.Lerp(card.transform.rotation, card.GetStackRotation(), 0.5f);

		segments = new List<AnimationSegment> ();
		AnimationSegment s = new AnimationSegment ();
		s.SetupLinear (card.transform.position, card.transform.rotation,
		               cp1, cp1rot);

		segments.Add (s);

		s = new AnimationSegment ();
		s.SetupLinear (cp1, cp1rot,
		               cp2, cp2rot);
		s.speed *= 7;
		segments.Add (s);
		
		isFinished = false;
		curPos = 0.0f;
	}

	public void StartMoveAnimation(CardStack _cs, List<Card> _cards){
		
		cs = _cs;
		
		cards = new List<Card> (_cards);
		foreach (Card c in cards) {
			c.IsAnimating = true;
		}

		cs.AddCard (cards);
		
		Vector3 cp2 = _cards[0].GetStackPosition();
		// The waypoint overshoots the target by 0.03 to 0.08 along the approach and is lifted 0.1
		// to 0.15 along the stack's up. The integer Random.Range below gives a yaw from -35 to 34
		// degrees. Only cards[0]'s path is computed, and the others follow it.
		Vector3 cp1 = cp2 + (cp2-_cards[0].transform.position).normalized * Random.Range (0.03f, 0.08f) + _cs.transform.up * Random.Range (0.1f, 0.15f);
		
		Quaternion cp2rot = _cards [0].GetStackRotation();
		Quaternion cp1rot = cp2rot * Quaternion.Euler (0f, Random.Range (-35, 35), 0f);
		
		segments = new List<AnimationSegment> ();
		AnimationSegment s = new AnimationSegment ();
		s.SetupLinear (_cards[0].transform.position, _cards[0].transform.rotation,
		               cp1, cp1rot);
		
		segments.Add (s);
		
		s = new AnimationSegment ();
		s.SetupLinear (cp1, cp1rot,
		               cp2, cp2rot);
		s.speed *= 7;
		segments.Add (s);

		isFinished = false;
		curPos = 0.0f;
	}

	public void StartQuadraticMoveAnimation(CardStack _cs, List<Card> _cards, Vector3 lastMoveDirection){
		
		cs = _cs;
		
		cards = new List<Card> (_cards);
		foreach (Card c in cards) {
			c.IsAnimating = true;
		}
		
		cs.AddCard (cards);
		
		// The final leg is faster for a quicker drag. A magnitude of 0.5 gives 5, and the second
		// leg runs at 15; a magnitude of 0.1 gives 1, clamped up to 3, so the leg runs at 9.
		float speedMod = Mathf.Clamp(lastMoveDirection.magnitude*10, 3f, 10f);

		Vector3 cp2 = _cards[0].GetStackPosition();
		Vector3 cp1 = cp2 + (cp2-_cards[0].transform.position).normalized * Random.Range (0.03f, 0.08f) + _cs.transform.up * Random.Range (0.1f, 0.15f);
		// Used as the quadratic's control point, it bends the first leg toward the direction of
		// the last drag.
		Vector3 cp0 = cp1 + lastMoveDirection.normalized * 0.2f;
		
		Quaternion cp2rot = _cards [0].GetStackRotation();
		Quaternion cp1rot = cp2rot * Quaternion.Euler (0f, Random.Range (-35, 35), 0f);
		
		segments = new List<AnimationSegment> ();
		AnimationSegment s = new AnimationSegment ();
		s.SetupQuadratic (_cards[0].transform.position, _cards[0].transform.rotation,
		               cp1, cp1rot, cp0);
		
		segments.Add (s);
		
		s = new AnimationSegment ();
		s.SetupLinear (cp1, cp1rot,
		               cp2, cp2rot);
		s.speed *= speedMod;
		segments.Add (s);
		
		isFinished = false;
		curPos = 0.0f;
	}

	public void StartMoveCancelAnimation(List<Card> _cards){
		
		cards = new List<Card> (_cards);
		// Each card's start is recorded so Update can send it straight to its own slot. The
		// segment's endpoints here are overwritten every frame.
		startPoints = new List<Vector3> ();
		foreach (Card c in cards) {
			c.IsAnimating = true;
			startPoints.Add (c.transform.position);
		}

		Vector3 cp2 = _cards [0].GetStackPosition ();
		Quaternion cp2rot = _cards [0].GetStackRotation ();
		
		segments = new List<AnimationSegment> ();
		AnimationSegment s = new AnimationSegment ();
		s.SetupLinear (_cards[0].transform.position, _cards[0].transform.rotation,
		               cp2, cp2rot);
		
		segments.Add (s);

		isFinished = false;
		updateStackPosition = true;
		curPos = 0.0f;
	}

	public void StartDiscardAnimation(Card card, Deck _deck){
		cards = new List<Card> ();
		cards.Add (card);
		card.IsAnimating = true;
		card.ShowTrail();

		updateStackPosition = false;
		
		deck = _deck;
		// cs is null afterward, so Finish refreshes no stack. deckRecycle makes Finish park and
		// deactivate the card instead.
		deck.DiscardCardsWithAnimation (cards);

		deckRecycle = true;
		card.FadeOut (0.75f);

		cs = null;
		segments = new List<AnimationSegment> ();
		AnimationSegment s = new AnimationSegment ();

		// TransformVector applies the card's rotation and scale, so the card slides 0.2 down its
		// own y axis. At speed 1.5 this takes about 0.67 s, close to the 0.75 fade.
		Vector3 target = card.transform.position + card.transform.TransformVector(new Vector3 (0f, -0.2f, 0f));
		s.SetupLinear (card.transform.position, card.transform.rotation,
		               target, card.transform.rotation);
		s.speed = 1.5f;
		segments.Add (s);

		isFinished = false;
		curPos = 0.0f;
	}

	public void StartWasteShiftAnimation(List<Card> _cards, Waste _waste){
		cards = new List<Card>(_cards);
		foreach (Card c in cards) {
			c.IsAnimating = true;
		}

		cs = _waste;
		// Positions are refreshed first so GetStackPosition returns the shifted slot. The card's
		// rotation is left unchanged.
		cs.UpdateCardPositions ();

		segments = new List<AnimationSegment> ();
		AnimationSegment s = new AnimationSegment ();

		Vector3 target = cards[0].GetStackPosition();
		s.SetupLinear (cards[0].transform.position, cards[0].transform.rotation,
		               target, cards[0].transform.rotation);
		s.speed = 3f;
		segments.Add (s);
		
		isFinished = false;
		curPos = 0.0f;
	}

	public void StartInitialAnimation(CardStack _cs, Card card, float deckOffset){
		cards = new List<Card> ();
		cards.Add (card);

		cs = _cs;

		foreach (Card c in cards) {
			c.IsAnimating = true;
			c.ShowTrail();
		}
		

		segments = new List<AnimationSegment> ();
		AnimationSegment s = new AnimationSegment ();

		// cp2 is a lifted point used as the first leg's control point. That leg ends at cp1, which
		// is a quarter of the way from cp2 to the stack slot.
		Vector3 cp2 = card.transform.position + new Vector3(0f, 0.3f + deckOffset, 0f);
		Vector3 cp1 = Vector3.Lerp(cp2, card.GetStackPosition(), 0.25f);

		s.SetupQuadratic (card.transform.position, card.transform.rotation,
		               cp1, card.transform.rotation, cp2);

		if (QuickAnimations) {
			s.speed = 2.1f;
		} else {
			s.speed = 0.7f;
		}

		segments.Add (s);

		Vector3 target = card.GetStackPosition() + new Vector3(-0.5f, 0f, 0f);
		s = new AnimationSegment ();
		// The first control point comes from GetTangentialControlPoint: cp1 plus (cp1 - cp2). This
		// carries the descent on smoothly from the first leg. The second control point sits 0.5
		// left of the slot.
		s.SetupCubic (segments[0], card.GetStackPosition(),
		              card.GetStackRotation(), target, 1f);


		// At 0.7 each leg takes about 1.4 s; at 2.1 it takes about 0.48 s.
		if (QuickAnimations) {
			s.speed = 2.1f;
		} else {
			s.speed = 0.7f;
		}
		segments.Add (s);

		isFinished = false;
		curPos = 0.0f;
	}

	public void StartAnimationToDeck(Deck deck, Card card){
		// Unity's == on Vector3 is approximate. A card already at the deck only marks the
		// animation finished, without touching cards or segments.
		if (card.transform.position == card.GetDeckLocation ()) {
			isFinished = true;
			return;
		}

		cards = new List<Card> ();
		cards.Add (card);
		cs = null;


		foreach (Card c in cards) {
			c.IsAnimating = true;
			c.ShowTrail();
			c.KillAnimation();
		}
		segments = new List<AnimationSegment> ();
		AnimationSegment s = new AnimationSegment ();
		

		// The control points are pushed 0 to 0.7 along +x from the start and along -x from the
		// deck. At speed 0.5 to 1 the flight lasts 1 to 2 s.
		Vector3 cp1 = card.transform.position + new Vector3(1f*Random.Range(0f, 0.7f), 0f, 0f);
		Vector3 cp2 = card.GetDeckLocation() + new Vector3(-1f*Random.Range(0f, 0.7f), 0f, 0f);
		s.SetupCubic (card.transform.position, card.transform.rotation,
		              card.GetDeckLocation(), deck.deskLocation.rotation, 
		              cp1, cp2);
		if (QuickAnimations) {
			s.speed = Random.Range(3, 3.1f);
		} else {
			s.speed = Random.Range(0.5f, 1f);
		}
		segments.Add (s);
		flipDown = true;

		isFinished = false;
		curPos = 0.0f;

	}

	public void StartWinAnimation2(Card card, GameObject player, Deck deck){
		cards = new List<Card> ();
		cards.Add (card);
		card.IsAnimating = true;
		card.ShowTrail();
		flipDown = true;

		cs = null;
		isWinAnimation = true;

		card.StartEndAnimation2();

		segments = new List<AnimationSegment> ();
		AnimationSegment s = new AnimationSegment ();
		// This segment has zero length, so Update pins the card at its current position for about
		// 1.4 s at speed 0.7 before Finish runs.
		s.SetupLinear (card.transform.position, card.transform.rotation,
		               card.transform.position, card.transform.rotation);
		s.speed = 0.7f;
		segments.Add (s);

		
		isFinished = false;
		curPos = 0.0f;
	}

	public void StartWinAnimation(Card card, GameObject player, Deck deck){
		cards = new List<Card> ();
		cards.Add (card);
		card.IsAnimating = true;
		card.ShowTrail();
		flipDown = true;

		cs = null;
		isWinAnimation = true;

		card.StartEndAnimation();

		// Nine points give eight cubic legs. The middle seven are offsets in the player's local
		// frame, rising while they circle the player. At speed 0.5 each leg takes 2 s, about 16 s
		// in total.
		List<Vector3> targets = new List<Vector3> ();
		targets.Add (card.transform.position);
		targets.Add (player.transform.TransformVector(new Vector3(0f, 0.5f, -1.25f))+player.transform.position);
		targets.Add (player.transform.TransformVector(new Vector3(-1.25f, 0.75f, 0f))+player.transform.position);
		targets.Add (player.transform.TransformVector(new Vector3(0f, 1f, 1.25f))+player.transform.position);
		targets.Add (player.transform.TransformVector(new Vector3(1.25f, 1.25f, 0f))+player.transform.position);
		targets.Add (player.transform.TransformVector(new Vector3(0f, 1.25f, -1.25f))+player.transform.position);
		targets.Add (player.transform.TransformVector(new Vector3(-1.25f, 1.25f, 0f))+player.transform.position);
		targets.Add (player.transform.TransformVector(new Vector3(0f, 1.25f, 1.25f))+player.transform.position);
		targets.Add (card.GetDeckLocation());
		
		segments = new List<AnimationSegment> ();
		
		for (int i = 0; i < targets.Count-1; i++) {
			AnimationSegment s = new AnimationSegment ();
			s.SetupCubic (targets[i], card.transform.rotation,
			              targets[i+1], card.transform.rotation,
			              GetNiceTangent(targets[i], targets[i+1]),
			              GetNiceTangent(targets[i], targets[i+1]));
			s.speed = 0.5f;
			segments.Add (s);
		}

		// Every leg keeps the card's rotation, so only the final leg turns it to the deck's
		// rotation.
		segments [segments.Count - 1].endRot = deck.deskLocation.rotation;

		isFinished = false;
		curPos = 0.0f;
	}

	//Helpers
	private Vector3 GetNiceTangent(Vector3 p1, Vector3 p2){
		Vector3 dist = p2 - p1;
		Vector3 perpendicular = (Vector3.Cross (dist, Vector3.up).normalized * dist.magnitude);
		Vector3 midPoint = p1 + dist * 0.5f + perpendicular;
		Vector3 end = midPoint - p1;
		return p1 + end * 1f;
	}

	/// <summary>
	/// This is also true right after StartAnimationToDeck returns early for a card already at the
	/// deck.
	/// </summary>
	public bool IsFinished(){
		return isFinished;
	}


}
