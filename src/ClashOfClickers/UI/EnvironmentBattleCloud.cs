using UnityEngine;

namespace ClashOfClickers.UI
{
	/// <summary>
	/// A cloud drifting over the scene from left to right; past its right end it starts again at
	/// the left end.
	/// </summary>
	public class EnvironmentBattleCloud : MonoBehaviour
	{
		[SerializeField] float _minX;
		[SerializeField] float _maxX;
		[SerializeField] float _minSpeed;
		[SerializeField] float _maxSpeed;

		float _speed;

		/// <summary>
		/// Places the cloud at a random point of its way and gives it a random speed.
		/// </summary>
		public void Init()
		{
			_speed = Random.Range(_minSpeed, _maxSpeed);
			Vector3 pos = transform.localPosition;
			pos.x = Random.Range(_minX, _maxX);
			transform.localPosition = pos;
		}

		void Update()
		{
			Vector3 pos = transform.localPosition;
			pos.x += _speed * Time.deltaTime;
			if (pos.x > _maxX)
			{
				pos.x = _minX;
			}
			transform.localPosition = pos;
		}
	}
}
