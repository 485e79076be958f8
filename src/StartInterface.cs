/*
 * Plays a start-screen intro: FoxGhostArt appears after two seconds and steps through ten
 * FoxSprites frames. When a menu button calls DoActionButton, the animation plays in reverse while
 * the ambient audio fades to silence, and then the game starts or the application quits. StartAnim
 * is the shared flag that makes any button press wait until the intro has finished. Only one
 * action coroutine runs at a time, because a new press stops the previous one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StartInterface : MonoBehaviour {
	public Image FoxGhostArt;
	public AudioSource ambient;
	public AudioSource fight;

	/// <summary>
	/// Needs at least ten frames, since indices 0 through 9 are read.
	/// </summary>
	public Sprite[] FoxSprites;
	Coroutine IDoAction;

	public PlayerAction playerAction;

	/// <summary>
	/// Cleared only at the end of Start; DoAction polls it every frame.
	/// </summary>
	bool StartAnim = true;

	IEnumerator Start () {
		FoxGhostArt.gameObject.SetActive(false);
		yield return new WaitForSeconds(2);
		FoxGhostArt.gameObject.SetActive(true);
		FoxGhostArt.sprite = FoxSprites[0];
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[1];
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[2];
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[3];
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[4];
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[5];
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[6];
		yield return new WaitForSeconds(0.05f);
		FoxGhostArt.sprite = FoxSprites[7];
		yield return new WaitForSeconds(0.05f);
		FoxGhostArt.sprite = FoxSprites[8];
		yield return new WaitForSeconds(0.025f);
		FoxGhostArt.sprite = FoxSprites[9];
		StartAnim = false;
	}

	public void DoActionButton(int actionIndex)
	{
		// Stopping the earlier coroutine keeps two reverse animations from writing the sprite and
		// volume at the same time.
		if (IDoAction != null) {
			StopCoroutine (IDoAction);
		}
		IDoAction = StartCoroutine(DoAction (actionIndex));
	}	

	IEnumerator DoAction(int actionIndex)
	{
		while (StartAnim) {
			yield return null;
		}

		// Plays frames 8 down to 0 while lowering the volume by 0.1 at each 0.1 s step, from 0.9
		// down to 0 over about 0.9 s.
		FoxGhostArt.sprite = FoxSprites[8];
		ambient.volume = 0.9f;
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[7];
		ambient.volume = 0.8f;
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[6];
		ambient.volume = 0.7f;
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[5];
		ambient.volume = 0.6f;
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[4];
		ambient.volume = 0.5f;
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[3];
		ambient.volume = 0.4f;
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[2];
		ambient.volume = 0.3f;
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[1];
		ambient.volume = 0.2f;
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.sprite = FoxSprites[0];
		ambient.volume = 0.1f;
		yield return new WaitForSeconds(0.1f);
		FoxGhostArt.gameObject.SetActive(false);
		ambient.volume = 0f;

		yield return new WaitForSeconds (0.5f);

		// Index 0 hides this menu and initializes the PlayerAction singleton, index 1 quits, and
		// any other value skips the switch and goes straight to gameStart.
		switch(actionIndex)
		{
		    case 0:
			gameObject.SetActive(false);
			PlayerAction.Instance.Init();
			break;
		    case 1:
			Application.Quit();
			break;
		}
		// Runs after the switch for any index but quit.
		if (actionIndex != 1) {
			playerAction.gameStart();
		}
	}
}
