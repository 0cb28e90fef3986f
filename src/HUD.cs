/*
 * Drives the heads-up display: toast notifications, a message panel and a card count label. A
 * toast without a trigger transform reuses one screen-space backer that fades in, stays four
 * seconds and fades out through a coroutine. A toast with a trigger spawns a prefab at the
 * trigger's position plus an offset and adds it to a list. Update destroys each listed toast once
 * it reports finished. A static instance set in OnEnable gives other code access, and OnDestroy
 * clears it only if it still points here.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HUD : MonoBehaviour 
{
	public Text toasterText;
	public GameObject toasterBacker;
	public Text messageText;
	public GameObject messageBacker;

	public GameObject toasterPrefab;
	public Text cardCountText;

	/// <summary>
	/// Null until an enabled HUD runs OnEnable, and null again after that HUD is destroyed.
	/// </summary>
	static HUD instance;
	List<ToasterObject> activeToasters;
	float timer = 0f;
	float elapsed;
	int frames;
	
	public static HUD GetInstance()
	{
		return instance;
	}

	void Start () 
	{
		activeToasters = new List<ToasterObject>();
		// The label starts hidden, and no code here shows it again; the count methods only change
		// its text.
		cardCountText.gameObject.SetActive(false);
	}

	void OnEnable()
	{
		instance = this;
	}

	void Update()
	{
		// Walks backward so RemoveAt does not shift entries not yet visited.
		for(int i = activeToasters.Count - 1; i >= 0; i--)
		{
			if(activeToasters[i].IsFinished)
			{
				Destroy(activeToasters[i].gameObject);
				activeToasters.RemoveAt(i);
			}
			else
			{
				// Keeps each unfinished world-space toast facing the same way as the HUD.
				activeToasters[i].transform.rotation = transform.rotation;
			}
		}
	}

	void OnDestroy()
	{
		// A destroyed older HUD must not clear a newer instance registered by a later OnEnable.
		if(instance == this)
		{
			instance = null;
		}
	}

	public void ShowClueToaster(ClueData clue, Vector3 offset, Transform triggerObject = null)
	{
		string cardFeedback = string.Format(Localization.Get("CLUE_TOAST"), Localization.Get(clue.NameKey));
		ShowToaster(cardFeedback, offset, triggerObject);
	}
	
	public void ShowUnlockToaster(int tableID, Vector3 offset, Transform triggerObject = null)
	{
		TableStats stats = PlayerData.GetCurrentEnvironment().GetTableStats(tableID);
		string tableName = PlayerData.GetCurrentEnvironment().GetTableName(tableID);

		string cardFeedback = string.Empty;
		if(!stats.IsUnlocked())
		{
			// With 2 cards found and CardsToUnlock of 5, this reads "2/5".
			string countString = stats.UnlockedCardCount().ToString() + "/" + TableStats.CardsToUnlock.ToString();
			cardFeedback = string.Format(Localization.Get("UNLOCK_CARD_FOUND"), tableName, countString);
		}
		else
		{
			cardFeedback = string.Format(Localization.Get("TABLE_UNLOCKED"), tableName);
		}

		ShowToaster(cardFeedback, offset, triggerObject);
	}

	public void ShowToaster(string text, Vector3 offset, Transform triggerObject = null)
	{
		if(triggerObject == null)
		{
			toasterText.text = text;
			toasterBacker.SetActive(true);
			toasterBacker.GetComponent<UIAlphaTween>().FadeIn(0.5f);
			// Hides the backer about 4.5 seconds later: 4 seconds shown plus the 0.5 second fade.
			StartCoroutine(HideToasterCo());
		}
		else
		{
			GameObject toasterObject = Instantiate(toasterPrefab);
			// Spawned toasts appear at half scale.
			toasterObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			toasterObject.transform.position = triggerObject.position + offset;
			toasterObject.transform.rotation = transform.rotation;

			ToasterObject toaster = toasterObject.GetComponent<ToasterObject>();
			toaster.Setup(text);
			activeToasters.Add(toaster);
		}
	}

	public void HideToaster()
	{
		// Stops any iTween still running on the backer, such as a SlideTween, before hiding it.
		iTween.Stop(toasterBacker);
		toasterBacker.SetActive(false);
	}

	private IEnumerator HideToasterCo()
	{
		yield return new WaitForSeconds(4.0f);
		toasterBacker.GetComponent<UIAlphaTween>().FadeOut(0.5f);
		yield return new WaitForSeconds(0.5f);
		toasterBacker.SetActive(false);
	}

	//slides one piece of GUI from a position (in pixels) to another over the next X seconds
	public void SlideTween(Vector2 targetPos, float animationTime)
	{
		// iTween interpolates the anchored position and calls MoveGuiElement on this object with
		// each new value.
		iTween.ValueTo(toasterBacker,iTween.Hash(
			"from",toasterBacker.GetComponent<RectTransform>().anchoredPosition,
			"to",targetPos,
			"time",animationTime,
			"onupdatetarget",gameObject,
			"onupdate","MoveGuiElement"
			));
	}

	public void MoveGuiElement(Vector2 position)
	{
		toasterBacker.GetComponent<RectTransform>().anchoredPosition = position;
	}

	public void ShowMessage(string key)
	{
		messageBacker.SetActive(true);
		messageBacker.GetComponent<UIAlphaTween>().FadeIn(0.8f);
		messageText.text = Localization.Get(key);
	}

	public void SetMessage(string key)
	{
		messageText.text = Localization.Get(key);
	}

	public void HideMessage()
	{
		messageBacker.GetComponent<UIAlphaTween>().FadeOut(0.8f);
		// Deactivates only after the 0.8 second fade has finished.
		StartCoroutine(HideMessageCo());
	}
	
	private IEnumerator HideMessageCo()
	{
		yield return new WaitForSeconds(0.8f);
		messageBacker.SetActive(false);
	}

	public void UpdateCardCount(int active, int total)
	{
		if(cardCountText != null)
		{
			// Total comes first and the active count goes in parentheses: 3 active of 10 shows
			// "Card Count: 10 (3)".
			cardCountText.text = string.Format("Card Count: {0} ({1})", total, active);
		}
	}

	public void ResetCardCount()
	{
		if(cardCountText != null)
		{
			cardCountText.text = "Card Count: - ";
		}
	}
}
