/*
 * Replaces its own GameObject with an instance of a prefab at the same place in the hierarchy:
 * same parent, layout, local transform and sibling index. It runs by itself when enabled if
 * InstantiateOnEnable is set, or when called directly.
 */
using ClashOfClickers.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ClashOfClickers
{
	public class PrefabInstantiator : MonoBehaviour
	{
        public bool InstantiateOnEnable = false;
        public GameObject PrefabToInstantiate;

		public GameObject PrefabInstance { get; private set; }

		private void OnEnable()
        {
            if(InstantiateOnEnable)
            {
                InstantiatePrefabAndAutoDestroy();
            }
        }
		
        public GameObject InstantiatePrefabAndAutoDestroy()
		{           

            // The instance is created as a sibling, under this object's parent.
            PrefabInstance = GameObject.Instantiate(PrefabToInstantiate,this.transform.parent);

            Transform oldTransform = this.transform;
            Transform newTransform = PrefabInstance.transform;
            // The rect layout is copied only when both objects use RectTransforms.
            if(oldTransform is RectTransform && newTransform is RectTransform)
            {
                RectTransform oldRectTransform = oldTransform as RectTransform;
                RectTransform newRectTransform = newTransform as RectTransform;

                //rect transform
                newRectTransform.anchoredPosition = oldRectTransform.anchoredPosition;
                newRectTransform.anchoredPosition3D = oldRectTransform.anchoredPosition3D;
                newRectTransform.anchorMax = oldRectTransform.anchorMax;
                newRectTransform.anchorMin = oldRectTransform.anchorMin;
                newRectTransform.offsetMax = oldRectTransform.offsetMax;
                newRectTransform.offsetMin = oldRectTransform.offsetMin;
                newRectTransform.pivot = oldRectTransform.pivot;
                newRectTransform.sizeDelta = oldRectTransform.sizeDelta;
                
            }



            newTransform.localPosition = oldTransform.localPosition;
                    newTransform.localRotation = oldTransform.localRotation;
                    newTransform.localScale = oldTransform.localScale;

                    int siblingIndex = oldTransform.GetSiblingIndex();
                    // Taking the old sibling index keeps the draw and layout order among the
                    // siblings.
                    newTransform.SetSiblingIndex(siblingIndex);

            AnimateScaleOnInteraction scaleAnimation = newTransform.GetComponent<AnimateScaleOnInteraction>();
            if (scaleAnimation != null)
            {
                // The interaction animation takes the copied scale as its ScaleFactor.
                scaleAnimation.ScaleFactor = newTransform.localScale;
            }

            // Destroy is deferred to the end of the frame, so the returned instance can still be
            // used by the caller.
            Destroy(gameObject);

            return PrefabInstance;
        }
	}
}
