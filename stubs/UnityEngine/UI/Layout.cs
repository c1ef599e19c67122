// Stand-in for Unity's UnityEngine.UI layout components: LayoutElement, LayoutGroup and GridLayoutGroup.
// They hold their settings; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        public float minWidth { get; set; } = -1f;
        public float minHeight { get; set; } = -1f;
        public float preferredWidth { get; set; } = -1f;
        public float preferredHeight { get; set; } = -1f;
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup { }
}
