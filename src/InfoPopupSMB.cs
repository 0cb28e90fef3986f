using UnityEngine;
using UnityEngine.UI;

/**
 * 	Info Popup
 *  State Machine behaviours that determine the current open state of the Info Popup.
 */
public class InfoPopupSMB : StateMachineBehaviour
{
	/// <summary>
	/// Leaving this animator state is treated as the popup being hidden, so the Animator's object
	/// must also carry an InfoPopup.
	/// </summary>
	public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.GetComponent<InfoPopup>().OnHidden();
	}
}
