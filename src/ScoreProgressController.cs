/*
 * Fills a star progress bar in three segments and lights each star once the fill has passed its
 * segment. UpdateScoreProgress reads the bar's current fill, finds the segment it lies in, and
 * converts the score into fill using that segment's width in starFilled over its score range in
 * InitGamePlay.levelConf.scoreOfStar. A star lights on the first call that finds the fill already
 * past its boundary.
 */
using UnityEngine;
using UnityEngine.UI;
using cookiestar;

public class ScoreProgressController : MonoBehaviour
{
    public static ScoreProgressController scoreProgressController;
    public GameObject scoreBar;
    public GameObject[] activeStars;
    public GameObject[] inActiveStars;
    public Image scoreProgress;
    public float[] starFilled;

    float fillAmount = 0;
    bool oneStar;
    bool twoStar;
    bool threeStar;

	void Awake() {
		if(scoreProgressController == null) {
			scoreProgressController = this;
		}
	}

    public void InitScoreProgress()
    {
        scoreBar.SetActive(true);
        fillAmount = 0.0f;
    }

    public void UpdateScoreProgress(int score){
        try
        {
            fillAmount = scoreProgress.fillAmount;
            if(fillAmount < starFilled[0]){
                // With starFilled[0] = 0.3 and scoreOfStar[0] = 1000, a score of 100 adds 0.03.
                // The fill can overshoot the boundary, and the next call then uses the second
                // segment's rate.
                fillAmount += starFilled[0] * score / InitGamePlay.levelConf.scoreOfStar[0];
                scoreProgress.fillAmount = fillAmount;
            }else if(fillAmount < starFilled[1]){
                if(!oneStar){
                    UpdateStar(0);
                    oneStar = true;
                }
                fillAmount += (starFilled[1] - starFilled[0]) * score / (InitGamePlay.levelConf.scoreOfStar[1] - InitGamePlay.levelConf.scoreOfStar[0]);
                scoreProgress.fillAmount = fillAmount;
            }else if(fillAmount < starFilled[2]){
                if(!twoStar){
                    UpdateStar(1);
                    twoStar = true;
                }
                fillAmount += (starFilled[2] - starFilled[1]) * score / (InitGamePlay.levelConf.scoreOfStar[2] - InitGamePlay.levelConf.scoreOfStar[1]);
                scoreProgress.fillAmount = fillAmount;
            }else{
                if(!threeStar){
                    UpdateStar(2);
                    threeStar = true;
                }
            }
        }
        catch (System.Exception e)
        {
            print(e.Message);
        }
    }

    public void UpdateStar(int starIndex)
    {
        SoundController.sound.NotifyStarUp();
        inActiveStars[starIndex].SetActive(false);
        activeStars[starIndex].SetActive(true);
    }
}
