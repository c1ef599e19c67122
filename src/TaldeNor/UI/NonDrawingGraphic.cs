/*
 * Invisible Graphic that takes part in UI raycasts but ignores dirty calls and always builds an
 * empty mesh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TaldeNor.UI {
	public class NonDrawingGraphic : Graphic {
		public override void SetMaterialDirty () {}
		public override void SetVerticesDirty () {}

		protected override void OnPopulateMesh (VertexHelper vh) {
			vh.Clear ();
		}
	}
}
