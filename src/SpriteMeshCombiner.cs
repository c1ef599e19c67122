/*
 * Rebuilds this object's mesh from the sprites under it. Start waits 0.4 seconds, then caches the
 * MeshFilter, the child SpriteRenderers and reusable lists, and sets the flag that lets LateUpdate
 * run. LateUpdate concatenates each sprite's vertices, triangles and UVs, enlarges the vertices by
 * _outlineWidth and moves them into this object's space. It also records each sprite's texture
 * rectangle per vertex in uv2 and uv3. Renderers added after Start are not included.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteMeshCombiner : MonoBehaviour
{
    //********************
    
    // Variables
    [SerializeField]
    private float _outlineWidth;

    private SpriteRenderer[] _childrenRenderers;
    private MeshFilter _combinedMeshFilter;
    private List<Vector3> _verticesList;
    private List<int> _trianglesList;
    private List<Vector2> _uvList;
    private List<Vector2> _minUVCoords;
    private List<Vector2> _maxUVCoords;

    private int _totalVertexCount;
    private bool _hasBeenInitialized;
    
    //********************
    
    //Methods
    
    private IEnumerator Start()
    {
        yield return new WaitForSeconds(0.4f);
        _combinedMeshFilter = GetComponent<MeshFilter>();
        _childrenRenderers = GetComponentsInChildren<SpriteRenderer>();
        _verticesList = new List<Vector3>();
        _trianglesList = new List<int>();
        _uvList = new List<Vector2>();
        _minUVCoords = new List<Vector2>();
        _maxUVCoords = new List<Vector2>();
        _hasBeenInitialized = true;
    }

    private void LateUpdate()
    {
        if (!_hasBeenInitialized) return;
        
        _verticesList.Clear();
        _trianglesList.Clear();
        _uvList.Clear();
        _minUVCoords.Clear();
        _maxUVCoords.Clear();
        _combinedMeshFilter.mesh.Clear();
        _totalVertexCount = 0;

        foreach (var renderer in _childrenRenderers)
        {
            if (renderer == null) continue;
            foreach (var s in renderer.sprite.uv) _uvList.Add(s);
            // Indices are offset by the vertices of earlier sprites, so this must run before this
            // sprite's vertices raise _totalVertexCount; for example, after a first sprite of 4
            // vertices, the second sprite's index 0 becomes 4.
            foreach (var s in renderer.sprite.triangles) _trianglesList.Add(s + _totalVertexCount);

            //Calculate UV boundaries
            var texRect = renderer.sprite.rect;
            var texture = renderer.sprite.texture;
            // For example, a 32×32 rect at (64, 0) in a 256×128 texture gives min (0.25, 0) and
            // max (0.375, 0.25).
            Vector2 minUVBounds =
                new Vector2(texRect.x/texture.width, texRect.y/texture.height);
            Vector2 maxUVBounds =
                new Vector2((texRect.x + texRect.width)/texture.width, (texRect.y + texRect.height)/texture.height);         

            foreach (var s in renderer.sprite.vertices)
            {
                // Scaling about the sprite's local origin enlarges it outward, so 0.1 makes it 10%
                // larger; the next two steps take the point through world space into this object's
                // local space.
                Vector3 transformedPoint = s*(1 + _outlineWidth);
                transformedPoint = renderer.transform.TransformPoint(transformedPoint);
                transformedPoint = gameObject.transform.localToWorldMatrix.inverse.MultiplyPoint(transformedPoint);
                transformedPoint.z += 0.001f;
                _verticesList.Add(transformedPoint);

                _totalVertexCount++;
                _minUVCoords.Add(minUVBounds);
                _maxUVCoords.Add(maxUVBounds);
            }
        }

        _combinedMeshFilter.mesh.MarkDynamic();
        _combinedMeshFilter.mesh.vertices = _verticesList.ToArray();
        _combinedMeshFilter.mesh.triangles = _trianglesList.ToArray();
        _combinedMeshFilter.mesh.uv = _uvList.ToArray();
        _combinedMeshFilter.mesh.uv2 = _minUVCoords.ToArray();
        _combinedMeshFilter.mesh.uv3 = _maxUVCoords.ToArray();
    }
}
