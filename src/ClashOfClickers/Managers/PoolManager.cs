/*
 * Builds and serves pools of pre-made, inactive GameObjects keyed by PoolObjType, plus the hero
 * instances for each fight. Init starts a coroutine that makes a parent transform for every
 * PoolObjType name, fills one Pool per poolList entry one frame at a time, and raises a step event
 * after each. It then indexes the hero prefabs, sets progress to 1 and raises OnPoolInitialized.
 * GetFreeObj returns an unused object, optionally only from one prefab's slice of the pool, and
 * grows the pool when none is free. Battle unit pools come from battleWarriorObject through
 * InstantiateUnitsForFight, and RemoveAllUnits must run before they are created again.
 */
using ClashOfClickers.Pooling;
using TaldeNor.DesignPatterns;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static ClashOfClickers.Managers.PoolManager;
namespace ClashOfClickers.Managers
{
    public class PoolManager : Singleton<PoolManager>
    {
        /*** Events ***/
        public delegate void PoolManagerStateEventHandler(PoolManager sender, EventArgs e);
        public delegate void PoolManagerStepEventHandler(PoolManager sender, EventArgs e);

        /// <summary>
        /// Both events start with an empty delegate, so the Notify methods can invoke them with no
        /// null check even when nobody has subscribed.
        /// </summary>
        public event PoolManagerStateEventHandler OnPoolInitialized = delegate { };
        public event PoolManagerStepEventHandler OnPoolLoadingStepFinished = delegate { };

        public void NotifyPoolInitialized(PoolManager sender) { OnPoolInitialized(sender, EventArgs.Empty); }
        public void NotifyPoolLoadingStepFinished(PoolManager sender) { OnPoolLoadingStepFinished(sender, EventArgs.Empty); }

        /*** Fields & Properties ***/
        private readonly Vector3 _defaultPos = new Vector3(-1000, -1000, -1000);
        /// <summary>
        /// Enemy instances spawn at this off-screen point and ally ones at _defaultPos, 10 units
        /// apart on x.
        /// </summary>
        private readonly Vector3 _defaultPosB = new Vector3(-1010, -1000, -1000);
        private readonly Quaternion _defaultRot = Quaternion.identity;
        public List<PoolData> poolList;

        /// <summary>
        /// Holds only the types whose pool was actually built, so lookups for other types return
        /// null. _poolsByTransform instead has a parent for every enum value.
        /// </summary>
        private Dictionary<PoolObjType, Pool> _poolsByType;
        private Dictionary<PoolObjType, Transform> _poolsByTransform;
        private GameObject _poolRoot;

        // For Heroes's
        private Dictionary<int, GameObject> _heroesAllyPrefabsDic;
        /// <summary>
        /// Both prefab dictionaries are filled from the same heroList, so a hero type maps to the
        /// same prefab for either army.
        /// </summary>
        private Dictionary<int, GameObject> _heroesEnemyPrefabsDic;
        /// <summary>
        /// Keyed by hero id, not hero type. InstantiateHeroesForFight replaces these dictionaries
        /// on each call.
        /// </summary>
        private Dictionary<int, Transform> _allyHeroesInGame;
        private Dictionary<int, Transform> _enemyHeroesInGame;
        public List<HeroData> heroList;
        private GameObject _heroesAllyRoot;
        private GameObject _heroesEnemyRoot;
        /// <summary>
        /// Template for every battle unit pool. Only prefabs[0] is used, and its amount is
        /// overwritten before each use.
        /// </summary>
        public PoolData battleWarriorObject;

        private float _loadingProgress;
        public Dictionary<PoolObjType, Transform> PoolsByTransform => _poolsByTransform;

        private DepthReorder _depthReorder;
        public GameObject HeroesAllyRoot => _heroesAllyRoot;
        public GameObject HeroesEnemyRoot => _heroesEnemyRoot;
        public DepthReorder DepthReorder => _depthReorder; 

        public enum HeroType
        {
            BERSERKER_NORMAL            = 0,
            FREYJA_NORMAL               = 1,
            GIANTS_FIRE_NORMAL          = 2,
            GIANTS_ICE_NORMAL           = 3,
            ODIN_NORMAL                 = 4,
            VALKYRIE_NORMAL             = 5,
            BERSERKER_PREMIUM           = 6,
            FREYJA_PREMIUM              = 7,
            GIANTS_FIRE_PREMIUM         = 8,
            GIANTS_ICE_PREMIUM          = 9,        
            ODIN_PREMIUM                = 10,       
            VALKYRIE_PREMIUM            = 11,     
        }

        public enum Army
        {
            ALLY = 0,
            ENEMY = 1,
        }

        [Serializable]
        public class PoolData
        {
            public PoolObjType type;
            public List<PrefabData> prefabs;

            /// <summary>
            /// Sums the amounts of all prefabs in this entry, for example 3 + 2 + 4 = 9, and throws
            /// if prefabs is null.
            /// </summary>
            public int TotalAmount
            {
                get
                {
                    var total = 0;
                    for (var i = 0; i < prefabs.Count; i++)
                    {
                        total += prefabs[i].amount;
                    }
                    return total;
                }
            }

            [Serializable]
            public class PrefabData
            {
                public GameObject prefab;
                public int amount;
            }
        }

        [Serializable]
        public class HeroData
        {
            [SerializeField]
            private HeroType _type;

            [SerializeField]
            private GameObject _prefab;

            public HeroType TypeHero => _type;
            public GameObject Prefab => _prefab;
        }

        /*** Public Methods ***/
        public void Init()
        {
            // The coroutine runs synchronously up to its first yield, so the dictionaries exist
            // when Init returns. Pools and hero prefabs are still added over later frames.
            StartCoroutine(InitializeAll());
        }

        public PoolObj GetFreeObj(PoolObjType type, int indPrefab = -1)
        {
            if (_poolsByType.TryGetValue(type, out Pool pool))
            {
                PoolObj obj = null;
                // Restricts the search to the contiguous index block of one prefab, since pools
                // are filled prefab by prefab in list order. With amounts [3,2,4] and indPrefab 1,
                // i=0 gives fin 2 and ini 3, then i=1 gives fin 4. The range is therefore 3..4,
                // the two objects of prefab 1.
                if(indPrefab >= 0)
                {
                    List<PoolData.PrefabData> poolDataPrefabs = GetAllPrefab(type);
                    int ini = 0;
                    int fin = -1;

                    // An index past the end is clamped to the last prefab. With an empty list it
                    // becomes -1, the loop does not run, and the range is 0..-1.
                    if(indPrefab >= poolDataPrefabs.Count)
                    {
                        indPrefab = poolDataPrefabs.Count - 1;
                    }

                    for (int i = 0; i <= indPrefab; i++)
                    {
                        fin += poolDataPrefabs[i].amount;

                        if (i < indPrefab)
                        {
                            ini += poolDataPrefabs[i].amount;
                        }
                    }
                    obj = pool.GetFreeObj(ini, fin);
                }
                else
                {
                    obj = pool.GetFreeObj();
                }

                // When nothing in range is free, the pool grows by one object, or by a one-object
                // unit pool for battle types.
                if (obj == null)
                    obj = IncreasePool(type, pool);

                return obj;
            }
            return null;
        }

        public PoolObj GetObjById(PoolObjType type, int id)
        {
            if (_poolsByType.TryGetValue(type, out Pool pool))
            {
                return pool.GetObjById(id);
            }
            return null;
        }

        /// <summary>
        /// Concatenates the prefab lists of every poolList entry with this type, in list order.
        /// Returns an empty list when no entry matches.
        /// </summary>
        public List<PoolData.PrefabData> GetAllPrefab(PoolObjType type)
        {
            List<PoolData.PrefabData> auxData = new List<PoolData.PrefabData>();

            for (int i = 0; i < poolList.Count; i++) 
            {
                PoolData data = poolList[i];

                if (data.type == type)
                {
                    for (int j = 0; j < data.prefabs.Count; j++)
                    {
                        auxData.Add(data.prefabs[j]);
                    }
                }
            }
            return auxData;
        }

        /// <summary>
        /// 0.0 [start] - 1.0 [finished]
        /// </summary>
        public float GetLoadingProgress()
        {
            return _loadingProgress;
        }

        public bool LoadingFinished()
        {
            // Only true after the last step of InitializeAll assigns exactly 1.0. The pool steps
            // alone stop at n/(n+1).
            return _loadingProgress >= 1.0f;
        } 

        /// <summary>
        /// Get Hero prefab by a type and an army
        /// </summary>
        public GameObject GetHeroPrefab(Army army, int heroType)
        {
            // Returns null when the dictionaries have not yet been built or the type has no
            // prefab. Any army other than ALLY reads the enemy dictionary.
            GameObject heroPrefab = null;

            if(army == Army.ALLY)
            {
                if (_heroesAllyPrefabsDic != null)
                {
                    _heroesAllyPrefabsDic.TryGetValue(heroType, out heroPrefab);
                    return heroPrefab;
                }
            }
            else
            {
                if (_heroesEnemyPrefabsDic != null)
                {
                    _heroesEnemyPrefabsDic.TryGetValue(heroType, out heroPrefab);
                    return heroPrefab;
                }
            }
            return heroPrefab;
        }

       

        /// <summary>
        /// The Fighter is read from the prefab asset itself, not from an instance in the scene.
        /// </summary>
        public Fighter GetHeroScript(Army army, int heroType)
        {
            GameObject heroPrefab = GetHeroPrefab(army, heroType);
            if(heroPrefab != null)
                return heroPrefab.GetComponent<Fighter>();
            return null;
        }

        /// <summary>
        /// Looks up the instance created for this hero id in the current fight. Returns null when
        /// no fight has been set up or the id is absent.
        /// </summary>
        public Transform GetHeroInGame(Army army, int heroId)
        {
            Transform hero = null;

            if(army == Army.ALLY)
            {
                if (_allyHeroesInGame != null)
                    _allyHeroesInGame.TryGetValue(heroId, out hero);
            }
            else
            {
                if (_enemyHeroesInGame != null)
                    _enemyHeroesInGame.TryGetValue(heroId, out hero);
            }
            return hero;
        }

        public void InstantiateHeroesForFight(int[] allyHeroesIds, int[] enemyHeroesIds)
        {
            // Fresh dictionaries drop earlier entries without destroying their objects.
            // RemoveAllHeroes destroys only what the current dictionaries hold.
            _allyHeroesInGame  = new Dictionary<int, Transform>();
            _enemyHeroesInGame = new Dictionary<int, Transform>();

            for (int i = 0; i < allyHeroesIds.Length; i++)
            {
                // Negative ids mark empty slots and are skipped.
                if (allyHeroesIds[i] >= 0)
                    InstantiateHero(allyHeroesIds[i], Army.ALLY, UserManager.Instance.GetAllyHeroDataById(allyHeroesIds[i]).Type);
            }

            for (int i = 0; i < enemyHeroesIds.Length; i++)
            {
                if (enemyHeroesIds[i] >= 0)
                {
                    // The enemy hero type comes from the enemy deck entry, cast to HeroDeckEnemy.
                    // Ids missing from the deck are skipped.
                    HeroDeck heroDeckEnemy = HeroesManager.Instance.GetHeroInDeck(HeroesManager.Instance.DeckEnemyHeroes, enemyHeroesIds[i]);
                    if(heroDeckEnemy != null)
                    {
                        InstantiateHero(enemyHeroesIds[i], Army.ENEMY, (HeroType)((HeroDeckEnemy)heroDeckEnemy).HeroType);
                    }
                } 
            }
        }

        public void InstantiateUnitsForFight(int[] allyUnits, int[] enemyUnits)
        {
            // Each array needs at least three entries: index 0, 1 and 2 give the counts for
            // archetypes A, B and C.
            CreatePoolForUnitOfType<WarriorAlly >(PoolObjType.AllyA,  allyUnits[0], Fighter.FighterArquetype.A);
            CreatePoolForUnitOfType<WarriorAlly >(PoolObjType.AllyB,  allyUnits[1], Fighter.FighterArquetype.B);
            CreatePoolForUnitOfType<WarriorAlly >(PoolObjType.AllyC,  allyUnits[2], Fighter.FighterArquetype.C);
            CreatePoolForUnitOfType<WarriorEnemy>(PoolObjType.EnemyA, enemyUnits[0], Fighter.FighterArquetype.A);
            CreatePoolForUnitOfType<WarriorEnemy>(PoolObjType.EnemyB, enemyUnits[1], Fighter.FighterArquetype.B);
            CreatePoolForUnitOfType<WarriorEnemy>(PoolObjType.EnemyC, enemyUnits[2], Fighter.FighterArquetype.C);
        }

        public void RemoveAllHeroes()
        {
            // Throws if no fight was set up, since the dictionaries are still null. The destroyed
            // entries stay in the dictionaries, so GetHeroInGame returns them until the next
            // InstantiateHeroesForFight.
            foreach (KeyValuePair<int, Transform> kvp in _allyHeroesInGame) 
            { 
                GameObject.Destroy(kvp.Value.gameObject);
            }

            foreach (KeyValuePair<int, Transform> kvp in _enemyHeroesInGame)
            {
                GameObject.Destroy(kvp.Value.gameObject);
            }
        }

        public void RemoveAllUnits()
        {
            // RemoveUnitsOfType indexes the dictionary directly, so all six unit pools must exist
            // when this runs.
            RemoveUnitsOfType(PoolObjType.AllyA);
            RemoveUnitsOfType(PoolObjType.AllyB);
            RemoveUnitsOfType(PoolObjType.AllyC);
            RemoveUnitsOfType(PoolObjType.EnemyA);
            RemoveUnitsOfType(PoolObjType.EnemyB);
            RemoveUnitsOfType(PoolObjType.EnemyC);
        }

        /*** Private Methods ***/
        private IEnumerator InitializeAll()
        {
            _loadingProgress = 0.0f;
            // Splits progress into one step per poolList entry plus a final step for heroes. With
            // 4 entries each step is 0.2, progress reaches 0.8 after the pools, and the end sets
            // 1.0.
            var loadingStep = 1.0f / (poolList.Count + 1);

            _poolsByType = new Dictionary<PoolObjType, Pool>();
            _poolsByTransform = new Dictionary<PoolObjType, Transform>();
            _poolRoot = new GameObject("PoolRoot");

            // The cast (PoolObjType)i pairs the i-th enum name with value i. This matches only
            // while the enum values run 0, 1, 2 and so on without gaps.
            for (int i = 0; i < Enum.GetNames(typeof(PoolObjType)).Length; i++)
            {
                var _poolTypeParent = new GameObject();
                _poolTypeParent.name = Enum.GetNames(typeof(PoolObjType))[i];
                _poolTypeParent.transform.SetParent(_poolRoot.transform);

                _poolsByTransform.Add((PoolObjType)i, _poolTypeParent.transform);
            }

            for (var i = 0; i < poolList.Count; i++)
            {
                var data = poolList[i];
                var pool = CreatePool(data.prefabs, data.type);

                // CreatePool returns null for an empty or null prefab list. That type is then
                // never registered, and GetFreeObj returns null for it.
                if (pool != null)
                {
                    // A type listed twice in poolList makes Add throw.
                    _poolsByType.Add(data.type, pool);
                }

                _loadingProgress += loadingStep;
                NotifyPoolLoadingStepFinished(this);
                // Yielding after each entry spreads the instantiation over frames and lets
                // listeners react to each step event.
                yield return 0;
            }



            _heroesAllyPrefabsDic = new Dictionary<int, GameObject>();
            _heroesEnemyPrefabsDic = new Dictionary<int, GameObject>();

            var heroesParent = new GameObject();
            heroesParent.name = "HeroRoot";

            _heroesAllyRoot = new GameObject();
            _heroesAllyRoot.name = "AllyHeroes";
            _heroesAllyRoot.transform.SetParent(heroesParent.transform);

            _heroesEnemyRoot = new GameObject();
            _heroesEnemyRoot.name = "EnemyHeroes";
            _heroesEnemyRoot.transform.SetParent(heroesParent.transform);

            // A hero type repeated in heroList makes Add throw.
            for (int i = 0; i < heroList.Count; i++)
            {
                _heroesAllyPrefabsDic.Add((int)heroList[i].TypeHero, heroList[i].Prefab);
                _heroesEnemyPrefabsDic.Add((int)heroList[i].TypeHero, heroList[i].Prefab);
            }

            _loadingProgress = 1.0f;
            NotifyPoolLoadingStepFinished(this);

            // DepthReorder is attached to the pool root and initialized only after all pools
            // exist, and before listeners learn that initialization finished.
            _depthReorder = _poolRoot.AddComponent<DepthReorder>();
            _depthReorder.Init();

            NotifyPoolInitialized(this);
        }

        private Pool CreatePool(List<PoolData.PrefabData> prefabs, PoolObjType type)
        {
            var pool = default(Pool);
            // Entries with a null prefab are skipped, so a pool may hold fewer objects than
            // TotalAmount.
            if (prefabs != null && prefabs.Count > 0)
            {
                pool = new Pool();
                for (int i = 0; i < prefabs.Count; i++)
                {
                    if (prefabs[i].prefab != null)
                    {
                        FillPool(pool, prefabs[i].prefab, prefabs[i].amount, type);
                    }
                    
                }
            }
            return pool;
        }

        private void FillPool(Pool pool, GameObject prefab, int amount, PoolObjType type)
        {
            Transform _poolTypeParent;
            for (int i = 0; i < amount; i++)
            {
                // If the type had no parent transform, the out value is null and the clone is
                // placed at the scene root.
                _poolsByTransform.TryGetValue(type, out _poolTypeParent);

                var obj = Instantiate(prefab, _defaultPos, _defaultRot, _poolTypeParent);
                // The name carries the index the object is about to take in the pool, since Size
                // is read before AddObj.
                obj.name = type + "[" + pool.Size + "]_" + prefab.name;
                obj.SetActive(false);

                pool.AddObj(obj, type);             
            }
        }

        private PoolObj IncreasePool(PoolObjType type, Pool pool)
        {
            // Battle unit types grow through a one-object unit pool so the new clone gets its
            // Fighter component and archetype.
            if(IsUnitPoolType(type))
            {
                return InstantiateFighterFromPoolObjType(type);
            }

            var prefab = GetPrefab(type);
            if (prefab != null)
            {
                FillPool(pool, prefab, 1, type);
                // The object just added by FillPool sits at the last index.
                return pool.GetObj(pool.Size - 1);
            }
            return null;
        }

        private GameObject GetPrefab(PoolObjType type)
        {
            for (int i = 0; i < poolList.Count; i++)
            {
                var data = poolList[i];

                if (data.type == type)
                {
                    // Picks a random prefab from the first matching entry. Range's integer
                    // overload excludes its maximum, so every index is valid, but an empty list
                    // throws.
                    var rnd = UnityEngine.Random.Range(0, data.prefabs.Count);
                    return data.prefabs[rnd].prefab;
                }
            }
            return null;
        }

        private void UpdateAmountOfType(PoolObjType type, int amount)
        {
            var datas = poolList.FindAll(poolData => poolData.type == type);
            for (int i = 0; i < datas.Count; i++)
            {
                datas[i].prefabs.ForEach(prefab => prefab.amount = amount);
            }
        }

        private void InstantiateHero(int id, Army army, HeroType heroType)
        {
            GameObject prefab;
            GameObject heroInst = null;
            if (army == Army.ALLY)
            {
                _heroesAllyPrefabsDic.TryGetValue((int)heroType, out prefab);
                heroInst = Instantiate(prefab, _defaultPos, _defaultRot, _heroesAllyRoot.transform);
                // Unity throws when assigning a tag that is not defined in the project's tag list.
                heroInst.tag = "AllyUnitHero";
                // Deactivating before AddComponent delays the new component's Awake and OnEnable
                // until SetActive(true) at the end, after Arquetype, HeroId and HeroType are set.
                heroInst.SetActive(false);
                heroInst.AddComponent<HeroAlly>();
                heroInst.GetComponent<HeroAlly>().Arquetype = HeroesManager.Instance.GetArquetype((int)heroType);
                heroInst.name = "HeroAlly_" + heroType.ToString();
                _allyHeroesInGame.Add(id, heroInst.transform);
            }
            else if (army == Army.ENEMY)
            {
                _heroesEnemyPrefabsDic.TryGetValue((int)heroType, out prefab);
                heroInst = Instantiate(prefab, _defaultPosB, _defaultRot, _heroesEnemyRoot.transform);
                heroInst.tag = "EnemyUnitHero";
                heroInst.SetActive(false);
                heroInst.AddComponent<HeroEnemy>();
                heroInst.GetComponent<HeroEnemy>().Arquetype = HeroesManager.Instance.GetArquetype((int)heroType);
                heroInst.name = "HeroEnemy_" + heroType.ToString();
                _enemyHeroesInGame.Add(id, heroInst.transform);
            }

            // heroInst stays null only for an army value outside ALLY and ENEMY.
            if (heroInst == null)
            {
                return;
            }
            // Id and type are written through the Hero component found on the instance before it
            // is activated.
            heroInst.GetComponent<Hero>().HeroId = id;
            heroInst.GetComponent<Hero>().HeroType = (int)heroType;
            heroInst.SetActive(true);
        }

        #region Units/Battle
        private void CreatePoolForUnitOfType<T>(PoolObjType poolObjType, int amount, Fighter.FighterArquetype fighterArquetype) where T : Fighter
        {
            // PoolData is a class, so this is the same object as battleWarriorObject, and the
            // clamped amount changes the shared template. For example, 100 becomes 70 and -3
            // becomes 0.
            PoolData battleWarriorPoolData = battleWarriorObject;
            battleWarriorPoolData.prefabs[0].amount = Mathf.Clamp(amount, 0, 70);

            Pool pool = InstantiateUnitOfType<T>(battleWarriorPoolData.prefabs, poolObjType, fighterArquetype);
            // Add throws if this unit type already has a pool, which is why RemoveAllUnits has to
            // run between fights.
            _poolsByType.Add(poolObjType, pool);
        }

        private Pool InstantiateUnitOfType<T>(List<PoolData.PrefabData> prefabs, PoolObjType type, Fighter.FighterArquetype arquetype) where T : Fighter
        {
            // Ally warriors spawn at _defaultPos and any other Fighter type at _defaultPosB.
            Vector3 warriorDefaultPos = typeof(T) == typeof(WarriorAlly) ? _defaultPos : _defaultPosB;
            var pool = default(Pool);
            if (prefabs != null && prefabs.Count > 0)
            {
                pool = new Pool();
                for (int i = 0; i < prefabs.Count; i++)
                {
                    if (prefabs[i].prefab != null)
                    {
                        Transform _poolTypeParent;

                        for (int c = 0; c < prefabs[i].amount; c++)
                        {
                            _poolsByTransform.TryGetValue(type, out _poolTypeParent);
                            var obj = Instantiate(prefabs[i].prefab, warriorDefaultPos, _defaultRot, _poolTypeParent);
                            obj.name = type + "[" + pool.Size + "]_" + prefabs[i].prefab.name;
                            obj.SetActive(false);

                            // The component is added while the clone is inactive, so its archetype
                            // is set before Awake runs.
                            var entityScriptClass = obj.AddComponent<T>();
                            entityScriptClass.Arquetype = arquetype;

                            pool.AddObj(obj, type);
                            // Only the first clone of each prefab is switched on here. The rest
                            // stay inactive in the pool.
                            if (c == 0) {
                                obj.SetActive(true);
                            }
                        }                      
                    }
                }
            }

            return pool;
        }

        private void RemoveUnitsOfType(PoolObjType poolObjType)
        {
            // The indexer throws KeyNotFoundException when the type has no pool. After every
            // object is destroyed, the pool entry is removed.
            Pool pool = _poolsByType[poolObjType];
            for (int i = 0; i < pool.Size; i++)
            {
                Destroy(pool.GetObj(i).Obj);
            }

            _poolsByType.Remove(poolObjType);
        }

        private bool IsUnitPoolType(PoolObjType objectType)
        {
            // Relies on the six unit members being declared contiguously from AllyA to EnemyC.
            return objectType >= PoolObjType.AllyA && objectType <= PoolObjType.EnemyC;
        }

        private PoolObj InstantiateFighterFromPoolObjType(PoolObjType poolObjType)
        {
            Pool poolByType = default(Pool);

            // Sets the shared template to one object, so a temporary one-clone pool is built.
            // CreatePoolForUnitOfType overwrites this amount again at the next fight.
            battleWarriorObject.prefabs[0].amount = 1;
            var prefabs = battleWarriorObject.prefabs;
           
            // Callers reach this only after IsUnitPoolType, so one of the six cases always matches
            // and poolByType is set.
            switch (poolObjType)
            {
                case PoolObjType.AllyA:
                    poolByType = InstantiateUnitOfType<WarriorAlly>(prefabs, poolObjType, Fighter.FighterArquetype.A);
                    break;
                case PoolObjType.AllyB:
                    poolByType = InstantiateUnitOfType<WarriorAlly>(prefabs, poolObjType, Fighter.FighterArquetype.B);
                    break;
                case PoolObjType.AllyC:
                    poolByType = InstantiateUnitOfType<WarriorAlly>(prefabs, poolObjType, Fighter.FighterArquetype.C);
                    break;
                case PoolObjType.EnemyA:
                    poolByType = InstantiateUnitOfType<WarriorEnemy>(prefabs, poolObjType, Fighter.FighterArquetype.A);
                    break;
                case PoolObjType.EnemyB:
                    poolByType = InstantiateUnitOfType<WarriorEnemy>(prefabs, poolObjType, Fighter.FighterArquetype.B);
                    break;
                case PoolObjType.EnemyC:
                    poolByType = InstantiateUnitOfType<WarriorEnemy>(prefabs, poolObjType, Fighter.FighterArquetype.C);
                    break;
            }

            // Moves the single new clone, already active because c was 0, into the registered
            // pool. The temporary pool is dropped, and a free object is then requested from the
            // registered pool.
            _poolsByType[poolObjType].AddObj(poolByType.GetObj(0).Obj, poolObjType);
            return _poolsByType[poolObjType].GetFreeObj();
        }

        #endregion

    }
}
