using UnityEngine;
using cookiestar;
using cookiestar.models;

/// <summary>
/// Hints and first-play instructions. After timeToSuggest idle seconds in play, the two pieces of
/// one valid swap play their "isHint" animation until ResetSuggestion. Each mode's swap
/// instruction and the cookie star instruction are shown once ever (PlayerPrefs flags).
/// </summary>
public class SupportController : MonoBehaviour {
	public static SupportController support;
	private const string KEY_INSTRUCTION = "KEY_INSTRUCTION_";
	private const string KEY_INSTRUCTION_COOKIE_STAR = "KEY_INSTRUCTION_COOKIE_STAR";
	/// <summary>
	/// Variant indices under the instruction dialog's second child.
	/// </summary>
	private const int SWAP_INSTRUCTION = 0;
	private const int COOKIE_STAR_INSTRUCTION = 1;

	public bool instructing;
	public float timeToSuggest = 5f;
	/// <summary>
	/// Local positions of the instruction dialog and of its figure.
	/// </summary>
	public Vector3 dialogPosition;
	public Vector3 peoplePosition;

	private bool instructionUnseen;
	private float idleTime;
	private Cookie[] hint;

	void Awake () {
		support = this;
	}

	void Update () {
		if (!GamePlayController.isPlay || instructing || hint != null)
			return;
		idleTime += Time.deltaTime;
		if (idleTime < timeToSuggest)
			return;
		hint = FindValidSwap ();
		if (hint != null) {
			SetHint (hint [0], true);
			SetHint (hint [1], true);
		} else {
			// No move now: look again after another idle period.
			idleTime = 0f;
		}
	}

	/// <summary>
	/// Reads whether this game mode's instruction has been seen.
	/// </summary>
	public void InitInstruction () {
		instructing = false;
		instructionUnseen = PlayerPrefs.GetInt (KEY_INSTRUCTION + InitGamePlay.GAME_MODE, 0) == 0;
	}

	/// <summary>
	/// Shows this mode's instruction once, the arrow on a piece of a valid swap.
	/// </summary>
	public void CheckToInstruct () {
		if (!instructionUnseen || instructing || !GamePlayController.isPlay)
			return;
		Cookie[] swap = FindValidSwap ();
		if (swap == null)
			return;
		instructionUnseen = false;
		PlayerPrefs.SetInt (KEY_INSTRUCTION + InitGamePlay.GAME_MODE, 1);
		ShowInstruction (swap [0].GetGameObject (), SWAP_INSTRUCTION);
	}

	/// <summary>
	/// Shows the cookie star instruction once, the arrow on the cookie star.
	/// </summary>
	public void InstructMoveCookieStar () {
		if (PlayerPrefs.GetInt (KEY_INSTRUCTION_COOKIE_STAR, 0) != 0 || instructing || !GamePlayController.isPlay)
			return;
		foreach (Cookie item in ItemEventHandler.itemMatrix) {
			if (item.GetItemType ().Equals (Cookie.cookie) && item.GetGameObject () != null) {
				PlayerPrefs.SetInt (KEY_INSTRUCTION_COOKIE_STAR, 1);
				ShowInstruction (item.GetGameObject (), COOKIE_STAR_INSTRUCTION);
				return;
			}
		}
	}

	public void HideInstruction () {
		if (instructing) {
			PopupController.popup.HideInstruction ();
			instructing = false;
		}
	}

	/// <summary>
	/// Clears the shown hint and restarts the idle clock.
	/// </summary>
	public void ResetSuggestion () {
		if (hint != null) {
			SetHint (hint [0], false);
			SetHint (hint [1], false);
			hint = null;
		}
		idleTime = 0f;
	}

	private void ShowInstruction (GameObject target, int index) {
		PopupController.popup.PopupInstruction (dialogPosition, peoplePosition, target.transform.position, index);
		instructing = true;
	}

	private static void SetHint (Cookie item, bool val) {
		item.SetIsHint (val);
		GameObject obj = item.GetGameObject ();
		if (obj != null) {
			Animator anim = obj.GetComponent<Animator> ();
			if (anim != null)
				anim.SetBool ("isHint", val);
		}
	}

	/// <summary>
	/// First swap of two adjacent swappable pieces (right or lower neighbour) that makes a chain,
	/// tried on a copy of the board; null when there is none.
	/// </summary>
	private static Cookie[] FindValidSwap () {
		Cookie[,] items = ItemEventHandler.itemMatrix;
		if (items == null)
			return null;
		Cookie[,] copy = (Cookie[,])items.Clone ();
		int rows = items.GetLength (0);
		int cols = items.GetLength (1);
		for (int i = 0; i < rows; i++) {
			for (int j = 0; j < cols; j++) {
				for (int d = 0; d < 2; d++) {
					int r = i + d;
					int c = j + 1 - d;
					if (r >= rows || c >= cols || !CanSwap (items [i, j]) || !CanSwap (items [r, c]))
						continue;
					copy [i, j] = items [r, c];
					copy [r, c] = items [i, j];
					bool valid = ItemHandler.CheckValidChainAtItem (copy, i, j) || ItemHandler.CheckValidChainAtItem (copy, r, c);
					copy [i, j] = items [i, j];
					copy [r, c] = items [r, c];
					if (valid)
						return new Cookie[] { items [i, j], items [r, c] };
				}
			}
		}
		return null;
	}

	private static bool CanSwap (Cookie item) {
		return item != null && item.GetCanSwap () && item.GetGameObject () != null;
	}
}
