/*
 * Wraps one GameObject for the pool and caches its instance id, which Pool uses to reject
 * duplicates and find entries. A new entry starts free, and UseObj and UnuseObj only flip that
 * flag.
 */
using UnityEngine;

namespace ClashOfClickers.Pooling
{
    /// <summary>
    /// POOLOBJ
    /// </summary>
    public class PoolObj
    {
        private int _id;
        private GameObject _obj;
        private bool _free;
        private PoolObjType _type;

        public PoolObj(GameObject obj, PoolObjType type)
        {
            _id = obj.GetInstanceID();
            _obj = obj;
            _free = true;
            _type = type;
        }

        public int Id
        {
            get { return _id; }
        }

        public GameObject Obj
        {
            get { return _obj; }
        }

        public bool Free
        {
            get { return _free; }
        }

        public PoolObjType Type
        {
            get { return _type; }
        }

        public void UseObj()
        {
            _free = false;
        }

        public void UnuseObj()
        {
            _free = true;
        }
    }
}
