// The host's part: the "GamePlay" scene as Unity would load it: the board, the HUD with one panel
// per game mode (inactive until InitGamePlay picks one), the dialogs, the shop set, and the prefabs
// as blank placeholders with the names, tags, children and components the scripts look up.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the GamePlay scene in code: a camera, an inactive holder for prefab templates, and a
/// canvas scaled so UI coordinates given in pixels land in world units. It then adds one object per
/// controller and fills their fields with HUD panels, dialogs, prefabs and references to each
/// other. The controllers are created first, so the button listeners and cross-references made
/// later can point at them. The mode panels start inactive and are handed to InitGamePlay together
/// with their handlers. The local helpers wrap the Make calls and place each object at a local
/// position. The last block connects the controllers to one another.
/// </summary>
public static class GamePlayScene
{
	/// <summary>
	/// These strings serve as tags on the prefab children and are also handed to ExplodedHandler as
	/// names, so one constant keeps both sides equal.
	/// </summary>
	const string ExplodedTag = "Exploded", BoosterPowerTag = "BoosterPower";

	public static void Build()
	{
		// An orthographic size of 5 gives a view 10 world units tall, which is the height the
		// canvas scale below assumes.
		Make.MainCamera().orthographicSize = 5f;
		// The holder is inactive, so templates parented to it stay hidden and their behaviours do
		// not run until a copy is made.
		Transform prefabs = Make.Prefabs();
		// The UI is laid out in pixels of a 720x1280 screen around its centre; the canvas scale
		// maps a pixel onto the camera's 10 world units of height.
		Transform canvas = Make.Obj("Canvas").transform;
		// For example, 1280 px times 10/1280 gives 10 units, so the top bar at y 560 sits 4.375
		// units above the centre.
		canvas.localScale = new Vector3(10f / 1280f, 10f / 1280f, 1f);

		// The local helpers make an object through Make and then overwrite its local position; x
		// and y are in canvas pixels when the parent sits under the canvas.
		GameObject Ui(string name, Transform parent, float x = 0f, float y = 0f, bool active = true)
		{
			GameObject go = Make.Obj(name, parent, active);
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go;
		}
		Text Txt(string name, Transform parent, float x, float y, string text = "")
		{
			Text t = Make.Text(name, parent, text);
			t.transform.localPosition = new Vector3(x, y, 0f);
			return t;
		}
		Image Img(string name, Transform parent, float x, float y, float fill = 1f)
		{
			Image image = Make.Image(name, parent, fill);
			image.transform.localPosition = new Vector3(x, y, 0f);
			return image;
		}
		GameObject Btn(string name, Transform parent, UnityAction onClick, float x, float y, bool active = true)
		{
			GameObject go = Make.Button(name, parent, onClick, active).gameObject;
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go;
		}
		// NativeBtn returns a Button with no listener at the parent's origin; NativeAds is given
		// these objects as its panels and call-to-action buttons.
		Button NativeBtn(string name, Transform parent) => Make.Obj(name, parent).AddComponent<Button>();

		// Controllers, in Start order: ItemEventHandler and LockedController reset statics that
		// InitGamePlay's Start then sets.
		ItemEventHandler itemEvents = Make.Obj("ItemEventHandler").AddComponent<ItemEventHandler>();
		LockedController locked = Make.Obj("lockedController").AddComponent<LockedController>();
		InitGamePlay init = Make.Obj("InitGamePlay").AddComponent<InitGamePlay>();
		GamePlayController game = Make.Obj("GamePlayController").AddComponent<GamePlayController>();
		PopupController popup = Make.Obj("PopupController").AddComponent<PopupController>();
		ScoreHandler score = Make.Obj("ScoreHandler").AddComponent<ScoreHandler>();
		ScoreProgressController progress = Make.Obj("ScoreProgressController").AddComponent<ScoreProgressController>();
		EatHandler eat = Make.Obj("eatHandler").AddComponent<EatHandler>();
		FillingController filling = Make.Obj("fillingController").AddComponent<FillingController>();
		FireController fire = Make.Obj("fireController").AddComponent<FireController>();
		ExplodedHandler exploded = Make.Obj("explodedHandler").AddComponent<ExplodedHandler>();
		CellEventHandler cellEvents = Make.Obj("cellEventHandler").AddComponent<CellEventHandler>();
		TimeController time = Make.Obj("TimeController").AddComponent<TimeController>();
		SupportController support = Make.Obj("SupportController").AddComponent<SupportController>();
		MissionUI mission = Make.Obj("MissionUI").AddComponent<MissionUI>();
		LoadingHandler loading = Make.Obj("LoadingHandler").AddComponent<LoadingHandler>();
		Make.Obj("SocialHandler").AddComponent<SocialHandler>();
		FreeCoinHandler freeCoin = Make.Obj("freeCoinHandler").AddComponent<FreeCoinHandler>();
		CartController cartController = Make.Obj("cartController").AddComponent<CartController>();
		// CanvasRenderer and RectTransform are added before NativeAds, so they already exist when
		// NativeAds's Awake runs, which AddComponent calls at once on an active object.
		GameObject nativeObj = Make.Obj("NativeAds");
		nativeObj.AddComponent<CanvasRenderer>();
		nativeObj.AddComponent<RectTransform>();
		NativeAds native = nativeObj.AddComponent<NativeAds>();
		LevelAdsController levelAds = Make.Obj("LevelAdsController").AddComponent<LevelAdsController>();

		// The board: cells at local (col, 7 - row) times boardScale, centred on screen.
		init.boardScale = new Vector3(0.65f, 0.65f, 1f);
		// Example: x = -3.5 × 0.65 = -2.275 and y = -0.3 - 2.275 = -2.575. With eight columns at 0
		// to 7 times 0.65, the cells span 0 to 4.55, so the grid centre (3.5 cells = 2.275) lands
		// at x 0 and y -0.3.
		init.board = Make.Obj("board", null, new Vector3(-3.5f * 0.65f, -0.3f - 3.5f * 0.65f, 0f));
		init.cells = Make.Obj("cells", init.board.transform);
		init.play = Make.Obj("play", init.board.transform);
		init.play.AddComponent<Animator>();
		init.scores = Make.Obj("scores", init.board.transform);
		// (3.5, 3.5) is the middle of an 8×8 grid in cell units, before boardScale is applied.
		init.centerBoard = new Vector3(3.5f, 3.5f, 0f);
		init.resetItemScale = new Vector3(0.5f, 0.5f, 1f);
		init.speedMoveItemReseted = 10f;
		init.timeMoveItemToCenter = 1f;
		init.numberPointZiczac = 2;
		init.noMoveBox = Make.Sprite("noMoveBox", null);
		// Build never sets noMoveBoxBottomPos, so the box starts wherever InitGamePlay's own field
		// value puts it.
		init.noMoveBox.transform.position = init.noMoveBoxBottomPos;
		foreach (string part in new[] { "noMoveBoxBack", "noMoveBoxLid", "noMoveBoxLabel" })
			Make.Sprite(part, init.noMoveBox.transform);

		// HUD: the top bar holds the mode panels, the pause button and the star bar; the bottom
		// bar holds the cart.
		init.topBar = Ui("topBar", canvas, 0f, 560f);
		init.bottomBar = Ui("bottomBar", canvas, 0f, -560f);
		Transform top = init.topBar.transform;
		// The pause button sits at y 560 + 60 = 620 px, near the top edge at 640. Its 80×80
		// collider is in the same local pixel units.
		GameObject pauseBtn = Ui("pauseBtn", top, -310f, 60f);
		pauseBtn.AddComponent<Button>().onClick.AddListener(game.HandleGamePauseBtn);
		pauseBtn.AddComponent<PauseHandler>();
		pauseBtn.AddComponent<BoxCollider2D>().size = new Vector2(80f, 80f);

		// The order of the parts array sets the child indices: clockBonus is child 4, and only it
		// gets its own Animator besides the clock itself.
		GameObject Clock(string prefix, Transform panel)
		{
			GameObject clock = Ui(prefix + "Clock", panel, -300f, -20f);
			clock.AddComponent<Animator>();
			foreach (string part in new[] { "clockFace", "clockHand", "clockCap", "clockGlow", "clockBonus" })
				Make.Image(part, clock.transform);
			clock.transform.GetChild(4).gameObject.AddComponent<Animator>();
			return clock;
		}

		// The plate and the cookie star share the same spot under targetRemainObject; only the
		// plate shows at first.
		GameObject arcadePanel = Ui("arcade", top, active: false);
		ArcadeHandler arcade = arcadePanel.AddComponent<ArcadeHandler>();
		arcade.levelTxt = Txt("arcadeLevelTxt", arcadePanel.transform, -200f, 60f);
		arcade.scoreText = Txt("arcadeScoreText", arcadePanel.transform, 0f, 60f, "0");
		arcade.targetRemainObject = Ui("arcadeTargetRemainObject", arcadePanel.transform, 200f, 60f);
		arcade.plateObject = Img("arcadePlateObject", arcade.targetRemainObject.transform, 0f, 0f).gameObject;
		arcade.cookieStarObject = Img("arcadeCookieStarObject", arcade.targetRemainObject.transform, 0f, 0f).gameObject;
		arcade.cookieStarObject.SetActive(false);
		arcade.targetRemainTxt = Txt("arcadeTargetRemainTxt", arcade.targetRemainObject.transform, 60f, 0f);
		arcade.timerProgress = Img("arcadeTimerProgress", arcadePanel.transform, 0f, -20f);
		arcade.clock = Clock("arcade", arcadePanel.transform);

		// Puzzle has no clock or timer bar. Its targetBg holds copies of the target prefabs built
		// further down, and collectName and targetRemainName are the child names those prefabs
		// get.
		GameObject puzzlePanel = Ui("puzzle", top, active: false);
		PuzzleHandler puzzle = puzzlePanel.AddComponent<PuzzleHandler>();
		puzzle.levelTxt = Txt("puzzleLevelTxt", puzzlePanel.transform, -200f, 60f);
		puzzle.scoreText = Txt("puzzleScoreText", puzzlePanel.transform, 0f, 60f, "0");
		puzzle.moveBg = Ui("puzzleMoveBg", puzzlePanel.transform, 200f, 60f);
		puzzle.moveRemainText = Txt("puzzleMoveRemainText", puzzle.moveBg.transform, 0f, 0f);
		puzzle.targetBg = Ui("puzzleTargetBg", puzzlePanel.transform, 0f, -20f);
		puzzle.sizeOfTargetBg = new Vector2(200f, 100f);
		puzzle.sizeOfType = new Vector2(60f, 60f);
		puzzle.collectName = "collect";
		puzzle.targetRemainName = "remain";

		// animalName is also the name of the child sprite added to each animal prefab at the end
		// of Build, so the two stay equal.
		GameObject challengePanel = Ui("challenge", top, active: false);
		ChallengeHandler challenge = challengePanel.AddComponent<ChallengeHandler>();
		challenge.scoreObject = Ui("challengeScoreObject", challengePanel.transform, 0f, 60f);
		challenge.scoreText = Txt("challengeScoreText", challenge.scoreObject.transform, 0f, 0f, "0");
		challenge.catchAnimal = Ui("challengeCatchAnimal", challengePanel.transform, 200f, 60f);
		challenge.animalCatchedText = Txt("challengeAnimalCatchedText", challenge.catchAnimal.transform, 60f, 0f, "0");
		challenge.bestCatchedText = Txt("challengeBestCatchedText", challengePanel.transform, -200f, 60f);
		challenge.timerProgress = Img("challengeTimerProgress", challengePanel.transform, 0f, -20f);
		challenge.clock = Clock("challenge", challengePanel.transform);
		challenge.animalName = "animal";

		GameObject actionPanel = Ui("action", top, active: false);
		ActionHandler action = actionPanel.AddComponent<ActionHandler>();
		action.scoreObject = Ui("actionScoreObject", actionPanel.transform, 0f, 60f);
		action.scoreText = Txt("actionScoreText", action.scoreObject.transform, 0f, 0f, "0");
		action.maxScoreText = Txt("actionMaxScoreText", actionPanel.transform, 200f, 60f);
		action.timerProgress = Img("actionTimerProgress", actionPanel.transform, 0f, -20f);
		action.clock = Clock("action", actionPanel.transform);

		init.arcade = arcadePanel;
		init.puzzle = puzzlePanel;
		init.challenge = challengePanel;
		init.action = actionPanel;
		init.arcadeHandler = arcade;
		init.puzzleHandler = puzzle;
		init.challengeHandler = challenge;
		init.actionHandler = action;

		// The score bar starts hidden and its fill starts at 0.
		progress.scoreBar = Ui("scoreBar", top, 0f, -100f, false);
		progress.scoreProgress = Img("scoreProgress", progress.scoreBar.transform, 0f, 0f, 0f);
		progress.starFilled = new float[] { 0.33f, 0.66f, 1f };
		progress.activeStars = new GameObject[3];
		progress.inActiveStars = new GameObject[3];
		for (int i = 0; i < 3; i++)
		{
			// Each star sits where the fill reaches its fraction on a bar from -150 to 150: 0.33
			// gives -51, 0.66 gives 48, and 1 gives 150. An active and an inactive star share each
			// spot.
			float x = -150f + 300f * progress.starFilled[i];
			progress.activeStars[i] = Ui("activeStar" + (i + 1), progress.scoreBar.transform, x, 0f, false);
			progress.inActiveStars[i] = Ui("inActiveStar" + (i + 1), progress.scoreBar.transform, x, 0f);
		}

		// The cart (Arcade and Puzzle): the shop button, whose child "Text" shows the coins, and
		// the three combo counts.
		GameObject cart = Ui("cart", init.bottomBar.transform, active: false);
		// The cart starts hidden on the bottom bar.
		init.cart = cart;
		CartHandler cartHandler = cart.AddComponent<CartHandler>();
		cartHandler.shopBtn = Ui("shopBtn", cart.transform, 250f, 0f);
		Txt("Text", cartHandler.shopBtn.transform, 0f, -40f);
		cartHandler.spiderTxt = Txt("cartSpiderTxt", cart.transform, -250f, 0f, "0");
		cartHandler.popcornTxt = Txt("cartPopcornTxt", cart.transform, -150f, 0f, "0");
		cartHandler.cookieTxt = Txt("cartCookieTxt", cart.transform, -50f, 0f, "0");

		// The shop set (ShopSet, shared with the map); the cart's shop button opens the shop
		// through FreeCoinHandler's state machine.
		ShopController shop = ShopSet.Build(canvas, prefabs, freeCoin, cartController);
		freeCoin.cartHandler = cartHandler;
		freeCoin.cartGameObject = cart;
		cartHandler.shopController = shop;
		cartHandler.shopDlg = shop.gameObject;
		// The shop button was made with Ui, so its Button is added here; a press goes through
		// FreeCoinHandler.PopupShop rather than opening the dialog directly.
		cartHandler.shopBtn.AddComponent<Button>().onClick.AddListener(freeCoin.PopupShop);

		// Game dialogs, each button named after its dialog and what it does.
		game.cartController = cartController;
		// The pause buttons are stacked at y 100, 0 and -100 inside the dialog.
		game.gamePauseDlg = Make.Dialog("gamePauseDlg", canvas);
		Btn("pauseContinueBtn", game.gamePauseDlg.transform, game.HandleGameContinueBtn, 0f, 100f);
		Btn("pauseReplayBtn", game.gamePauseDlg.transform, game.HandleGameReplayBtn, 0f, 0f);
		Btn("pauseHomeBtn", game.gamePauseDlg.transform, game.HandleHomeBtn, 0f, -100f);
		// The plain and native variants get the same handlers; the prefix only keeps the child
		// names distinct. The three stars start hidden at x -100, 0 and 100.
		GameObject WinDlg(string name, string prefix)
		{
			GameObject dlg = Make.Dialog(name, canvas);
			WinUI win = dlg.AddComponent<WinUI>();
			win.scoreText = Txt(prefix + "ScoreText", dlg.transform, 0f, 100f);
			win.stars = new GameObject[3];
			for (int i = 0; i < 3; i++)
				win.stars[i] = Ui(prefix + "Star" + (i + 1), dlg.transform, -100f + 100f * i, 200f, false);
			Btn(prefix + "NextBtn", dlg.transform, game.HandleNextLevelBtn, 150f, -200f);
			Btn(prefix + "ReplayBtn", dlg.transform, game.HandleGameReplayBtn, 0f, -200f);
			Btn(prefix + "HomeBtn", dlg.transform, game.HandleHomeBtn, -150f, -200f);
			Btn(prefix + "ShareFacebookBtn", dlg.transform, game.ShareFacebook, -60f, -300f);
			Btn(prefix + "ShareTwitterBtn", dlg.transform, game.ShareTwiter, 60f, -300f);
			return dlg;
		}
		GameObject FailDlg(string name, string prefix)
		{
			GameObject dlg = Make.Dialog(name, canvas);
			Btn(prefix + "ReplayBtn", dlg.transform, game.HandleGameReplayBtn, 0f, -200f);
			Btn(prefix + "HomeBtn", dlg.transform, game.HandleHomeBtn, -150f, -200f);
			// The lambda passes true to ShowInviteDlg, because an onClick listener takes no
			// arguments.
			Btn(prefix + "InviteBtn", dlg.transform, () => game.ShowInviteDlg(true), 150f, -200f);
			return dlg;
		}
		game.gameCompleteDlg = WinDlg("gameCompleteDlg", "complete");
		game.gameCompleteNativeDlg = WinDlg("gameCompleteNativeDlg", "completeNative");
		game.gameFailureDlg = FailDlg("gameFailureDlg", "fail");
		game.gameFailureNativeDlg = FailDlg("gameFailureNativeDlg", "failNative");
		game.inviteDlg = Make.Dialog("inviteDlg", canvas);
		Btn("inviteBtn", game.inviteDlg.transform, game.InviteFacebookFriends, 0f, 0f);
		Btn("closeInviteBtn", game.inviteDlg.transform, game.CloseInviteDgl, 200f, 200f);
		game.rateDlg = Make.Dialog("rateDlg", canvas);
		Btn("rateBtn", game.rateDlg.transform, game.RateApp, 0f, 0f);
		Btn("closeRateBtn", game.rateDlg.transform, game.CloseRate, 200f, 200f);

		// The native ad's win parts sit in the native win dialog, its lose parts in the native fail one.
		Transform nativeWin = game.gameCompleteNativeDlg.transform, nativeLose = game.gameFailureNativeDlg.transform;
		// The win and lose parts use the same local offsets in their own dialogs, so both layouts
		// match.
		native.titleWin = Txt("nativeTitleWin", nativeWin, 0f, -400f);
		native.titleLose = Txt("nativeTitleLose", nativeLose, 0f, -400f);
		native.coverImageWin = Img("nativeCoverImageWin", nativeWin, 0f, -500f);
		native.coverImageLose = Img("nativeCoverImageLose", nativeLose, 0f, -500f);
		native.iconImageWin = Img("nativeIconImageWin", nativeWin, -250f, -400f);
		native.iconImageLose = Img("nativeIconImageLose", nativeLose, -250f, -400f);
		// The panels and call-to-action buttons stay at their parent's origin.
		native.panelWin = NativeBtn("nativePanelWin", nativeWin);
		native.panelLose = NativeBtn("nativePanelLose", nativeLose);
		native.callToActionButtonWin = NativeBtn("nativeCallToActionButtonWin", nativeWin);
		native.callToActionButtonLose = NativeBtn("nativeCallToActionButtonLose", nativeLose);
		native.callToActionWin = Txt("nativeCallToActionWin", native.callToActionButtonWin.transform, 0f, 0f);
		native.callToActionLose = Txt("nativeCallToActionLose", native.callToActionButtonLose.transform, 0f, 0f);
		// One AdChoices handler serves both dialogs.
		Btn("nativeAdChoicesWin", nativeWin, native.AdChoices, 250f, -400f);
		Btn("nativeAdChoicesLose", nativeLose, native.AdChoices, 250f, -400f);
		native.nativeAdsId = "cookiestar.native";

		// Popups: notices, the mission, the instruction (child 0 the figure, child 1 one variant
		// per SupportController index: 0 swap, 1 cookie star), the blur and the hint arrow.
		popup.magicTimeDialog = Make.Dialog("magicTimeDialog", canvas);
		popup.completeTargetDialog = Make.Dialog("completeTargetDialog", canvas);
		popup.missionDialog = Make.Dialog("missionDialog", canvas);
		mission.levelText = Txt("missionLevelText", popup.missionDialog.transform, 0f, 150f);
		mission.targetText = Txt("missionTargetText", popup.missionDialog.transform, 0f, 0f);
		mission.limitText = Txt("missionLimitText", popup.missionDialog.transform, 0f, -150f);
		popup.instructionDialog = Ui("instructionDialog", canvas, active: false);
		Ui("instructionFigure", popup.instructionDialog.transform);
		// The figure is created first, so it is child 0 and the variants holder is child 1. Inside
		// the holder, swap is child 0 and cookie star is child 1.
		Transform variants = Ui("instructionVariants", popup.instructionDialog.transform).transform;
		Ui("swapInstruction", variants, active: false);
		Ui("cookieStarInstruction", variants, active: false);
		// The blur is a canvas image, created and then hidden.
		popup.blurObject = Img("blurObject", canvas, 0f, 0f).gameObject;
		popup.blurObject.SetActive(false);
		// The arrow has no parent, so it lives in world space like the board, not on the canvas.
		popup.arrow = Make.Sprite("arrow", null);
		popup.arrow.SetActive(false);
		support.dialogPosition = new Vector3(0f, -420f, 0f);
		support.peoplePosition = new Vector3(-250f, 0f, 0f);

		loading.loadingObject = Ui("loadingObject", canvas, active: false);

		// The ads button and the download button start inactive; only the close button is shown
		// from the start.
		levelAds.levelAdsBtn = Btn("levelAdsBtn", init.bottomBar.transform, levelAds.PopupLevelAds, -300f, 100f, false);
		levelAds.levelAds = Ui("levelAds", canvas, active: false);
		levelAds.imageAds = Img("imageAds", levelAds.levelAds.transform, 0f, 0f);
		levelAds.loading = Ui("loading", levelAds.levelAds.transform, active: false);
		levelAds.downloadBtn = Btn("downloadBtn", levelAds.levelAds.transform, levelAds.HandleDownloadBtn, 0f, -300f, false);
		Btn("closeLevelAdsBtn", levelAds.levelAds.transform, levelAds.CloseLevelAds, 250f, 300f);

		// Prefabs. Pieces: tag = colour digit, sprite, animator, collider (none on chocolate, which
		// a press can't pick) and a child tagged ExplodedTag for the explosion (hidden until it plays).
		GameObject Piece(string name, string tag, bool explodes = true, bool pickable = true)
		{
			// Piece always tags the root, adds a collider only when pickable, and hides the
			// explosion child's renderer while keeping the child active.
			GameObject piece = Make.Sprite(name, prefabs, tag);
			if (pickable)
				piece.AddComponent<BoxCollider2D>();
			if (explodes)
				Make.Sprite("exploded", piece.transform, ExplodedTag).GetComponent<SpriteRenderer>().enabled = false;
			return piece;
		}
		GameObject Effect(string name, params string[] parts)
		{
			GameObject effect = Make.Sprite(name, prefabs);
			foreach (string part in parts)
				Make.Sprite(part, effect.transform);
			return effect;
		}

		// Every cell prefab gets all twelve of these as inactive children, named by InitGamePlay's
		// constants.
		string[] borders = { InitGamePlay.BORDER_TOP, InitGamePlay.BORDER_BOTTOM, InitGamePlay.BORDER_LEFT, InitGamePlay.BORDER_RIGHT,
			InitGamePlay.BORDER_CORNER1, InitGamePlay.BORDER_CORNER2, InitGamePlay.BORDER_CORNER3, InitGamePlay.BORDER_CORNER4,
			InitGamePlay.CORNER1, InitGamePlay.CORNER2, InitGamePlay.CORNER3, InitGamePlay.CORNER4 };
		string[] cellNames = { "cellDark", "cellLight", "cellPlate", "cellPlatex2", "cellVacancy" };
		init.cellPrefabs = new GameObject[cellNames.Length];
		for (int i = 0; i < cellNames.Length; i++)
		{
			GameObject cell = Make.Obj(cellNames[i], prefabs);
			cell.AddComponent<SpriteRenderer>();
			// The check compares positions in cellNames with InitGamePlay's two index constants,
			// so only those two cell prefabs gain an Animator.
			if (i == InitGamePlay.PLATE_INDEX || i == InitGamePlay.PLATEX2_INDEX)
				cell.AddComponent<Animator>();
			foreach (string border in borders)
				Make.Obj(border, cell.transform, false).AddComponent<SpriteRenderer>();
			init.cellPrefabs[i] = cell;
		}

		// These names are reused below as prefab name prefixes, so each special's object name
		// starts with its kind.
		filling.autoBoomName = "AutoBoom";
		filling.h_autoThunderName = "HAutoThunder";
		filling.v_autoThunderName = "VAutoThunder";
		filling.autoMagicName = "AutoMagic";
		filling.fruitName = "Fruit";
		filling.timeName = "Time";
		filling.scorex2Name = "ScoreX2";
		filling.cookieStarName = "CookieStar";
		filling.giftName = "Gift";
		filling.animalName = "Animal";
		// Specials are laid out colour by colour (index = colour * specialNumber + kind); the last
		// kind is a plain piece carrying a coin.
		string[] kinds = { filling.autoBoomName, filling.h_autoThunderName, filling.v_autoThunderName, filling.autoMagicName,
			filling.fruitName, filling.timeName, filling.scorex2Name, "CoinCookie" };
		// Colour tags run from "1" to "6", being c + 1.
		const int colours = 6;
		// specialNumber is 8. Example: colour index 2 (tag "3") with ScoreX2 (k = 6) goes to slot
		// 2 × 8 + 6 = 22, out of 48 slots.
		init.specialNumber = kinds.Length;
		init.typePrefabs = new GameObject[colours];
		init.boomPrefabs = new GameObject[colours];
		init.h_thunderPrefabs = new GameObject[colours];
		init.v_thunderPrefabs = new GameObject[colours];
		init.specialPrefabs = new GameObject[colours * kinds.Length];
		for (int c = 0; c < colours; c++)
		{
			string tag = (c + 1).ToString();
			init.typePrefabs[c] = Piece("Cookie" + tag, tag);
			init.boomPrefabs[c] = Piece("Boom" + tag, tag);
			init.h_thunderPrefabs[c] = Piece("HThunder" + tag, tag);
			init.v_thunderPrefabs[c] = Piece("VThunder" + tag, tag);
			for (int k = 0; k < kinds.Length; k++)
			{
				GameObject special = Piece(kinds[k] + tag, tag);
				// Only ScoreX2 specials carry the child tagged BoosterPowerTag, and only
				// CoinCookie carries a coin sprite.
				if (kinds[k] == filling.scorex2Name)
					Make.Sprite("boosterPower", special.transform, BoosterPowerTag);
				else if (kinds[k] == "CoinCookie")
					Make.Sprite("coin", special.transform);
				init.specialPrefabs[c * kinds.Length + k] = special;
			}
		}
		// Magic is tagged "magic" and keeps both a collider and an explosion child.
		init.magicPrefab = Piece("Magic", "magic");
		// The cookie star has a collider but no explosion child.
		init.cookieStarPrefab = Piece("CookieStar", "Untagged", false);
		// The double chocolate has no collider and no explosion child; its three piece sprites
		// start with hidden renderers.
		GameObject chocolatex2 = Piece("Chocolatex2", "Untagged", false, false);
		for (int i = 0; i < 3; i++)
			Make.Sprite("chocolatePiece" + (i + 1), chocolatex2.transform).GetComponent<SpriteRenderer>().enabled = false;
		// The plain chocolate is slot 0 and the double chocolate is slot 1.
		init.chocolatePrefabs = new GameObject[] { Piece("Chocolate", "Untagged", false, false), chocolatex2 };
		init.scorePrefab = Make.Obj("scorePrefab", prefabs);
		init.scorePrefab.AddComponent<Text>();
		init.scorePrefab.AddComponent<Animator>();

		// ScoreHandler gets the same template object as InitGamePlay, so both make copies of one
		// prefab.
		score.scorePrefab = init.scorePrefab;
		score.scoreObject = Ui("scoreObject", top, 0f, 0f, false);
		score.scoreText = Txt("scoreText", score.scoreObject.transform, 0f, 0f);
		// These arrays have colours + 1 = 7 entries, indices 0 to 6.
		score.fontTypes = new Font[colours + 1];
		score.materialTypes = new Material[colours + 1];
		for (int i = 0; i <= colours; i++)
		{
			score.fontTypes[i] = new Font { name = "scoreFont" + i };
			score.materialTypes[i] = new Material { name = "scoreMaterial" + i };
		}

		exploded.explodedItemName = ExplodedTag;
		exploded.boosterPowerName = BoosterPowerTag;
		exploded.boomEffectPrefabs = new GameObject[colours];
		// The loop runs i from 0 to 6. Boom effects stop at index 5, while the thunder array gets
		// a seventh entry, thunderEffectPrefab7, each with a beam child and an explode child.
		exploded.thunderEffectPrefabs = new GameObject[colours + 1];
		for (int i = 0; i <= colours; i++)
		{
			if (i < colours)
				exploded.boomEffectPrefabs[i] = Effect("boomEffectPrefab" + (i + 1));
			exploded.thunderEffectPrefabs[i] = Effect("thunderEffectPrefab" + (i + 1), "thunderBeam", "thunderExplode");
		}
		exploded.magicExploded = Effect("magicExploded");
		exploded.boomScale = new Vector3(1.5f, 1.5f, 1f);
		exploded.thunderScale = Vector3.one;
		exploded.bigThunderScale = new Vector3(1.5f, 1.5f, 1f);
		fire.firePointerPrefab = Effect("firePointerPrefab");
		fire.fireMagicPrefab = Effect("fireMagicPrefab");
		fire.fireMagicScale = Vector3.one;
		fire.pointerPrefab = Effect("pointerPrefab");
		fire.pointerCirclePrefab = Effect("pointerCirclePrefab");
		// 6 is one past the colour indices 0 to 5, and it is also the index of that extra thunder
		// effect slot.
		fire.typeCombineThunderBomb = colours;
		// Arcade and Puzzle share one finish template.
		arcade.finishPrefab = puzzle.finishPrefab = Effect("finishPrefab");
		game.chefWinPrefab = Effect("chefWinPrefab");
		game.chefFailPrefab = Effect("chefFailPrefab");
		cartHandler.coinPrefab = Effect("coinPrefab");
		// Each target prefab's child names come from the PuzzleHandler fields set earlier, so a
		// lookup by those fields finds them.
		puzzle.targetPrefabs = new GameObject[colours];
		for (int i = 0; i < colours; i++)
		{
			GameObject target = Make.Obj("targetPrefab" + (i + 1), prefabs);
			Make.Image(puzzle.collectName, target.transform);
			Make.Text(puzzle.targetRemainName, target.transform);
			puzzle.targetPrefabs[i] = target;
		}

		// Wiring between the controllers.
		itemEvents.eatHandler = eat;
		itemEvents.fillingController = filling;
		itemEvents.fireController = fire;
		itemEvents.puzzleHandler = puzzle;
		eat.explodedHandler = exploded;
		eat.fireController = fire;
		eat.lockedController = locked;
		eat.cellEventHandler = cellEvents;
		eat.puzzleHandler = puzzle;
		eat.challengeHandler = challenge;
		filling.eatHandler = eat;
		filling.arcadeHandler = arcade;
		filling.puzzleHandler = puzzle;
		filling.challengeHandler = challenge;
		filling.actionHandler = action;
		filling.speed = 10f;
		filling.timeScale = 1f;
		fire.explodedHandler = exploded;
		exploded.cartController = cartHandler;
		cellEvents.plateGameObject = arcade.plateObject;
		cellEvents.arcadeHandler = arcade;
		arcade.fireController = puzzle.fireController = fire;
		arcade.eatHandler = puzzle.eatHandler = eat;
		score.arcadeHandler = time.arcadeHandler = arcade;
		score.puzzleHandler = puzzle;
		score.challengeHandler = time.challengeHandler = challenge;
		score.actionHandler = time.actionHandler = action;
		// TimeController is given the Arcade panel's clock.
		time.clock = arcade.clock;

		// Challenge's animal per colour (carrying the child the catch flies) and Action's gift.
		init.animalPrefabs = new GameObject[colours];
		for (int c = 0; c < colours; c++)
		{
			// Animals are tagged with their colour digit and are pickable but have no explosion
			// child; each one carries a child named challenge.animalName.
			init.animalPrefabs[c] = Piece(filling.animalName + (c + 1), (c + 1).ToString(), false);
			Make.Sprite(challenge.animalName, init.animalPrefabs[c].transform);
		}
		init.giftPrefab = Piece(filling.giftName, "Untagged", false);
		// The gift's giftScore text gets its own Animator on top of the Text component.
		Make.Text("giftScore", init.giftPrefab.transform).gameObject.AddComponent<Animator>();
	}
}
