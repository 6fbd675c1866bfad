using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the lines of a link display: each from one point to another, in the colour that was set
/// when it was added.
/// </summary>
public class TestLinkDrawer : CoreMonoBehaviour {

	[System.Serializable]
	public class LinkLine {
		public Vector3 From;
		public Vector3 To;
		public Color LineColor;
	}

	public List<LinkLine> Lines = new List<LinkLine>();
	public Color CurrentLineColor = Color.white;

	public void ClearLines() {
		Lines.Clear();
	}

	public void SetLineColor(Color newColor) {
		CurrentLineColor = newColor;
	}

	public void AddLineForceNormal(Vector3 from, Vector3 to, float width, Vector3 normal) {
		LinkLine line = new LinkLine();
		line.From = from;
		line.To = to;
		line.LineColor = CurrentLineColor;
		Lines.Add(line);
	}
}
