/*
 * Spawns a TapFX where the first touch begins. The screen point is converted to a canvas-local
 * point and then to world space. A free TapFX pool object is parented to the canvas at unit scale
 * and given that position.
 */
using ClashOfClickers.Managers;
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using UnityEngine;

public class TapFXSpawner : MonoBehaviour
{
	public Canvas canvas;

	private void Update()
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			// Only the first touch, and only in its Began phase, spawns an effect, so holding or
			// dragging produces nothing more.
			if (touch.phase == TouchPhase.Began)
			{
				SpawnTapFx(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0f));
			}
		}
	}

	private void SpawnTapFx(Vector3 screenPos)
	{
		Vector2 localPoint;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, screenPos, canvas.worldCamera, out localPoint);
		Vector3 iniPos = canvas.transform.TransformPoint(localPoint);
		PoolObj freeObj = Singleton<PoolManager>.Instance.GetFreeObj(PoolObjType.TapFX, -1);
		freeObj.Obj.transform.SetParent(canvas.transform);
		freeObj.Obj.transform.localScale = Vector3.one;
		freeObj.Obj.GetComponent<TapFX>().SetupTapFX(freeObj, iniPos);
	}
}
