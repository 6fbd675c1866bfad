using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the lines of a link display: each a flat quad of the given width from one point to another,
/// facing the given normal, in the colour that was set when it was added.
/// </summary>
public class TestLinkDrawer : CoreMonoBehaviour {

	[System.Serializable]
	public class LinkLine {
		public Vector3 From;
		public Vector3 To;
		public Color LineColor;
		// the quad's corners: both sides of From, then both sides of To
		public Vector3[] Corners;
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
		// half the width out to each side, across both the line and the normal
		Vector3 side = Vector3.Cross(to - from, normal).normalized * (width * 0.5f);

		LinkLine line = new LinkLine();
		line.From = from;
		line.To = to;
		line.LineColor = CurrentLineColor;
		line.Corners = new Vector3[] { from - side, from + side, to + side, to - side };
		Lines.Add(line);
	}
}
