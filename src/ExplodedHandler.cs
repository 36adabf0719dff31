/*
 * Coroutines that remove board pieces, award their points and play the visual and sound effects
 * for each kind of explosion. Each explosion coroutine first waits twice
 * ItemEventHandler.explodeMagicDuration when the static ItemEventHandler.fireMagic flag is set. It
 * then hides, pools or destroys the piece's object and passes a fixed score to ScoreHandler.
 * Effect clones are spawned through InitGamePlay.CloneItem and destroyed after the given time t. A
 * boom also starts a push wave that moves nearby visible pieces outward and back, gated by the
 * shared static counter ItemEventHandler.explodeBoomQueue.
 */
using UnityEngine;
using System.Collections;
using cookiestar.models;

public class ExplodedHandler : MonoBehaviour {
	/// <summary>
	/// Points passed to ScoreHandler.BonusScore for each kind of piece: 30 for ordinary, 100 for
	/// boom, 80 for thunder and 150 for magic.
	/// </summary>
	private const int normalScore = 30;
	private const int boomScore = 100;
	private const int thunderScore = 80;
	private const int magicScore = 150;

    public CartHandler cartController;

    public GameObject[] boomEffectPrefabs;
    public GameObject[] thunderEffectPrefabs;
    public GameObject magicExploded;
    public Vector3 boomScale;
    public Vector3 thunderScale;
    public Vector3 bigThunderScale;

    public string explodedItemName;
    public string boosterPowerName;

    /// <summary>
    /// Push strength for ScaleDistanceItems. The offset length works out to scaleDistance /
    /// distance, so a piece 1 unit away moves 1.5 units and one 3 units away moves 0.5.
    /// </summary>
    private float scaleDistance = 1.5f;
    /// <summary>
    /// Passed as the last argument to MoveItemByTime for both the outward and the return move.
    /// </summary>
    private float epsilon = 0.01f;

    /// <summary>
    /// Acts only on an edible piece whose renderer is still on and whose sorting order is not the
    /// collected one, so a piece already hidden or collected earns no second score. A time piece
    /// adds time, and a score-x2 piece hides its booster child and turns on booster power. The
    /// piece then shows its exploded child, waits t only if that child has an Animator, and goes
    /// back to the pool.
    /// </summary>
    public IEnumerator ExplodedItem(Cookie item, float t, bool fireMagic = false)
    {
        if (item.GetCanEat())
        {
            GameObject obj = item.GetGameObject();

            if (ItemEventHandler.fireMagic)
            {
                yield return new WaitForSeconds(2 * ItemEventHandler.explodeMagicDuration);
            }

            // The object is read before the optional magic wait, so this check runs on the state
            // after that wait.
            if (obj != null && obj.GetComponent<Renderer>().enabled && obj.GetComponent<Renderer>().sortingOrder != PuzzleHandler.sortingOrderCollected)
            {
                ScoreHandler.scoreHandler.BonusScore(item, normalScore);
                // A coin child hands the object to the cart before the renderer is hidden.
                if (cookiestar.Common.GetChildGameObjectByName(obj, "coin") != null)
                {
                    cartController.BonusCoin(obj);
                }

                // Hiding the renderer here makes any later call for the same piece fail the guard
                // above.
                obj.GetComponent<Renderer>().enabled = false;
                if (item.GetItemType().Equals(Cookie.time))
                {
                    TimeController.timeController.BonusTime(obj);
                }
                else if (item.GetItemType().Equals(Cookie.scorex2))
                {
                    GameObject boosterPower = cookiestar.Common.GetChildGameObjectByTagName(obj, boosterPowerName);
                    if (boosterPower != null)
                    {
                        boosterPower.GetComponent<Renderer>().enabled = false;
                    }
                    ScoreHandler.scoreHandler.SetBoosterPower();
                }

                // Without an Animator on the exploded child there is no wait, and the object is
                // pooled at once.
                GameObject exploded = cookiestar.Common.GetChildGameObjectByTagName(obj, explodedItemName);
                if (exploded != null)
                {
                    exploded.GetComponent<Renderer>().enabled = true;

                    Animator animator = exploded.GetComponent<Animator>();
                    if (animator != null)
                    {
                        animator.SetBool("exploded", true);

                        yield return new WaitForSeconds(t);
                    }
                }

                // Ordinary pieces are recycled through the pool, while boom, thunder and magic
                // pieces are destroyed.
                InitGamePlay.initGamePlay.AddToPool(obj);
            }
        }

        yield return null;
    }

	/// <summary>
	/// Destroys the bomb piece at once, scores it, and shows the first boom prefab scaled by
	/// boomScale for t seconds. While no other push wave is running, it also pushes the surrounding
	/// pieces.
	/// </summary>
	public IEnumerator ExplodedBoom(Cookie[,] items, Cookie item, float t, bool fireMagic = false)
    {
		GameObject obj = item.GetGameObject();
        if (ItemEventHandler.fireMagic)
        {
            yield return new WaitForSeconds(2 * ItemEventHandler.explodeMagicDuration);
        }

        if (obj != null)
        {
            Object.Destroy(obj);

			ScoreHandler.scoreHandler.BonusScore(item, boomScore);

            GameObject tmpObj = InitGamePlay.initGamePlay.CloneItem(boomEffectPrefabs[0], item.GetLocalPostion());
            tmpObj.transform.localScale = boomScale;

            SoundController.sound.ExplodeBoom();

            // The counter lets only one push wave run at a time, so bombs that go off together
            // don't stack their outward moves. Only the bomb that started the wave counts it down.
            bool pushing = ItemEventHandler.explodeBoomQueue < 1;
            if (pushing)
            {
                ItemEventHandler.explodeBoomQueue++;
                // Each push runs at a quarter of t. With t = 0.8, the outward move and the return
                // each take 0.2 seconds.
                StartCoroutine(ScaleDistanceItems(items, item, t / 4));
            }

            yield return new WaitForSeconds(t);
            Object.Destroy(tmpObj);

            // Only the call that raised the counter lowers it, and the > 0 check keeps it from
            // going below zero.
            if (pushing && ItemEventHandler.explodeBoomQueue > 0)
            {
                ItemEventHandler.explodeBoomQueue--;
            }
        }
		yield return null;
	}

    /// <summary>
    /// Scans the grid row by row and yields a very short wait after each row, so the row starts are
    /// spread over frames. A piece at rounded distance 0, such as the bomb's own cell, is skipped,
    /// which also avoids dividing by zero. Example: a bomb at (0,0) and a piece at (2,0) give
    /// direction (2,0) and distance 2. The offset is 1.5 * (2,0) / 4 = (0.75,0), so the destination
    /// is (2.75,0).
    /// </summary>
    private IEnumerator ScaleDistanceItems(Cookie[,] items, Cookie item, float t)
    {
        int row = items.GetLength(0);
        int col = items.GetLength(1);
        Vector3 newPosition = new Vector3();
        float distance = 0f;
        for (int i = 0; i < row; i++)
        {
            for (int j = 0; j < col; j++)
            {
                // Pushes only pieces that have an object, are unselected, are visible and are not
                // collected.
                if (items[i, j].GetGameObject() != null && items[i, j].GetSelected() == false
                    && items[i, j].GetGameObject().GetComponent<Renderer>().enabled && items[i, j].GetGameObject().GetComponent<Renderer>().sortingOrder != PuzzleHandler.sortingOrderCollected)
                {
                    distance = Vector3.Distance(item.GetLocalPostion(), items[i, j].GetLocalPostion());

                    if (Mathf.RoundToInt(distance) > 0)
                    {
                        newPosition = items[i, j].GetLocalPostion() - item.GetLocalPostion();
                        newPosition = items[i, j].GetLocalPostion() + scaleDistance * newPosition / (distance * distance);
                        StartCoroutine(ScaleDistanceItem(items[i, j], newPosition, distance, t));
                    }
                }
            }
            yield return new WaitForSeconds(0.0001f);
        }
        yield return null;
    }

    /// <summary>
    /// Starts the outward move, waits t, then moves the piece toward whatever position
    /// GetLocalPostion reports after that wait.
    /// </summary>
    private IEnumerator ScaleDistanceItem(Cookie item, Vector3 dest, float distance, float t)
    {
        StartCoroutine(cookiestar.ItemHandler.MoveItemByTime(item, dest, t, epsilon));

        yield return new WaitForSeconds(t);
        StartCoroutine(cookiestar.ItemHandler.MoveItemByTime(item, item.GetLocalPostion(), t, epsilon));

        yield return null;
    }

    /// <summary>
    /// Destroys the piece and scores it, then fires a horizontal or vertical beam without waiting
    /// for it. If a piece passes both kinds of check, horizontal wins.
    /// </summary>
    public IEnumerator ExplodedThunder(Cookie item, float t, bool fireMagic = false)
    {
        GameObject obj = item.GetGameObject();
        if (ItemEventHandler.fireMagic)
        {
            yield return new WaitForSeconds(2 * ItemEventHandler.explodeMagicDuration);
        }
        if (obj != null)
        {
            Object.Destroy(obj);

			ScoreHandler.scoreHandler.BonusScore(item, thunderScore);

            // The tag name is parsed as a number, and 1 is subtracted to make a zero-based index
            // into thunderEffectPrefabs, so tag "3" picks index 2. A tag that is not a number
            // throws a FormatException.
            int type = int.Parse(item.GetGameObjectTagName()) - 1;
            if (item.CheckHorizontalThunder() || item.CheckHorizontalAutoThunder())
            {
                StartCoroutine(h_ExplodedThunder(type, item.GetLocalPostion(), thunderScale, t));
            }
            else if (item.CheckVerticalThunder() || item.CheckVerticalAutoThunder())
            {
                StartCoroutine(v_ExplodedThunder(type, item.GetLocalPostion(), thunderScale, t));
            }
        }
        yield return null;
    }

    /// <summary>
    /// Spawns two beam clones at the position, with the right one turned 180 degrees. Slerp with 1f
    /// returns the target rotation outright. With disalbeExplode set, the second child of each
    /// clone is turned off, so the prefab needs at least two children.
    /// </summary>
    public IEnumerator h_ExplodedThunder(int type, Vector3 position, Vector3 scale, float t, bool disalbeExplode = false)
    {
        GameObject left = InitGamePlay.initGamePlay.CloneItem(thunderEffectPrefabs[type], position);
        left.transform.localScale = scale;

        GameObject right = InitGamePlay.initGamePlay.CloneItem(thunderEffectPrefabs[type], position);
        right.transform.localScale = scale;

        Quaternion targetRight = Quaternion.Euler(0, 0, 180);
        right.transform.rotation = Quaternion.Slerp(right.transform.rotation, targetRight, 1f);

        if (disalbeExplode)
        {
            left.transform.GetChild(1).gameObject.SetActive(false);
            right.transform.GetChild(1).gameObject.SetActive(false);
        }

        SoundController.sound.ExlodedThunder();

        yield return new WaitForSeconds(t);
        Object.Destroy(left);
        Object.Destroy(right);

        yield return null;
    }

    /// <summary>
    /// The vertical pair works the same way, with the up clone turned to 270 degrees and the down
    /// clone to 90.
    /// </summary>
    public IEnumerator v_ExplodedThunder(int type, Vector3 position, Vector3 scale, float t, bool disalbeExplode = false)
    {
        GameObject up = InitGamePlay.initGamePlay.CloneItem(thunderEffectPrefabs[type], position);
        up.transform.localScale = scale;
        Quaternion targetUp = Quaternion.Euler(0, 0, 270);
        up.transform.rotation = Quaternion.Slerp(up.transform.rotation, targetUp, 1f);

        GameObject down = InitGamePlay.initGamePlay.CloneItem(thunderEffectPrefabs[type], position);
        down.transform.localScale = scale;

        if (disalbeExplode)
        {
            up.transform.GetChild(1).gameObject.SetActive(false);
            down.transform.GetChild(1).gameObject.SetActive(false);
        }

        Quaternion targetDown = Quaternion.Euler(0, 0, 90);
        down.transform.rotation = Quaternion.Slerp(down.transform.rotation, targetDown, 1f);

        SoundController.sound.ExlodedThunder();

        yield return new WaitForSeconds(t);
        Object.Destroy(up);
        Object.Destroy(down);

        yield return null;
    }


    /// <summary>
    /// Spawns a single unrotated beam, with no mirrored half, and removes it after t.
    /// </summary>
    public IEnumerator h_ExplodedThunderBomb(int type, Vector3 position, Vector3 scale, float t, bool disalbeExplode = false)
    {
        GameObject left = InitGamePlay.initGamePlay.CloneItem(thunderEffectPrefabs[type], position);
        left.transform.localScale = scale;

        SoundController.sound.ExlodedThunder();

        yield return new WaitForSeconds(t);
        Object.Destroy(left);

        yield return null;
    }

    /// <summary>
    /// Spawns a single beam turned to 270 degrees and removes it after t.
    /// </summary>
    public IEnumerator v_ExplodedThunderBomb(int type, Vector3 position, Vector3 scale, float t, bool disalbeExplode = false)
    {
        GameObject up = InitGamePlay.initGamePlay.CloneItem(thunderEffectPrefabs[type], position);
        up.transform.localScale = scale;
        Quaternion targetUp = Quaternion.Euler(0, 0, 270);
        up.transform.rotation = Quaternion.Slerp(up.transform.rotation, targetUp, 1f);

        SoundController.sound.ExlodedThunder();

        yield return new WaitForSeconds(t);
        Object.Destroy(up);

        yield return null;
    }

    // Exploded Magic
    public IEnumerator ExplodedMagic(Cookie item, float t, bool fireMagic = false)
    {
        // The object is deactivated rather than destroyed so it outlives the magic effect. The
        // score is awarded only after t, and then both the object and the effect are destroyed.
        GameObject obj = item.GetGameObject();
        if (ItemEventHandler.fireMagic)
        {
            yield return new WaitForSeconds(2 * ItemEventHandler.explodeMagicDuration);
        }
        if (obj != null)
        {
            obj.SetActive(false);
            GameObject exploded = InitGamePlay.initGamePlay.CloneItem(magicExploded, item.GetLocalPostion());
            SoundController.sound.FireMagic();
            yield return new WaitForSeconds(t);

			ScoreHandler.scoreHandler.BonusScore(item, magicScore);

            Object.Destroy(exploded);
            Object.Destroy(obj);
        }

        yield return null;
    }

    // Exploded 2 Magic
    public IEnumerator MergeAndExplodedTwoMagic(Vector3 position, float t)
    {
        // Shows the merged magic effect at the given position for t seconds. It touches no piece
        // and awards no score.
        Debug.Log("MergeAndExplodedTwoMagic");
        GameObject exploded = InitGamePlay.initGamePlay.CloneItem(magicExploded, position);
        SoundController.sound.FireMagic();
        yield return new WaitForSeconds(t);

        Object.Destroy(exploded);

        yield return null;
    }
}
