/*
 * Writes game values into NGUI labels and a slider: level progress as text and a fill fraction,
 * the score with an optional scale pulse, elapsed time as minutes and seconds, and the
 * completed-sequence count. Each method stands alone; only the score tween is kept between calls,
 * so a later pulse restarts the running one instead of stacking a second.
 */
using UnityEngine;
using System;

public class MathMatchingUiBridge : CoreMonoBehaviour 
{
	public UILabel LabelScoreValue;
    public UILabel LabelTimeValue;
    public UILabel LabelSeqCompleteValue;
	
    public UISlider SliderLevelProgress;
    public UILabel LabelCurrentPlayerLevel;
    public UILabel LabelLevelSequenceCompletion;
    /// <summary>
    /// Last score pulse; reused while valid, otherwise removed from Go and destroyed before a new
    /// one is built.
    /// </summary>
    private Tween LabelScoreTween;

    //
    // Methods
    //
    public void UpdateLevelProgress(int currentLevel, int currentSeqCount, int toNextLevelSeqCount)
    {
        this.LabelCurrentPlayerLevel.text = "Lv." + currentLevel;
        this.LabelLevelSequenceCompletion.text = string.Format("Lv.{0} - {1}/{2}", currentLevel, currentSeqCount, toNextLevelSeqCount);
        // Fill fraction of the level, e.g. 2 of 3 sequences gives about 0.67.
        float value = ((float)currentSeqCount) / ((float)toNextLevelSeqCount);
        this.SliderLevelProgress.sliderValue = value;
    }

    public void UpdateScoreValue(int newScore, bool playChangeTween)
    {
        if (LabelScoreValue != null)
        {
            LabelScoreValue.text = newScore.ToString();
        }

        if (playChangeTween)
        {
            if (LabelScoreTween != null && LabelScoreTween.isValid())
            {
                // Rewinds the running pulse to its start rather than adding another tween on the
                // same transform.
                LabelScoreTween.goTo(0.0f);
            }
            else
            {
                if (LabelScoreTween != null) 
                {
                    Go.removeTween(LabelScoreTween);
                    LabelScoreTween.destroy();
                    LabelScoreTween = null;
                }

	            Transform t = LabelScoreValue.transform;
	            Vector3[] pathy = new Vector3[]{t.localScale * 0.5f, t.localScale, Vector3.zero};
	            // The green tint lasts only for the pulse; the completion callback sets it back to
	            // white.
	            LabelScoreValue.color = Color.green;
	            Tween tween = new Tween(t, 0.5f, new TweenConfig().scalePath(new GoSpline(pathy), true)
	                                    , (c) => {
		            LabelScoreValue.color = Color.white;
	            });
	            Go.addTween(tween);
	            tween.play();
	
	            LabelScoreTween = tween;
            }
        }
    }

    public void UpdateTimeValue(float newTimeSeconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(newTimeSeconds);
        string elapsedTime = "";
        
        // Uses only the Minutes and Seconds parts, so 3725 seconds (1h 2m 5s) shows as "2:05".
        elapsedTime = string.Format("{0:0}:{1:00}", ts.Minutes, ts.Seconds);
        if (LabelTimeValue != null)
        {
            LabelTimeValue.text = elapsedTime;
        }
        
    }
    
    public void UpdateSequencesCompleteValue(int numComplete)
    {
        string completeValue = numComplete.ToString("0");
        if (LabelSeqCompleteValue != null)
        {
            LabelSeqCompleteValue.text = completeValue;
        }
    }
}
