// Stand-in for the EZObjectPools plugin: a pool of deactivated clones of a template, handed out placed and active.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        private GameObject _template;
        private bool _autoResize;
        private readonly List<GameObject> _objects = new List<GameObject>();

        /// <summary>
        /// instantiateImmediate and shared are ignored here: the clones are made at once and each
        /// call builds a new pool. The plugin can defer filling a pool and can share pools by name.
        /// </summary>
        public static EZObjectPool CreateObjectPool(GameObject template, string name, int size, bool autoResize, bool instantiateImmediate, bool shared)
        {
            EZObjectPool pool = new GameObject(name).AddComponent<EZObjectPool>();
            pool._template = template;
            pool._autoResize = autoResize;
            for (int i = 0; i < size; i++)
            {
                pool._objects.Add(Instantiate(template, pool.transform));
            }
            foreach (GameObject obj in pool._objects)
            {
                obj.SetActive(false);
            }
            return pool;
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot)
        {
            return TryGetNextObject(pos, rot, out GameObject obj);
        }

        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            obj = _objects.Find(candidate => !candidate.activeSelf);
            if (obj == null)
            {
                if (!_autoResize)
                {
                    return false;
                }
                obj = Instantiate(_template, transform);
                _objects.Add(obj);
            }
            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            return true;
        }
    }
}
