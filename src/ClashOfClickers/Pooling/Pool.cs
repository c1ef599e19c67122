/*
 * Keeps a list of pooled GameObjects wrapped in PoolObj, one entry per instance id, and hands out
 * entries marked free. Each free-object search first drops entries whose object was destroyed. It
 * then starts at a random index and wraps around, which spreads use across the pool. Callers mark
 * entries used or free through PoolObj, and the pool itself never changes that flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClashOfClickers.Pooling
{
    /// <summary>
    /// POOL
    /// </summary>
    public class Pool
    {
        private List<PoolObj> _poolObjs;

        public Pool()
        {
            _poolObjs = new List<PoolObj>();
        }

        public int Size
        {
            get
            {
                if (_poolObjs == null) return 0;
                return _poolObjs.Count;
            }
        }

        public PoolObj GetObj(int index)
        {
            if (index >= 0 && index < _poolObjs.Count)
            {
                return _poolObjs[index];
            }

            return null;
        }

        public PoolObj GetFreeObj(int indMin, int indMax)
        {
            CleanPool();

            if (indMin < 0) indMin = 0;
            // The range is clipped to the list. On an empty list indMax becomes -1, both loops are
            // skipped, and null is returned.
            if (indMax >= _poolObjs.Count) indMax = _poolObjs.Count - 1;

            // The integer Random.Range excludes its upper bound, hence indMax + 1.
            int first = UnityEngine.Random.Range(indMin, indMax + 1);

            for (int i = first; i <= indMax; ++i)
            {
                if (_poolObjs[i].Free && _poolObjs[i].Obj != null)
                {
                    return _poolObjs[i];
                }
            }

            for (int i = indMin; i < first; ++i)
            {
                if (_poolObjs[i].Free && _poolObjs[i].Obj != null)
                {
                    return _poolObjs[i];
                }
            }

            return null;
        }

        public PoolObj GetFreeObj()
        {
            CleanPool();

            // With no entries, Range(0, 0) gives 0, both loops are skipped, and null is returned.
            int first = UnityEngine.Random.Range(0, _poolObjs.Count);

            for (int i = first; i < _poolObjs.Count; ++i)
            {
                if (_poolObjs[i].Free)
                {
                    return _poolObjs[i];
                }
            }

            for (int i = 0; i < first; ++i)
            {
                if (_poolObjs[i].Free)
                {
                    return _poolObjs[i];
                }
            }

            return null;
        }

        public PoolObj GetObjById(int id)
        {
            for (int i = 0; i < _poolObjs.Count; ++i)
            {
                if (_poolObjs[i].Id == id)
                {
                    return _poolObjs[i];
                }
            }

            return null;
        }

        public void AddObj(GameObject obj, PoolObjType type)
        {
            AddPoolObj(new PoolObj(obj, type));
        }

        private void AddPoolObj(PoolObj pobj)
        {
            // An object whose instance id is already pooled is ignored, so adding it twice keeps
            // one entry.
            for (int i = 0; i < _poolObjs.Count; ++i)
            {
                if (_poolObjs[i].Id == pobj.Id)
                {
                    return;
                }
            }

            _poolObjs.Add(pobj);
        }

        private void CleanPool()
        {
            int size = _poolObjs.Count;

            // The loop walks backwards so that removals don't shift indices still to be checked.
            // Unity's == treats a destroyed GameObject as null, so destroyed objects are dropped
            // too.
            for (int i = size - 1; i >= 0; --i)
            {
                if (_poolObjs[i] == null || _poolObjs[i].Obj == null)
                {
                    _poolObjs.RemoveAt(i);
                }
            }
        }
    }
}
