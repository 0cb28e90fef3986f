/*
 * Acts as a UI button that runs a reset, an automatic move to the foundations or an undo on the
 * CardGame, depending on actionType. Gaze and D-pad highlight both lead to LookOn and LookOff,
 * which swap in the highlight sprites and restore the saved ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameResetter : MonoBehaviour, IDPADTarget, IVisualMessageTarget {
	public GameUI ui;
	public GameActionType actionType;

	public Image backgroundSprite;
	public Image iconSprite;
	public Sprite backgroundHighlight;
	public Sprite iconHighlight;
	private Sprite backgroundNormal;
	private Sprite iconNormal;

	private CardGame cardGame;
	private Color startColor;
	
	/// <summary>
	/// The normal sprites are saved here so that LookOff can restore them. ui.cardGame must already
	/// be set.
	/// </summary>
	void Start() {
		cardGame = ui.cardGame;
		backgroundNormal = backgroundSprite.sprite;
		iconNormal = iconSprite.sprite;
		
	}
	
	void Update() {
		
	}
	
	public void Select() {
		switch (actionType) {
			case GameActionType.Reset:
				cardGame.ResetGame();
				break;
			case GameActionType.AutoFoundation:
				cardGame.AutoMoveToFoundation();
				break;
			case GameActionType.Undo:
				// UndoMove is a coroutine, so it has to be started here rather than called
				// directly.
				StartCoroutine(cardGame.UndoMove());
				break;
		}
	}
	
	public void LookOn () {
        InputHandler.Instance.SetCursor(InputHandler.CursorType.Interaction);
		// A missing highlight sprite leaves the current sprite in place.
		if (iconHighlight != null) {
			iconSprite.sprite = iconHighlight;
			iconSprite.SetNativeSize();
		}
		if (backgroundHighlight != null) {
			backgroundSprite.sprite = backgroundHighlight;
		}
	}
	
	public void LookOff () {
		iconSprite.sprite = iconNormal;
		iconSprite.SetNativeSize();
		backgroundSprite.sprite = backgroundNormal;
	}
	
	public void Deselect () {
		
	}

	public void OnHighlight() {
		LookOn();
	}

	public void OnRemoveHighlight() {
		LookOff();
	}

	public void OnSelect() {
		Select();
	}

	/// <summary>
	/// Needs a DPADTarget on the same object. The source goes on the opposite side, so that
	/// reversing the move returns to it.
	/// </summary>
	public void SetReturnDirection(CardGame.Direction direction, GameObject source) {
		DPADTarget dpTarget = GetComponent<DPADTarget>();
		switch (direction) {
			case CardGame.Direction.Up:
				dpTarget.downObject = source;
				break;
			case CardGame.Direction.Down:
				dpTarget.upObject = source;
				break;
			case CardGame.Direction.Left:
				dpTarget.rightObject = source;
				break;
			case CardGame.Direction.Right:
				dpTarget.leftObject = source;
				break;
		}
	}

	public enum GameActionType {
		Reset = 0,
		AutoFoundation = 1,
		Undo = 2,
	}
}
