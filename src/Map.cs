/*
 * Makes a level tile on the map clickable and sets its locked, unplayed or starred look.
 * OnMouseDown and OnMouseUp share static flags on CameraMovement. The release only acts if
 * CameraMovement.movement is still false; OnMouseDown clears that flag and other code may set it
 * during the press. On a valid release the tile saves its position and level index per game mode
 * in PlayerPrefs, moves the star marker onto itself and asks the camera to show the popup for map.
 * SetMapInfo reads map.Locked and map.Stars, so map must be assigned before it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class Map : MonoBehaviour {
    public Player map;
	// Use this for initialization
	void Start () {

	}
    /// <summary>
    /// Clears movement at press time so OnMouseUp can tell whether anything set it during the
    /// press. The 0.75 y scale squashes child 0 as pressed feedback.
    /// </summary>
    void OnMouseDown()
    {
        CameraMovement.tilePressed = true;
        CameraMovement.movement = false;
        if (DataLoader.enableclick) { 
            transform.GetChild(0).localScale = new Vector3(0.8f, 0.75f, 1.0f);
        }
    }
    void OnMouseUp() {
        CameraMovement.tilePressed = false;
        if (DataLoader.enableclick && !CameraMovement.movement) {
            SoundController.sound.Click();
            transform.GetChild(0).localScale = new Vector3(0.8f, 0.8f, 1.0f);
            // Each key is suffixed with the game mode, so every mode keeps its own last selected
            // tile.
            PlayerPrefs.DeleteKey(DataLoader.LAST_POSX + CameraMovement.GetGameMode());
            PlayerPrefs.DeleteKey(DataLoader.LAST_POSY + CameraMovement.GetGameMode());
            PlayerPrefs.SetFloat(DataLoader.LAST_POSX + CameraMovement.GetGameMode(), transform.position.x);
            PlayerPrefs.SetFloat(DataLoader.LAST_POSY + CameraMovement.GetGameMode(), transform.position.y);
            PlayerPrefs.DeleteKey(CameraMovement.KEY_STAR_POINT_INDEX + CameraMovement.GetGameMode());
            // Level is stored minus one, so level 1 is saved as index 0, which matches the default
            // of 0 that SetMapInfo reads back.
            PlayerPrefs.SetInt(CameraMovement.KEY_STAR_POINT_INDEX + CameraMovement.GetGameMode(), map.Level - 1);
            // Puts the marker at the tile's position, offset 0.2 units toward negative z.
            CameraMovement.mcamera.StarPoint.transform.position = transform.position + new Vector3(0.0f, 0.0f, -0.2f);
            CameraMovement.mcamera.PopUpShow(map);
        }
        // Reset whichever branch ran, so the next press starts from false.
        CameraMovement.movement = false;
    }
    /// <summary>
    /// Expects this layout of children: 0 is the tile sprite, 1 is hidden when locked, and 2 to 4
    /// are the three star renderers.
    /// </summary>
    public void SetMapInfo()
    {
        CameraMovement.StarPointMoveIndex = PlayerPrefs.GetInt(CameraMovement.KEY_STAR_POINT_INDEX + CameraMovement.GetGameMode(), 0);
        SpriteRenderer sprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
        SpriteRenderer[] star = new SpriteRenderer []
        {
            transform.GetChild(2).GetComponent<SpriteRenderer>(),
            transform.GetChild(3).GetComponent<SpriteRenderer>(),
            transform.GetChild(4).GetComponent<SpriteRenderer>()
        };
        // A locked tile shows MapSprite[0] with no stars. Disabling its collider stops OnMouseDown
        // and OnMouseUp from firing for it.
        if (map.Locked)
        {
            sprite.sprite = DataLoader.Data.MapSprite[0];
            star[0].sprite = null;
            star[1].sprite = null;
            star[2].sprite = null;
            transform.GetComponent<Collider2D>().enabled = false;
            transform.GetChild(1).gameObject.SetActive(false);
        }
        else if (map.Stars == 0)
        {
            sprite.sprite = DataLoader.Data.MapSprite[1];
            star[0].sprite = DataLoader.Data.MapSprite[4];
            star[1].sprite = DataLoader.Data.MapSprite[4];
            star[2].sprite = DataLoader.Data.MapSprite[4];
        }
        else {
            sprite.sprite = DataLoader.Data.MapSprite[2];            
            star[0].sprite = DataLoader.Data.MapSprite[4];
            star[1].sprite = DataLoader.Data.MapSprite[4];
            star[2].sprite = DataLoader.Data.MapSprite[4];
            // Fills the first Stars slots with MapSprite[3] and leaves the rest as MapSprite[4].
            // For example, Stars = 2 fills star[0] and star[1]. Stars must be at most 3, or
            // star[i] throws IndexOutOfRangeException.
            for (int i = 0; i<map.Stars;i++){
                star[i].sprite = DataLoader.Data.MapSprite[3];
            }
        }
    }
}
