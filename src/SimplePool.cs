/*
 * A Unity object pool keyed by the integer value of an enum that each subclass supplies. Awake
 * builds one container object under root for each configured entry, using RectTransform when root
 * is a UI element. It then creates Amount inactive copies of the prefab. GiveFreeObject hands out
 * the first inactive instance and activates it. If none is free, it creates and activates a new
 * one when growth is allowed, or else returns null. An instance counts as free whenever it is
 * inactive, so deactivating it returns it to the pool. OnValidate labels each inspector entry with
 * its enum name.
 */
using TaldeNor.CustomExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI.Extensions;

public abstract class SimplePool : MonoBehaviour
{
    [SerializeField]
    private Transform root;
    [SerializeField]
    private SimplePoolData[] _poolPrefabs;

    /// <summary>
    /// Pool id to every instance created for it, used or free.
    /// </summary>
    private Dictionary<int, List<GameObject>> _objectsPerType;

    private Dictionary<int, Transform> _parentTransformsPerType;

    [SerializeField]
    private bool _IsAllowedToGrow = true;

    private void Awake()
    {
        _objectsPerType = new Dictionary<int, List<GameObject>>();
        _parentTransformsPerType = new Dictionary<int, Transform>();

        List<string> poolEnumNames = GetPoolEnumNames();

        foreach (SimplePoolData poolData in _poolPrefabs)
        {
            System.Type transformComponentToBeUsed = (root.GetComponent<RectTransform>() != null) ? typeof(RectTransform) : typeof(Transform);
            // Looks the name up by position among the enum's values, so Id 2 gets the third
            // value's name.
            Transform parent = new GameObject("Pool of " + poolEnumNames[poolData.Id], transformComponentToBeUsed).transform;
            parent.SetParent(root);
            parent.localPosition = Vector3.zero;
            parent.localScale = Vector3.one;
            parent.localRotation = Quaternion.identity;

            // Dictionary.Add throws on a duplicate key, so each Id may appear in only one entry.
            _objectsPerType.Add(poolData.Id, new List<GameObject>());
            _parentTransformsPerType.Add(poolData.Id, parent);

            for (int i = 0; i < poolData.Amount; i++)
            {
                AddNewPoolObject(poolData, false);
            }
        }
    }

    protected abstract System.Type GetPoolEnumType();

    private void OnValidate()
    {
        
        for (int i = 0; i < _poolPrefabs.Length; i++)
        {
            if(_poolPrefabs[i].Id >= 0 && _poolPrefabs[i].Id < GetPoolEnumNames().Count )
            {
                _poolPrefabs[i].Name = GetPoolEnumNames()[_poolPrefabs[i].Id];
            }
            else
            {
                // Ids outside the enum's range get this label in the inspector.
                _poolPrefabs[i].Name = "ERROR: NON EXISTING ID";
            }
        }
    }

    public GameObject GiveFreeObject(Enum type)
    {
        // Converts the enum to its underlying integer value; with default numbering the second
        // member gives 1.
        return GiveFreeObject(Convert.ToInt32(type));
    }

    private List<string> GetPoolEnumNames()
    {
        Type poolEnumType = GetPoolEnumType();

        List<string> returnEnumNames = new List<string>();
        foreach (var enu in Enum.GetValues(poolEnumType))
        {
            returnEnumNames.Add(enu.ToString());
        }
        return returnEnumNames;
    }


    private GameObject GiveFreeObject(int id)
    {
        // Linear scan in creation order. An id with no configured entry throws
        // KeyNotFoundException.
        foreach (GameObject obj in _objectsPerType[id])
        {
            if (!obj.activeSelf)
            {
                obj.SetActive(true);
                return obj;
            }
        }
        if (_IsAllowedToGrow)
        {
            // The new instance is kept in the list, so the pool stays larger from then on.
            return AddNewPoolObject(_poolPrefabs.Find(prefab => prefab.Id == id), true);
        }
        return null;
    }

    private GameObject AddNewPoolObject(SimplePoolData data, bool shouldActivateTheReturnedObject)
    {
        GameObject newObj = Instantiate(data.Prefab, _parentTransformsPerType[data.Id]);
        // Preloaded objects start inactive and free. Objects created on demand start active
        // because they are handed out at once.
        newObj.SetActive(shouldActivateTheReturnedObject);
        _objectsPerType[data.Id].Add(newObj);
        return newObj;
    }

    [Serializable]
    private class SimplePoolData
    {
        [ReadOnly]
        public string Name;

        [SerializeField]
        private int _id;
        [SerializeField]
        private GameObject _prefab;
        [SerializeField]
        private int _amount;

        public int Id { get { return _id; } }
        public GameObject Prefab { get { return _prefab; } }
        public int Amount { get { return _amount; } }
    }
}
