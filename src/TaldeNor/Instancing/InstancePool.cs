/*
 * Keeps the clones of one prefab path in _elements. _indexTable is a stack of slot indices whose
 * objects are free to hand out, and _indexTableNull is a queue of slots emptied by RemoveElement
 * that wait to be refilled. RequestPrefab pops the most recently freed index, first cloning from
 * Resources or the given bundle when the stack is empty, and ReleaseElement pushes an index back.
 * Init must run before any other call, and End drops the lists.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

namespace TaldeNor.Instancing
{
    public sealed class InstancePool
    {
        private static readonly string OnInstantiateMethod = "OnPoolInstantiate";
        private static readonly string OnReleaseMethod = "OnPoolRelease";
        
        private string _type;
        private string _bundle; // optional only for asset bundle case

        private List<GameObject> _elements;
        private List<int> _indexTable;
        private Queue<int> _indexTableNull;

        private int _instances;

        /// <summary>
        /// Number of free slots ready for reuse; 0 after End.
        /// </summary>
        public int ReusableObjectCount
        {
            get
            {
                if (_indexTable == null)
                {
                    return 0;
                }
                return _indexTable.Count;
            }
        }

        public void Init( string bundle, string type)
        {
            _instances = 0;
            _type      = type;
            _bundle    = bundle;
            _elements  = new List<GameObject>( 16 );
            _indexTable = new List<int>();
            _indexTableNull = new Queue<int>();
        }

        public void End()
        {
            _instances = 0;
            _elements = null;
            _indexTable = null;
            _indexTableNull = null;
        }

        public GameObject RequestPrefab(bool forceNoPooling = false)
        {
            GameObject result = null;
            
            // A new clone has its index pushed so the shared code below pops it straight back.
            // forceNoPooling makes a clone even when free slots exist.
            bool newResource = _indexTable.Count == 0;
            if (newResource || forceNoPooling)
            {
                Object obj = _bundle == null ? 
                    Resources.Load( _type ) :
                    AssetBundleManager.Instance.LoadAsset<GameObject>( _bundle, _type );

                if ( obj == null || obj is GameObject == false )
                {
                    return null;
                }
                result = Object.Instantiate(obj) as GameObject;
                
                // An emptied slot is refilled before _elements grows.
                if( _indexTableNull.Count > 0 )
                    
                {
                    int col = _indexTableNull.Dequeue();
                    _elements[col] = result;
                    _indexTable.Add( col );
                }
                else
                {
                    _elements.Add( result );
                    _indexTable.Add( _elements.Count - 1 );
                }
            }
            
            // Last in, first out: the most recently released object comes back first.
            int index = _indexTable[ _indexTable.Count - 1 ];
            _indexTable.RemoveAt(_indexTable.Count - 1);
            result = _elements[ index ];

            // A slot whose object Unity destroyed compares equal to null. Its index has already
            // been popped here, so that slot is not offered again.
            if(result == null)
            {
                return null;
            }
            
            // DontRequireReceiver lets objects without an OnPoolInstantiate method pass without an
            // error.
            result.SendMessage(OnInstantiateMethod, null, SendMessageOptions.DontRequireReceiver);
            return result;
        }

        /// <summary>
        /// Names the element from the path's file name and a running number, padded by {1:00} to at
        /// least two digits. For example, "Enemies/Orc" on the fourth insert gives "Orc_03". The
        /// element is added without a free index, so it counts as in use until released.
        /// </summary>
        public void InsertInstance( GameObject element )
        {
            element.name = string.Format("{0}_{1:00}",Path.GetFileName(_type),_instances++);
            _elements.Add( element );
            element.SetActive( true );
            element.SendMessage(OnInstantiateMethod, null, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>
        /// Searches linearly by reference and pushes the index without checking whether it is
        /// already free; InstanceManager's Released flag keeps one object from being pushed twice.
        /// </summary>
        public bool ReleaseElement(GameObject element)
        {
            if (element == null)
            {
                return false;
            }

			for (int len = _elements.Count, i = 0; i < len; ++i)
			{
                if( _elements[i] == element )
                {
                    element.SendMessage(OnReleaseMethod, null, SendMessageOptions.DontRequireReceiver);
                    element.SetActive(false);
                    _indexTable.Add(i);
                    return true;
                }
			}

            return false;
        }
        
        /// <summary>
        /// Marks every slot that is neither free nor emptied as free, after sending OnPoolRelease.
        /// Unlike ReleaseElement, it leaves each object's active state unchanged.
        /// </summary>
        public void ReleaseAll()
        {
            for (int len = _elements.Count, i = 0; i < len; ++i)
            {
                if(_indexTable.Contains(i) == false && _indexTableNull.Contains(i) == false)
                {
                    _elements[i].SendMessage(OnReleaseMethod, null, SendMessageOptions.DontRequireReceiver);
                    _indexTable.Add(i);
                }
            }
        }
        
        /// <summary>
        /// The slot is dropped from the free stack and queued for refill whether or not the object
        /// is destroyed. With alsoDestroy the slot keeps the destroyed object until it is refilled.
        /// Returns false when the element is not found or after End.
        /// </summary>
        public bool RemoveElement(GameObject element, bool alsoDestroy)
        {
            if (_elements != null)
            {
                for (int i = 0; i < _elements.Count; ++i)
                {
                    if (_elements[i] == element)
                    {
                        if (_indexTable.Contains(i))
                        {
                            _indexTable.Remove(i);
                        }
                        if( alsoDestroy )
                        {
                            GameObject.Destroy(_elements[i]);
                        }
                        else
                        {
                            _elements[i] = null;
                        }
                        _indexTableNull.Enqueue(i);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Destroys every clone and empties all three collections, so the next clone takes index 0.
        /// Collections that End has set to null are skipped.
        /// </summary>
        public void DestroyAll()
        {
            if (_elements != null)
            {
                for (int i=0; i<_elements.Count; ++i)
                {
                    if (_elements[i] != null)
                    {
                        GameObject.Destroy(_elements[i]);
                    }
                }
                _elements.Clear();
            }

            if (_indexTable != null)
            {
                _indexTable.Clear();
            }

            if (_indexTableNull != null)
            {
                _indexTableNull.Clear();
            }
        }
    }
}
