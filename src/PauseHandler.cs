/*
 * Forwards a mouse click on this object's collider to GamePlayController's pause button handler.
 */
using UnityEngine;

public class PauseHandler : MonoBehaviour {
	
	
	void  OnMouseDown()
	{
        Debug.Log("OnMouseDown");
		GamePlayController.gamePlayController.HandleGamePauseBtn();			
	}
	

}
