// Stand-in for Unity's Instantiate: clones a whole GameObject hierarchy (names, active flags, tags, layers,
// transforms, components with their serialized fields), remaps references inside the clone, keeps the others.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if ((object)srcGo != null)
            {
                var map = new Dictionary<Object, Object>();
                var root = CloneHierarchy(srcGo, map);
                root.name = srcGo.name + "(Clone)";
                Place(root, srcGo.transform, parent, worldStays, pos, rot);
                return map[original];
            }
            var copy = (Object)Serializer.New(original.GetType());
            Serializer.CopyFields(original, copy, null, 0);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so)
            {
                World.SendScriptableObjectMessage(so, "Awake");
                World.SendScriptableObjectMessage(so, "OnEnable");
            }
            return copy;
        }

        /// <summary>An asset-mode copy of the hierarchy (no messages yet); map gets original → clone for every object.</summary>
        internal static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneNode(src, map, pairs);
            foreach (var p in pairs) Serializer.CopyFields(p.Key, p.Value, map, 0);
            return root;
        }

        static GameObject CloneNode(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, true);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.isStatic = src.isStatic;
            if (src.transform is RectTransform srt)
            {
                var drt = dst.m_Transform.ReplaceWithRectTransform();
                drt.anchorMin = srt.anchorMin;
                drt.anchorMax = srt.anchorMax;
                drt.pivot = srt.pivot;
                drt.sizeDelta = srt.sizeDelta;
                drt.anchoredPosition3D = srt.anchoredPosition3D;
            }
            else dst.m_Transform.m_LocalPosition = src.m_Transform.m_LocalPosition;
            dst.m_Transform.m_LocalRotation = src.m_Transform.m_LocalRotation;
            dst.m_Transform.m_LocalScale = src.m_Transform.m_LocalScale;
            map[src] = dst;
            map[src.m_Transform] = dst.m_Transform;

            foreach (var c in src.m_Components)
            {
                if (c is Transform || !Object.IsAlive(c)) continue;
                var nc = Component.Create(c.GetType(), dst);
                dst.m_Components.Add(nc);
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (var child in src.m_Transform.m_Children)
            {
                var cc = CloneNode(child.m_GameObject, map, pairs);
                cc.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return dst;
        }

        /// <summary>Puts an asset-mode hierarchy into the scene under parent, then sends Awake/OnEnable if it is active.</summary>
        internal static void Place(GameObject root, Transform source, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            bool intoAsset = (object)parent != null && parent.m_GameObject.m_IsAsset;
            SetAsset(root.m_Transform, intoAsset);
            if ((object)parent != null)
            {
                root.m_Transform.m_Parent = parent;
                parent.m_Children.Add(root.m_Transform);
            }
            else World.AddRoot(root);

            var t = root.m_Transform;
            if (pos.HasValue)
            {
                t.position = pos.Value;
                t.rotation = rot ?? Quaternion.identity;
            }
            else if ((object)source != null && ((object)parent == null || worldStays))
            {
                // Keeps the original's place in the world (a root original's local values already are).
                t.position = source.position;
                t.rotation = source.rotation;
            }
            if ((object)parent != null && worldStays && (object)source != null)
            {
                var ls = source.lossyScale; var ps = parent.lossyScale;
                t.m_LocalScale = new Vector3(Transform.Div(ls.x, ps.x), Transform.Div(ls.y, ps.y), Transform.Div(ls.z, ps.z));
            }
            if (!intoAsset) World.OnHierarchyActiveChanged(root, false);
        }

        internal static void SetAsset(Transform t, bool asset)
        {
            t.m_GameObject.m_IsAsset = asset;
            foreach (var c in t.m_Children) SetAsset(c, asset);
        }
    }
}
