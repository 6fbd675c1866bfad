using UnityEngine;
using System.Collections.Generic;

namespace SharedGameHelpers {

	public struct TileChainSummaryInfo {
		public int NumOrthoLinks;
		public int NumDiagLinks;
	}

	public class SharedLogic {
		/// <summary>
		/// Counts the links between consecutive tiles of a chain: a Manhattan distance of 1 is
		/// orthogonal, one apart on both axes is diagonal.
		/// </summary>
		public static TileChainSummaryInfo GetChainSummaryInfo(List<TileBehaviour> tiles) {
			TileChainSummaryInfo info = new TileChainSummaryInfo();
			for (int i = 1; i < tiles.Count; i++) {
				int distX = Mathf.Abs(tiles[i].BoardPosX - tiles[i - 1].BoardPosX);
				int distY = Mathf.Abs(tiles[i].BoardPosY - tiles[i - 1].BoardPosY);
				if (distX + distY == 1) {
					info.NumOrthoLinks++;
				} else if (distX == 1 && distY == 1) {
					info.NumDiagLinks++;
				}
			}
			return info;
		}
	}
}
