/*
 * Creates GameObjects from Resources or asset bundles under registered scene roots and, unless
 * pooling is off, reuses released ones through one InstancePool per prefab path. Instantiate
 * either clones directly and forgets the object, or takes one from the path's pool. A pooled
 * object's scene root and path go into _dynamicGameObjects, and an attached Instance component
 * removes it from tracking and from the pool when it is destroyed. Release parents a tracked
 * object under the pool root, deactivates it through the pool and files it in its scene's released
 * set, and UnregisterScene destroys that set. A root must be registered before Instantiate accepts
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using TaldeNor.DesignPatterns;

namespace TaldeNor.Instancing
{
    public class InstanceManager : Singleton<InstanceManager>
    {
        public delegate void InstantiateEventHandler(GameObject root, GameObject obj);
        public event InstantiateEventHandler OnInstantiate;

        public delegate void ReleaseEventHandler(GameObject root, GameObject obj);
        public event ReleaseEventHandler OnRelease;

        /// <summary>
        /// Tracking record for one pooled object: the scene root it belongs to, its prefab path,
        /// and whether it is currently released.
        /// </summary>
        public class PoolableGameObjectEntry
        {
            private GameObject _sceneRoot;
            private string _prefab;
            private bool _released;

            public PoolableGameObjectEntry(GameObject sceneRoot, string prefab)
            {
                _sceneRoot = sceneRoot;
                _prefab = prefab;
                _released = false;
            }

            public GameObject SceneRoot{get{return _sceneRoot;}}
            public string Prefab{get{return _prefab;}}
            public bool Released{get{return _released;} set{_released = value;}}
        }

        /// <summary>
        /// Per-scene state: the objects released while belonging to this scene, and how many
        /// objects each path has brought into it. The constructor does not store its argument.
        /// </summary>
        private class SceneEntry
        {
            private Dictionary<GameObject, PoolableGameObjectEntry> _releasedGameObjects;
            private Dictionary<string,int> _prefabInstanceCount;

            public SceneEntry(GameObject sceneRoot)
            {
                _releasedGameObjects = new Dictionary<GameObject, PoolableGameObjectEntry>();
                _prefabInstanceCount = new Dictionary<string, int>();
            }

            public Dictionary<GameObject, PoolableGameObjectEntry> ReleasedGameObjects{get{return _releasedGameObjects;}}
            public Dictionary<string,int> PrefabInstanceCount{get{return _prefabInstanceCount;}}
        }

        private const string PoolRootName = "Object Pool";
        private const string DynamicRootName = "Dynamic Objects";

        private bool _poolingEnabled = false;
        private GameObject _poolRoot;
        private Dictionary<GameObject, SceneEntry> _scenes;
        /// <summary>
        /// Every object handed out by a pool, keyed by the object, until Unity destroys it.
        /// </summary>
        private Dictionary<GameObject, PoolableGameObjectEntry> _dynamicGameObjects;
        /// <summary>
        /// One pool per path. The bundle given when a path's pool is first created is the one that
        /// pool keeps loading from.
        /// </summary>
        private Dictionary<string, InstancePool> _pools;
        /// <summary>
        /// Per-path opt-outs; a path that was never set counts as enabled.
        /// </summary>
        private Dictionary<string, bool> _prefabsPooling; 

        protected override void Awake()
        {
            base.Awake();

            _scenes = new Dictionary<GameObject, SceneEntry>();
            _dynamicGameObjects = new Dictionary<GameObject, PoolableGameObjectEntry>();
            _pools = new Dictionary<string, InstancePool>();
            _prefabsPooling = new Dictionary<string, bool>();

            // Released objects are parented here, under this manager's transform.
            _poolRoot = new GameObject(PoolRootName);
            _poolRoot.transform.parent = transform;

            _poolingEnabled = true;
        }

        public bool PoolingEnabled
        {
            get { return _poolingEnabled; }
            set { _poolingEnabled = value; }
        }

        public bool RegisterScene(GameObject sceneRoot)
        {
            if (_scenes.ContainsKey(sceneRoot))
            {
                return false;
            }
            _scenes.Add(sceneRoot, new SceneEntry(sceneRoot));
            return true;
        }

        /// <summary>
        /// Destroys only the objects released in this scene. Objects still in use keep their
        /// record, and a later Release destroys them because their root is no longer registered.
        /// </summary>
        public bool UnregisterScene(GameObject sceneRoot)
        {
            if(!_scenes.ContainsKey(sceneRoot))
            {
                return false;
            }
            SceneEntry entry = _scenes[sceneRoot];
            foreach(var release in entry.ReleasedGameObjects)
            {
                // Unity's == reports a destroyed object as null, so objects destroyed since their
                // release are skipped.
                if(release.Key != null)
                {
                    GameObject.Destroy(release.Key);
                }
            }
            _scenes.Remove(sceneRoot);
            return true;
        }

        /// <summary>
        /// Define if a prefab will be instanced by pooling or not
        /// </summary>
        public void EnablePrefabPooling(string prefab, bool enabled)
        {
            if (_prefabsPooling.ContainsKey(prefab))
            {
                _prefabsPooling[prefab] = enabled;
            }
            else
            {
                _prefabsPooling.Add(prefab, enabled);
            }
        }

        public bool IsPrefabPoolingEnabled(string prefab)
        {
            // Paths with no entry default to true.
            return _prefabsPooling.ContainsKey(prefab) == false || _prefabsPooling[prefab];
        }

        /// <summary>
        /// Will Instanciate new gameobjects from the prefab defined earlier
        /// </summary>
        /// <param name="sceneRoot">The scene root gameObject. All scene instance object will be child of this GameObject. If you unregister it, the released objects of the scene will be destroyed</param>
        /// <param name="bundle">the asset bundle holding the prefab, or null to load it from resources</param>
        /// <param name="path">the prefab of the object to be instantiated</param>
        /// <returns>The new instanced gameobject</returns>
        public GameObject Instantiate(GameObject sceneRoot, string bundle, string path, bool forceNoPooling = false)
        {
            if(!_scenes.ContainsKey(sceneRoot))
            {
                return null;
            }
      
            SceneEntry entry = _scenes[sceneRoot];

            // check if the prefab can be poolable
            bool prefabPoolingEnabled = IsPrefabPoolingEnabled(path);

            // Direct path: loads the prefab and clones it without tracking, so the caller must
            // destroy the clone itself.
            if (prefabPoolingEnabled == false || _poolingEnabled == false || forceNoPooling == true )
            {
                UnityEngine.Object obj = bundle == null ?
                    Resources.Load( path ) :
                    AssetBundleManager.Instance.LoadAsset<GameObject>( bundle,  path );

                if( obj == null || obj is GameObject == false )
                {
                    return null;
                }

                // With one argument this resolves to UnityEngine.Object.Instantiate, not to this
                // class's overload.
                GameObject noPooledobj = Instantiate(obj) as GameObject;
                noPooledobj.transform.SetParent(sceneRoot.transform, false);
                // no pooling system, don't keep track of the object. user need to release it by himself
                return noPooledobj;
            }
            else
            {
                // instance:
                InstancePool pool;
                // forceNoPooling is always false in this branch, so the pool may return a released
                // object.
                if(_pools.ContainsKey(path) == false)
                {
                    pool = new InstancePool();
                    pool.Init(bundle, path);
                    _pools.Add(path, pool);
                }

                // instantiate a prefab instance from _bundles
                GameObject newObj = _pools[path].RequestPrefab(forceNoPooling);

                if (newObj == null)
                {
                    return null;
                }

                newObj.transform.SetParent(sceneRoot.transform.transform, false);

                /// get or change prefab change handling:
                if (entry.ReleasedGameObjects.ContainsKey(newObj))
                {
                    entry.ReleasedGameObjects.Remove(newObj);
                    // get
                    PoolableGameObjectEntry item;
                    if (_dynamicGameObjects.TryGetValue(newObj, out item) == false)
                    {
                        _dynamicGameObjects.Add(newObj, new PoolableGameObjectEntry(sceneRoot, path));
                    }
                    // set
                    else
                    {
                        item.Released = false;
                    }
                }
                // new instance:
                else
                {
                    // Only objects new to this scene raise its count for the path; reuse within
                    // the scene leaves the count unchanged. For example, PreCache of 3 followed by
                    // one Instantiate leaves the count at 3.
                    if(entry.PrefabInstanceCount.ContainsKey(path) == false)
                    {
                        entry.PrefabInstanceCount.Add(path, 1);
                    }
                    else
                    {
                        entry.PrefabInstanceCount[path]++;
                    }
                
                    PoolableGameObjectEntry previous;
                    // An object released by another scene is moved over to this scene.
                    if (_dynamicGameObjects.TryGetValue(newObj, out previous))
                    {
                        SceneEntry previousScene;
                        // The previous scene may already be unregistered. The record is replaced
                        // by a fresh one whose Released is false.
                        if (_scenes.TryGetValue(previous.SceneRoot, out previousScene))
                        {
                            previousScene.ReleasedGameObjects.Remove(newObj);
                        }
                        _dynamicGameObjects[newObj] = new PoolableGameObjectEntry(sceneRoot, path);
                    }
                    else
                    {
                        // Reached only the first time an object is seen, so the component is added
                        // once per object.
                        Instance inst = newObj.AddComponent<Instance>();
                        inst.OnDestroyInstance += OnDestroyInstance;

                        _dynamicGameObjects.Add(newObj, new PoolableGameObjectEntry(sceneRoot, path));
                    }
                }

                // Released objects are inactive, and a fresh clone may not be, so both are
                // activated here.
                newObj.SetActive(true);

                if (OnInstantiate != null)
                {
                    OnInstantiate(sceneRoot, newObj);
                }
            
                return newObj;
            }
        }

        public void PreCacheByResources( GameObject sceneRoot, string prefab, int count )
        {
            PreCache(sceneRoot,null,prefab, count);
        }

        public void PreCacheByAssetBundle(GameObject sceneRoot, string bundle,string path, int count)
        {
            PreCache(sceneRoot,bundle,path, count);
        }

        /// <summary>
        /// Returns true only when the object went back to a pool. Untracked objects, and those
        /// whose scene is unregistered or whose pool is missing, are destroyed and give false. An
        /// object that is already released gives false and is left alone.
        /// </summary>
        public bool Release(GameObject gameObj)
        {
            if (gameObj == null)
            {
                return false;
            }

            // Check if this game object is part of the pool manager
            PoolableGameObjectEntry entry;
            if(_dynamicGameObjects.TryGetValue(gameObj, out entry) == false)
            {
				Object.Destroy(gameObj);  // destroy without pool
                return false;
            }

            if(entry.Released == true)
            {
                return false;
            }

            SceneEntry scene;
            if(_scenes.TryGetValue(entry.SceneRoot, out scene) == false)
            {
                // destroy without pool
                Object.Destroy(gameObj);
                return false;
            }

            InstancePool pool;
            if(_pools.TryGetValue(entry.Prefab, out pool) == false)
            {
                // destroy without pool
                Object.Destroy(gameObj);
                return false;
            }
            
            // worldPositionStays false keeps the local transform values as they were.
            gameObj.transform.SetParent( _poolRoot.transform, false );
            
            /*
             *  set pool element not enabled
             */
            pool.ReleaseElement(gameObj);
            
            if(scene.ReleasedGameObjects.ContainsKey(gameObj) == false)
            {
                scene.ReleasedGameObjects.Add(gameObj, _dynamicGameObjects[gameObj]);
            }
            // This flag makes a second Release return early, so the pool never pushes the same
            // slot twice.
            entry.Released = true;
            
            if(OnRelease != null)
            {
                OnRelease(entry.SceneRoot, gameObj);
            }
            
            return true;
        }

        // This method will be invoked when a monobehaviour only requiered for pooling is been destroyed.
        private void OnDestroyInstance( Instance instance )
        {
            PoolableGameObjectEntry entry;
            if (_dynamicGameObjects.TryGetValue(instance.gameObject, out entry))
            {
                InstancePool pool;
                if(_pools.TryGetValue(entry.Prefab, out pool))
                {
                    // With false, the pool empties the slot instead of destroying the object, and
                    // the slot's index is queued for refill. The scene's released set may still
                    // hold the key, which UnregisterScene skips.
                    pool.RemoveElement(instance.gameObject, false);
                }
                _dynamicGameObjects.Remove(instance.gameObject);
            }
        }

        /// <summary>
        /// All objects are instantiated before any is released, so the pool cannot hand back an
        /// object from this same batch. The pool ends with max(free before, count) free objects.
        /// For example, with 2 already free and a count of 3, two are reused and one is created,
        /// leaving 3 free. If pooling is off for the path, the objects are untracked and Release
        /// destroys them.
        /// </summary>
        private void PreCache( GameObject sceneRoot, string bundle,string path, int count )
        {
            List<GameObject> newInstances = new List<GameObject>();

            // Instantiate all 
            for( int i = 0; i < count; i++ )
            {
                newInstances.Add( Instantiate(sceneRoot, bundle,path,false) );
            }

            // Release all
            for( int i = 0; i < newInstances.Count; i++ )
            {
                Release( newInstances[i] );
            }
        }
    }
}
