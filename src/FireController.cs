/*
 * Drives the effects and board changes for special-item combos on a grid of Cookie cells. The fire
 * routines mark target cells unselectable, start an explosion through explodedHandler, then fly a
 * projectile from a source position to each target and pulse the target's scale. The boost
 * routines instead swap matching normal cells for new boom or thunder Cookies in place, handing
 * the old GameObject to InitGamePlay's pool. FirePointer does the same swap for one cell of the
 * shared ItemEventHandler.itemMatrix after a pointer reaches it. Work is started as separate
 * coroutines, so a caller yielding on a fire routine resumes before the projectiles and pulses
 * finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using cookiestar;
using cookiestar.models;

public class FireController : MonoBehaviour
{
	public ExplodedHandler explodedHandler;
	public GameObject firePointerPrefab;

	public GameObject fireMagicPrefab;
	public Vector3 fireMagicScale;

	public GameObject pointerPrefab;
	public GameObject pointerCirclePrefab;

	/// <summary>
	/// Passed as the epsilon tolerance to the move and scale helpers used here.
	/// </summary>
	private float epsilon = 0.01f;
	/// <summary>
	/// Seconds the pointer takes to travel from source to the target cell in FirePointer.
	/// </summary>
	private float firePointerDuration = 1.5f;
	private float firePointerCircleDuration = 0.5f;
	/// <summary>
	/// Peak of the scale pulse: 115% in x and y, with z left at 1.
	/// </summary>
	private Vector3 itemAfterFireScale = new Vector3 (1.15f, 1.15f, 1f);
	/// <summary>
	/// Passed as the type argument to both thunder bomb explosions in FireCombineBoomThunder.
	/// </summary>
	public int typeCombineThunderBomb = 6;

	public IEnumerator FireMagicToItems (Cookie[,] items, int rowIndex, int colIndex, string tagName, bool scaling = true)
	{
		// The source is marked selected first so the scan below, which skips selected cells, never
		// fires at the source even when its tag matches.
		items [rowIndex, colIndex].SetSelected (true);
		items [rowIndex, colIndex].DisableSelect (true);
		StartCoroutine (explodedHandler.ExplodedMagic (items [rowIndex, colIndex], ItemEventHandler.explodeMagicDuration, false));

		try {
			int row = items.GetLength (0);
			int col = items.GetLength (1);				
			for (int i = 0; i < row; i++)
				for (int j = 0; j < col; j++) {
					if (!items [i, j].GetSelected () && items [i, j].GetGameObjectTagName ().Equals (tagName)) {
						items [i, j].DisableSelect (true);
						// With t = 2 * explodeMagicDuration, FireMagic waits one
						// explodeMagicDuration before spawning the projectile, so it leaves while
						// the source explosion is playing.
						StartCoroutine (FireMagic (items [rowIndex, colIndex].GetLocalPostion (), items [i, j].GetLocalPostion (), 2 * ItemEventHandler.explodeMagicDuration));
						// The pulse waits two explodeMagicDurations, one longer than the
						// projectile's spawn delay.
						if(scaling)
							StartCoroutine (ScaleItemAfterFire(items [i, j], itemAfterFireScale, 2 * ItemEventHandler.explodeMagicDuration, ItemEventHandler.timeToBoost));
							
					}
				}						
		} catch (Exception e) {			
			Debug.Log("Errors in FireMagicToItems");
			Debug.Log(e.Message);
			// A failure partway through leaves the cells already visited disabled and firing, and
			// the rest untouched.
			yield break;
		}
		yield return 0; 
	}

	public IEnumerator FireMagicToAllMatrix (Cookie[,] items, GameObject a, GameObject b, Vector3 firePosition)
	{
		Debug.Log ("FireMagicToAllMatrix.....................");
		// Both objects get the same duration, so waiting only on b's move is enough before
		// destroying both.
		StartCoroutine (Common.MoveLocalObject (a, firePosition, ItemEventHandler.swapTime / 2, ItemEventHandler.epsilon));
		yield return StartCoroutine (Common.MoveLocalObject (b, firePosition, ItemEventHandler.swapTime / 2, ItemEventHandler.epsilon));
		Destroy (a);
		Destroy (b);
		StartCoroutine (explodedHandler.MergeAndExplodedTwoMagic (firePosition, ItemEventHandler.explodeMagicDuration));

		try {
			int row = items.GetLength (0);
			int col = items.GetLength (1);				
			for (int i = 0; i < row; i++)
				for (int j = 0; j < col; j++) {
					// Targets every edible cell not already selected, regardless of tag, with
					// projectiles all leaving from the merge point.
					if (items [i, j].GetCanEat () && !items [i, j].GetSelected ()) {
						items [i, j].DisableSelect (true);
						StartCoroutine (FireMagic (firePosition, items [i, j].GetLocalPostion (), 2 * ItemEventHandler.explodeMagicDuration));
						StartCoroutine (ScaleItemAfterFire(items [i, j], itemAfterFireScale, 2 * ItemEventHandler.explodeMagicDuration, ItemEventHandler.timeToBoost));
					}
				}						
		} catch (Exception) {			
			Debug.Log("Errors in FireMagicToAllMatrix");
			yield break;
		}
		yield return 0; 
	}					

	/// <summary>
	/// Waits t/2, spawns the projectile at source, then moves it to dest over t before destroying
	/// it.
	/// </summary>
	private IEnumerator FireMagic (Vector3 source, Vector3 dest, float t)
	{
		yield return new WaitForSeconds (t / 2);
		GameObject tmpFireMagic = InitGamePlay.initGamePlay.CloneItem (fireMagicPrefab, source);
		tmpFireMagic.transform.localScale = fireMagicScale;

		float deltaX = source.x - dest.x;
		float deltaY = source.y - dest.y;
		// Angle of the vector from dest back to source, in degrees. Example: source (0,0) and dest
		// (1,0) give atan2(0, -1) = 180.
		float angle = Mathf.Atan2 (deltaY, deltaX) * 180 / Mathf.PI;
		tmpFireMagic.transform.Rotate (0f, 0f, angle);
		yield return StartCoroutine (Common.MoveLocalObject (tmpFireMagic, dest, t, ItemEventHandler.epsilon));
		Destroy (tmpFireMagic);
		yield return 0;
	}		

    /// <summary>
    /// Only normal cells with the given tag are swapped. The array is changed in place and the same
    /// reference is returned.
    /// </summary>
    public Cookie[,] BoostItemsToBooms(Cookie[,] items, string tagName)
    {
        Debug.Log("BoostItemsToThunders");
        try
        {
            int row = items.GetLength(0);
            int col = items.GetLength(1);
            for (int i = 0; i < row; i++)
                for (int j = 0; j < col; j++)
                {
                    if (items[i, j].GetGameObjectTagName().Equals(tagName) && items[i, j].GetItemType().Equals(Cookie.normal))
                    {
                        // Tags are numeric and one-based, so tag "3" picks boomPrefabs[2]. A tag
                        // that doesn't parse throws, which the catch logs, leaving the remaining
                        // cells unswapped.
                        int type = int.Parse(items[i, j].GetGameObjectTagName()) - 1;
                        GameObject obj = items[i, j].GetGameObject();
                        GameObject item = InitGamePlay.initGamePlay.CloneItem(InitGamePlay.initGamePlay.boomPrefabs[type], items[i, j].GetLocalPostion());
                        // If either the clone or the old object is null, the cell keeps its old
                        // Cookie.
                        if (item != null && obj != null)
                        {
                            InitGamePlay.initGamePlay.AddToPool(obj);
                            Cookie cookie = new Cookie(item, Cookie.boom);
                            cookie.SetLocalPostion(items[i, j].GetLocalPostion());
                            items[i, j] = cookie;
                            items[i, j].DisableSelect(true);
                            // The 0.001 s wait makes the pulse start almost at once.
                            StartCoroutine(ScaleItemAfterFire(items[i, j], itemAfterFireScale, 0.001f, ItemEventHandler.timeToBoost));
                        }
                    }
                }
        }
        catch (Exception e)
        {
            Debug.Log("Errors in BoostItemsToBooms");
            Debug.Log(e.Message);
        }
        return items;
    }

	public Cookie[,] BoostItemsToThunders (Cookie[,] items, string tagName)
	{						
		try {			
			int row = items.GetLength (0);
			int col = items.GetLength (1);
			int rand = 0;
			string type_item = Cookie.h_thunder;
			for (int i = 0; i < row; i++)
				for (int j = 0; j < col; j++) {					
					if (items [i, j].GetGameObjectTagName ().Equals (tagName) && items [i, j].GetItemType().Equals(Cookie.normal)) {
						// Range with int bounds excludes the maximum, so this is 0 or 1, giving
						// horizontal or vertical thunder.
						rand = UnityEngine.Random.Range (0, 2);
						int type = int.Parse (items [i, j].GetGameObjectTagName ()) - 1;
						GameObject obj = items [i, j].GetGameObject ();
						GameObject item = null;
						if (rand == 0){
							item = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.h_thunderPrefabs [type], items [i, j].GetLocalPostion ());
							type_item = Cookie.h_thunder;
						}
						else{
							item = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.v_thunderPrefabs [type], items [i, j].GetLocalPostion ());
							type_item = Cookie.v_thunder;
						}
						if (item != null && obj != null) {
							InitGamePlay.initGamePlay.AddToPool (obj);
							Cookie cookie = new Cookie (item, type_item);
							cookie.SetLocalPostion (items [i, j].GetLocalPostion ());
							items [i, j] = cookie;
							items [i, j].DisableSelect (true);
							StartCoroutine (ScaleItemAfterFire(items [i, j], itemAfterFireScale, 0.001f, ItemEventHandler.timeToBoost));
						}
					}
				}						
		} catch (Exception e) {			
			Debug.Log("Errors in BoostItemsToThunders");
			Debug.Log(e.Message);
		}	

		return items;
	}

    /// <summary>
    /// Scales up to scale over half of scaleTime, then back to InitGamePlay.iVector over the other
    /// half. The shrink is not awaited, so this coroutine ends as it begins.
    /// </summary>
    public IEnumerator ScaleItemAfterFire(Cookie item, Vector3 scale, float waitTime, float scaleTime)
    {
        yield return new WaitForSeconds(waitTime);
        yield return StartCoroutine(ItemHandler.ScaleItemByTime(item, scale, scaleTime / 2, epsilon));
        StartCoroutine(ItemHandler.ScaleItemByTime(item, InitGamePlay.iVector, scaleTime / 2, epsilon));
        yield return 0;
    }		
		
	public IEnumerator FireCombineBoomThunder (GameObject a, GameObject b, int type, Vector3 firePosition, float t)
	{
		Debug.Log ("FireCombineBoomThunder");
		StartCoroutine (Common.MoveLocalObject (a, firePosition, ItemEventHandler.swapTime / 2, ItemEventHandler.epsilon));
		yield return StartCoroutine (Common.MoveLocalObject (b, firePosition, ItemEventHandler.swapTime / 2, ItemEventHandler.epsilon));
		Destroy (a);
		Destroy (b);
		// The horizontal blast starts first and the vertical one follows t/2 later, both centred
		// on firePosition.
		StartCoroutine (explodedHandler.h_ExplodedThunderBomb (typeCombineThunderBomb, firePosition, explodedHandler.bigThunderScale, t, true));
		yield return new WaitForSeconds (t / 2);
		StartCoroutine (explodedHandler.v_ExplodedThunderBomb (typeCombineThunderBomb, firePosition, explodedHandler.bigThunderScale, t, true));							
		yield return 0;
	}

	/// <summary>
	/// Works on the shared ItemEventHandler.itemMatrix rather than a passed array, so rowIndex and
	/// colIndex must be valid for it.
	/// </summary>
	public IEnumerator FirePointer (Vector3 source, Vector3 dest, int rowIndex, int colIndex)
	{
		GameObject pointerTmp = (GameObject)Instantiate (pointerPrefab, source, Quaternion.identity);						
		float deltaX = dest.x - source.x;
		float deltaY = dest.y - source.y;
		float angle = Mathf.Atan2 (deltaY, deltaX) * 180 / Mathf.PI;
		// Atan2 of source to dest plus 90 degrees. Example: dest straight above source gives 90 +
		// 90 = 180.
		pointerTmp.transform.Rotate (0f, 0f, angle + 90);
		yield return StartCoroutine (Common.MoveObject (pointerTmp, dest, firePointerDuration, epsilon));

		Destroy (pointerTmp);
		// Values 0, 1 and 2 map to horizontal thunder, vertical thunder and boom.
		int rand = UnityEngine.Random.Range (0, 3);
		int type = int.Parse (ItemEventHandler.itemMatrix [rowIndex, colIndex].GetGameObjectTagName ()) - 1;
		GameObject obj = ItemEventHandler.itemMatrix [rowIndex, colIndex].GetGameObject ();
		GameObject item = null;
		string type_item = Cookie.boom;
		if (rand == 0) {
			item = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.h_thunderPrefabs [type], ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion ());
			type_item = Cookie.h_thunder;
		} else if (rand == 1) {
			item = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.v_thunderPrefabs [type], ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion ());
			type_item = Cookie.v_thunder;
		} else {
			item = InitGamePlay.initGamePlay.CloneItem (InitGamePlay.initGamePlay.boomPrefabs [type], ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion ());
			type_item = Cookie.boom;
		}
		if (item != null && obj != null) {
			InitGamePlay.initGamePlay.AddToPool (obj);
			Cookie cookie = new Cookie (item, type_item);
			cookie.SetLocalPostion (ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion ());
			ItemEventHandler.itemMatrix [rowIndex, colIndex] = cookie;
			ItemEventHandler.itemMatrix [rowIndex, colIndex].DisableSelect (true);
			StartCoroutine (ScaleItemAfterFire(ItemEventHandler.itemMatrix [rowIndex, colIndex], itemAfterFireScale, 0.001f, ItemEventHandler.timeToBoost));
			// The circle marker appears only when the swap succeeded and is removed after
			// firePointerCircleDuration.
			StartCoroutine (FirePointerCircle (ItemEventHandler.itemMatrix [rowIndex, colIndex].GetLocalPostion ()));
		}
		yield return 0;
	}

	private IEnumerator FirePointerCircle (Vector3 dest)
	{		
		GameObject tmp = InitGamePlay.initGamePlay.CloneItem (pointerCirclePrefab, dest);
		yield return new WaitForSeconds (firePointerCircleDuration);
		Destroy (tmp);
		yield return 0;
	}
}
