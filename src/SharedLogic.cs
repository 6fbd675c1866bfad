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
		/// orthogonal, 2 is diagonal.
		/// </summary>
		public static TileChainSummaryInfo GetChainSummaryInfo(List<TileBehaviour> tiles) {
			TileChainSummaryInfo info = new TileChainSummaryInfo();
			for (int i = 1; i < tiles.Count; i++) {
				int distMan = Mathf.Abs(tiles[i].BoardPosX - tiles[i - 1].BoardPosX) + Mathf.Abs(tiles[i].BoardPosY - tiles[i - 1].BoardPosY);
				if (distMan == 1) {
					info.NumOrthoLinks++;
				} else if (distMan == 2) {
					info.NumDiagLinks++;
				}
			}
			return info;
		}
	}
}
