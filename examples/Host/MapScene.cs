// The host's part: the "MapScene" scene as Unity would load it: the map loader, the camera with
// the level dialog, one map tile per level file of the current game mode, and the shop set with
// the map's shop button.
using UnityEngine;

public static class MapScene
{
	public static void Build()
	{
		Camera camera = Make.MainCamera();
		CameraMovement movement = camera.gameObject.AddComponent<CameraMovement>();
		movement.StarPoint = Make.Sprite("StarPoint", null);
		movement.levelDialog = Make.Dialog("levelDialog", null);
		movement.levelText = Make.Text("levelText", movement.levelDialog.transform);
		movement.dialogStars = new GameObject[3];
		for (int i = 0; i < 3; i++)
			movement.dialogStars[i] = Make.Obj("levelStar" + (i + 1), movement.levelDialog.transform);
		Make.Button("playBtn", movement.levelDialog.transform, movement.HandlePlayBtn);
		Make.Button("closeLevelBtn", movement.levelDialog.transform, movement.HandleCloseBtn);
		// Closing the shop on the map reopens the dialog of the last tile pressed in this mode.
		movement.checkToPopupGetFreeCoin = true;

		// The shop set on a canvas laid out like GamePlay's, with the popups' blur.
		Transform canvas = Make.Obj("Canvas").transform;
		canvas.localScale = new Vector3(10f / 1280f, 10f / 1280f, 1f);
		PopupController popup = Make.Obj("PopupController").AddComponent<PopupController>();
		popup.blurObject = Make.Image("blurObject", canvas).gameObject;
		popup.blurObject.SetActive(false);
		FreeCoinHandler freeCoin = Make.Obj("freeCoinHandler").AddComponent<FreeCoinHandler>();
		ShopSet.Build(canvas, Make.Prefabs(), freeCoin, Make.Obj("cartController").AddComponent<CartController>());
		Make.Button("mapShopBtn", canvas, freeCoin.PopupShop).transform.localPosition = new Vector3(250f, 560f, 0f);

		DataLoader loader = Make.Obj("DataLoader").AddComponent<DataLoader>();
		string[] sprites = { "locked", "unplayed", "played", "star", "emptyStar" };
		loader.MapSprite = new Sprite[sprites.Length];
		for (int i = 0; i < sprites.Length; i++)
			loader.MapSprite[i] = new Sprite { name = sprites[i] };
		int levels = 0;
		while (Resources.Load(ModeNumber() + "_Level" + (levels + 1)) != null)
			levels++;
		loader.maps = new Map[levels];
		for (int i = 0; i < levels; i++)
		{
			GameObject tile = Make.Obj("tile" + (i + 1), null, new Vector3(0f, -3f + 2f * i, 0f));
			tile.AddComponent<BoxCollider2D>();
			Make.Sprite("tileArt", tile.transform);
			Make.Obj("tileNumber", tile.transform);
			for (int s = 0; s < 3; s++)
				Make.Sprite("tileStar" + (s + 1), tile.transform);
			loader.maps[i] = tile.AddComponent<Map>();
		}
	}

	/// <summary>Level files are numbered 1 Arcade, 2 Puzzle, 3 Challenge, 4 Action.</summary>
	static int ModeNumber() => System.Array.IndexOf(new string[] { InitGamePlay.ARCADE, InitGamePlay.PUZZLE, InitGamePlay.CHALLENGE, InitGamePlay.ACTION }, InitGamePlay.GAME_MODE) + 1;
}
