/*
 * Pushes game values into NGUI widgets: the score, the time left as minutes and seconds, the
 * completed sequence count, and level progress on a label pair and a slider. A score update can
 * also play a half-second scale pop, which tints the label green until the tween completes.
 */
using UnityEngine;

public class SequenceMatchingUiBridge : CoreMonoBehaviour 
{
	public UILabel LabelScoreValue;
	public UILabel LabelTimeValue;
	public UILabel LabelSeqCompleteValue;
	public UISlider SliderLevelProgress;
	public UILabel LabelCurrentPlayerLevel;
	public UILabel LabelLevelSequenceCompletion;
	
	/// <summary>
	/// Kept across calls so that a repeat pop reuses the tween while it stays valid.
	/// </summary>
	Tween LabelScoreTween = null;
	
	public void UpdateLevelProgress(int currentLevel, int currentSeqCount, int toNextLevelSeqCount)
	{
		LabelCurrentPlayerLevel.text = "Lv." + currentLevel;
		LabelLevelSequenceCompletion.text = string.Format("Lv.{0} - {1}/{2}", currentLevel, currentSeqCount, toNextLevelSeqCount);
		
		// Slider fraction; for example, 3 of 12 sequences gives 0.25.
		float percent = (float)(currentSeqCount)/(float)(toNextLevelSeqCount);
		SliderLevelProgress.sliderValue = percent;
	}
	
	public void UpdateScoreValue(int newScore, bool playChangeTween)
	{
		if(LabelScoreValue != null)
		{
			LabelScoreValue.text = newScore.ToString();
		}
		
		if(playChangeTween)
		{
			if(LabelScoreTween != null && LabelScoreTween.isValid())
			{
				LabelScoreTween.goTo(0.0f);
			}
			else
			{
				// An invalid tween is removed from Go and destroyed before a new one is built.
				if(LabelScoreTween != null)
				{
					Go.removeTween(LabelScoreTween);
					LabelScoreTween.destroy();
					LabelScoreTween = null;
				}
				
				Transform scoreLabelTransform = LabelScoreValue.transform;
				
				// The spline is added to the current scale: it grows by half, then by the full scale,
				// and ends back at it. For a scale of 1 it goes 1.5, 2, 1.
				Vector3[] path = {scoreLabelTransform.localScale * 0.5f, 
								  scoreLabelTransform.localScale, 
								  Vector3.zero};
				
				LabelScoreValue.color = Color.green;
				
				
				// The completion callback restores the white set aside by the green tint above.
				Tween scalePath = new Tween(scoreLabelTransform, 0.5f, new TweenConfig()
		            .scalePath(new GoSpline(path), true), (c) =>
				{
					LabelScoreValue.color = Color.white;
				});
				Go.addTween(scalePath);
				scalePath.play();
				LabelScoreTween = scalePath;
			}
		}
	}
	
	public void UpdateTimeValue(float newTimeSeconds)
	{
		System.TimeSpan ts = System.TimeSpan.FromSeconds(newTimeSeconds);

		// Only Minutes and Seconds are read, so 125.7 seconds shows as 2:05 and whole hours are
		// not shown.
		string str = string.Format("{0:0}:{1:00}", ts.Minutes, ts.Seconds);
		
		if(LabelTimeValue != null)
		{
			LabelTimeValue.text = str;
		}	  
	}
	
	public void UpdateSequencesCompleteValue(int numComplete)
	{
		string str = numComplete.ToString("0");
		
		if(LabelSeqCompleteValue != null)
		{
			LabelSeqCompleteValue.text = str;
		}
	}
}
