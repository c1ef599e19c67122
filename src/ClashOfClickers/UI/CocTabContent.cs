/*
 * Base type that every tab panel extends with its own Init and Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers.UI
{
    public abstract class CocTabContent : MonoBehaviour
    {
        public abstract void Init();
        public abstract void Refresh();
    }
}
