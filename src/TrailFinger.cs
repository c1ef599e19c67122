/*
 * Draws a finger trail as a triangle-strip mesh rebuilt every frame. Update appends the current
 * finger world position to a capped list of control points, and a newly begun touch clears that
 * list and the mesh. With three or more points, GenerateTrailMesh emits two vertices per point,
 * offset perpendicular to the path. The offset is the combo width times widthTrailCurve at that
 * point's position along the trail. Combo totem level changes select the width from
 * widthTrailOverComboLevel.
 */
using System.Collections.Generic;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;
using UnityEngine;

public class TrailFinger : MonoBehaviour
{
	public Camera sceneCamera;

	public AnimationCurve widthTrailCurve;

	public int maxNumberPoints;

	public float[] widthTrailOverComboLevel;

	private Mesh _mesh;

	private List<Vector3> _vs;

	private List<int> _inds;

	private List<Vector2> _uvs;

	private List<Vector3> _controlPoints;

	private Vector3 _fingerPos;

	private MeshFilter _cachedMeshFilter;

	private float _currentWidth;

	private Vector2 uv00 = new Vector2(0f, 0f);

	private Vector2 uv01 = new Vector2(0f, 1f);

	private Vector2 uv11 = new Vector2(1f, 1f);

	private Vector2 uv10 = new Vector2(1f, 0f);

	private void Awake()
	{
		_controlPoints = new List<Vector3>();
		_vs = new List<Vector3>();
		_inds = new List<int>();
		_uvs = new List<Vector2>();
		_mesh = new Mesh();
		GetComponent<MeshRenderer>().sortingOrder = 100;
		_cachedMeshFilter = GetComponent<MeshFilter>();
	}

	private void Start()
	{
		Singleton<GameBuilderManager>.Instance.ComboTotemManager.OnComboLevelUp += OnTotemComboLevelChanged;
		Singleton<GameBuilderManager>.Instance.ComboTotemManager.OnComboLevelDown += OnTotemComboLevelChanged;
		OnTotemComboLevelChanged(0);
	}

	private void Update()
	{
		if (Input.touchCount > 0)
		{
			if (Input.GetTouch(0).phase != TouchPhase.Began)
			{
				// Reads Input.mousePosition rather than the touch's own position. The z value is
				// zeroed so the trail stays in the XY plane.
				Vector2 position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				_fingerPos = sceneCamera.ScreenToWorldPoint(position);
				_fingerPos.z = 0f;
			}
			else
			{
				Vector2 position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				_fingerPos = sceneCamera.ScreenToWorldPoint(position);
				_fingerPos.z = 0f;
				_controlPoints.Clear();
				_mesh.Clear();
				_cachedMeshFilter.mesh = _mesh;
			}
		}
		// Removing one point before adding keeps the list at no more than maxNumberPoints + 1. For
		// example, with a maximum of 20 the list holds 21 after the add.
		if (_controlPoints.Count > maxNumberPoints)
		{
			_controlPoints.RemoveAt(0);
		}
		// A point is appended every frame even with no touch, repeating the last finger position,
		// so the trail gradually collapses onto that spot.
		_controlPoints.Add(_fingerPos);
		if (_controlPoints.Count >= 3)
		{
			GenerateTrailMesh();
		}
	}

	private void OnTotemComboLevelChanged(int level)
	{
		// The level indexes the array directly, starting with level 0 from Start, so the array
		// needs an entry for every level that can be raised.
		_currentWidth = widthTrailOverComboLevel[level];
	}

	private void GenerateTrailMesh()
	{
		_vs.Clear();
		_inds.Clear();
		_uvs.Clear();
		// The end caps take the perpendicular of a single segment. Interior points average the
		// normalized incoming and outgoing directions so the strip bends smoothly.
		Vector3 vector = _controlPoints[1] - _controlPoints[0];
		vector = OrtoVector2D(vector);
		vector.Normalize();
		_vs.Add(_controlPoints[0] + _currentWidth * widthTrailCurve.Evaluate(0f) * vector);
		_vs.Add(_controlPoints[0] - _currentWidth * widthTrailCurve.Evaluate(0f) * vector);
		_uvs.Add(uv00);
		_uvs.Add(uv10);
		int count = _controlPoints.Count;
		for (int i = 1; i < count - 1; i++)
		{
			// value = i/(count-1); with count 5, interior points get 0.25, 0.5 and 0.75, and the
			// ends get 0 and 1. It drives the curve width and the v coordinate: left vertices get
			// (0, value) and right vertices (1, value).
			float value = 1f * (float)i / (float)(count - 1);
			Vector3 b = _controlPoints[i] - _controlPoints[i - 1];
			vector = b.normalized;
			vector += (_controlPoints[i + 1] - _controlPoints[i]).normalized;
			vector /= 2f;
			vector = OrtoVector2D(vector);
			vector.Normalize();
			_vs.Add(_controlPoints[i] + _currentWidth * widthTrailCurve.Evaluate(value) * vector);
			_vs.Add(_controlPoints[i] - _currentWidth * widthTrailCurve.Evaluate(value) * vector);
			_uvs.Add(value * uv01);
			_uvs.Add(uv10 + value * uv01);
		}
		vector = _controlPoints[count - 1] - _controlPoints[count - 2];
		vector = OrtoVector2D(vector);
		vector.Normalize();
		_vs.Add(_controlPoints[count - 1] + _currentWidth * widthTrailCurve.Evaluate(1f) * vector);
		_vs.Add(_controlPoints[count - 1] - _currentWidth * widthTrailCurve.Evaluate(1f) * vector);
		_uvs.Add(uv01);
		_uvs.Add(uv11);
		// Segment j joins vertices 2j..2j+3 into two triangles. Count points thus give 2*count
		// vertices and 6*(count-1) indices.
		int num = 0;
		for (int j = 0; j < count - 1; j++)
		{
			_inds.Add(num);
			_inds.Add(num + 2);
			_inds.Add(num + 1);
			_inds.Add(num + 1);
			_inds.Add(num + 2);
			_inds.Add(num + 3);
			num += 2;
		}
		_mesh.SetVertices(_vs);
		_mesh.SetUVs(0, _uvs);
		_mesh.SetIndices(_inds.ToArray(), MeshTopology.Triangles, 0);
		_cachedMeshFilter.mesh = _mesh;
	}

	/// <summary>
	/// Rotates 90 degrees counter-clockwise in the XY plane, (x, y) becomes (-y, x), e.g. (1, 0)
	/// becomes (0, 1); z is kept.
	/// </summary>
	private Vector3 OrtoVector2D(Vector3 v)
	{
		float y = v.y;
		v.y = v.x;
		v.x = 0f - y;
		return v;
	}
}
