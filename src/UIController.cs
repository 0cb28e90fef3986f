/*
 * Spawns info popups from InfoPopupPrefab at a given transform's position and rotation, then hands
 * the text to InfoPopup.SetupPopup, which registers the popup on its stack. The static ShowInfo
 * overloads find the UIController by tag, so callers without a reference can show a popup. These
 * always face the player and use a zero duration, so they advance only on Return.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIController : MonoBehaviour
{

    public GameObject InfoPopupPrefab;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }



    public void ShowInfoPopup(string text, Transform position, bool facePlayer = true, float duration = 0.0f)
    {
        // The prefab must carry an InfoPopup component, because its result is used without a null
        // check.
        GameObject popupObject = (GameObject)Instantiate(InfoPopupPrefab, position.position, position.rotation);
        InfoPopup popup = popupObject.GetComponent<InfoPopup>();
        popup.SetupPopup(text, facePlayer, duration);


    }

    public static void ShowInfo(string text, Transform location)
    {

        // Requires a scene object tagged with Tags.UIController that has this component; the
        // lookup is repeated on every call.
        UIController ui = GameObject.FindGameObjectWithTag(Tags.UIController).GetComponent<UIController>();
        ui.ShowInfoPopup(text, location, true, 0.0f);

    }

    public void ShowInfoPopup(List<string> text, Transform position, bool facePlayer = true, float duration = 0.0f)
    {
        GameObject popupObject = (GameObject)Instantiate(InfoPopupPrefab, position.position, position.rotation);
        InfoPopup popup = popupObject.GetComponent<InfoPopup>();
        // The list overload queues every entry after the first, and the caller's list is left
        // unchanged.
        popup.SetupPopup(text, facePlayer, duration);


    }

    public static void ShowInfo(List<string> text, Transform location)
    {

        UIController ui = GameObject.FindGameObjectWithTag(Tags.UIController).GetComponent<UIController>();
        // Same lookup as the single-string overload, with facePlayer true and duration 0.
        ui.ShowInfoPopup(text, location, true, 0.0f);

    }
    
}
