/*
 * Breaks locked chocolate cells on the board. A one-layer chocolate becomes a normal cookie, and
 * its old object plays an explode animation before it is destroyed. A two-layer chocolate is
 * swapped in the matrix for a freshly cloned one-layer chocolate, while its old object shows a
 * child break effect and is then destroyed. Both coroutines first wait out a running magic blast,
 * then award a bonus, play the impediment sound and count down the shared static lockItemNumber.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using cookiestar;
using cookiestar.models;

public class LockedController : MonoBehaviour
{
    /// <summary>
    /// Bonus passed to ScoreHandler.BonusScore each time one chocolate layer breaks, for both
    /// one-layer and two-layer locks.
    /// </summary>
    private const int scoreLockExploded = 20;
	public static readonly float explodeChocolateDuration = 0.4f;
	public static readonly float explodeChocolatex2Duration = 0.5f;
    /// <summary>
    /// Static count of locked items, shared by every instance; Start zeroes it, and each explode
    /// coroutine decrements it but never below zero.
    /// </summary>
    public static int lockItemNumber;

    void Start()
    {
        lockItemNumber = 0; 
    }


    /// <summary>
    /// Mutates the given matrix in place and also returns it. Any cell type other than the two
    /// chocolate types is left untouched. Example: a chocolatex2 hit leaves a new one-layer
    /// chocolate in the slot, so the next hit on the same cell takes the chocolate branch.
    /// </summary>
    public Cookie[,] ExplodedLockedItem(Cookie[,] items, int rowIndex, int colIndex, bool fireMagic =false)
    {
        if (items[rowIndex, colIndex].GetItemType().Equals(Cookie.chocolate))
        {
            items[rowIndex, colIndex].SetItemType(Cookie.normal);
			items[rowIndex, colIndex].SetSelected(true);  
            // The coroutine holds this Cookie itself, so it still finds its object even after the
            // cell changes.
            StartCoroutine(ExplodedChocolate(items[rowIndex, colIndex], fireMagic)); 
        }
        else if(items[rowIndex, colIndex].GetItemType().Equals(Cookie.chocolatex2))
        {
            items[rowIndex, colIndex].SetItemType(Cookie.chocolate);

            GameObject chocolate = InitGamePlay.initGamePlay.CloneItem(
                InitGamePlay.initGamePlay.chocolatePrefabs[InitGamePlay.CHOCOLATE_INDEX],
                items[rowIndex, colIndex].GetLocalPostion());
            
            Cookie cookieChocolate = new Cookie(chocolate, Cookie.chocolate);
            cookieChocolate.SetLocalPostion(items[rowIndex, colIndex].GetLocalPostion());
            
			StartCoroutine(ExplodedChocolatex2(items[rowIndex, colIndex], fireMagic)); 

            // The swap happens only after the coroutine was given the old Cookie, so the old
            // object is the one hidden and destroyed while the new clone stays on the board.
            items[rowIndex, colIndex] = cookieChocolate;
            
        }
		return items;
	}

	IEnumerator ExplodedChocolate(Cookie item, bool fireMagic=false)
	{
       
        GameObject obj = item.GetGameObject();
        
        // Reads the global ItemEventHandler.fireMagic flag; during a magic blast the break waits
        // twice explodeMagicDuration first.
        if( ItemEventHandler.fireMagic)
        {
            yield return new WaitForSeconds(2* ItemEventHandler.explodeMagicDuration);
        }
        if (obj != null)
        {
            ScoreHandler.scoreHandler.BonusScore(item, scoreLockExploded);

            Animator anim = obj.GetComponent<Animator>();
			if (anim != null)
			{
				anim.SetBool("exploded", true);
                SoundController.sound.ResolveImpediment();
			}

            // Decrements only while positive; the step from 1 to 0 also clears
            // ItemEventHandler.hasZiczac.
            if (lockItemNumber > 0)
            {
                lockItemNumber--;
                if (lockItemNumber == 0)
                {
                    ItemEventHandler.hasZiczac = false;
                }
            }
            
			// Keeps the object alive for 0.4 s so the explode animation can play before Destroy.
			yield return new WaitForSeconds(explodeChocolateDuration);
            Destroy(obj);
		}
        yield return null;
	}

	IEnumerator ExplodedChocolatex2(Cookie item, bool fireMagic = false)
	{
        
        GameObject obj = item.GetGameObject();
        if (ItemEventHandler.fireMagic)
        {
            yield return new WaitForSeconds(2* ItemEventHandler.explodeMagicDuration);
        }
        if (obj != null)
        {
			ScoreHandler.scoreHandler.BonusScore(item, scoreLockExploded);

            // Hides the parent sprite and shows its children instead; each child with an Animator
            // explodes and fades from its current alpha over 0.5 s.
            obj.GetComponent<Renderer>().enabled = false;

            SoundController.sound.ResolveImpediment();

            Transform[] ts = Common.GetTransformsOfChilds(obj);
            foreach (Transform t in ts)
            {
				t.gameObject.GetComponent<Renderer>().enabled = true;

				Animator anim = t.gameObject.GetComponent<Animator>();
				if (anim != null)
				{
					anim.SetBool("exploded", true);
					SpriteRenderer spr= t.gameObject.GetComponent<SpriteRenderer>();
					float alpha = spr.color.a;
					StartCoroutine(Common.FadeOut(spr, alpha, explodeChocolatex2Duration));
				}

            }

            // Unlike the one-layer path, reaching zero here does not touch hasZiczac.
            if (lockItemNumber>0)
            {
                lockItemNumber--;
            }

            yield return new WaitForSeconds(explodeChocolatex2Duration);

            Destroy(obj);
        }
        yield return null;
    }
	
}
