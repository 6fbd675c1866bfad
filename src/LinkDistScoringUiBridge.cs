/*
 * Formats game values as text for optional UI labels; each update method writes its value only
 * when its label is assigned, so an unassigned label is skipped.
 */
using UnityEngine;
using System;

public class LinkDistScoringUiBridge : CoreMonoBehaviour {

	public UILabel LabelScoreValue;
	public UILabel LabelTimeValue;
	public UILabel LabelLinkDistanceValue;

	public void UpdateScoreValue(int newScore) {
		if(LabelScoreValue != null) {
			LabelScoreValue.text = newScore.ToString();
		}
	}

	public void UpdateTimeValue(float newTimeSeconds) {

        TimeSpan ts = TimeSpan.FromSeconds(newTimeSeconds);

        string timeStr;

        // At 10 seconds or more this shows minutes:seconds; below that it adds tenths taken from
        // the milliseconds, so 7.38 seconds gives 0:07.3.
        if (newTimeSeconds >= 10)
            timeStr = String.Format("{0:0}:{1:00}", ts.Minutes, ts.Seconds);
        else
            timeStr = String.Format("{0:0}:{1:00}.{2:0}", ts.Minutes, ts.Seconds, ts.Milliseconds / 100);

		if(LabelTimeValue != null) {
			LabelTimeValue.text = timeStr;
		}
	}

	public void UpdateLinkDistanceValue(float newDistance) {
		string displayStr =  newDistance.ToString("0.0");

		if(LabelLinkDistanceValue != null) {
			LabelLinkDistanceValue.text = displayStr;
		}

	}
}
