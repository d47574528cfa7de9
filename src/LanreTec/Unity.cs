/*
 * Collects scene-object helpers under one class: serializable records that pair an object with a
 * recursion depth or hold a position, rotation and scale snapshot, recursive walks over a
 * transform hierarchy, and an event raise that checks for subscribers. The depth-limited enable
 * walk runs either directly or through an array of records, where a negative depth means no limit.
 * Snapshots can be captured in local or world space and blended, so a caller can move between two
 * captured poses over time.
 */
using UnityEngine;
using System;

namespace LanreTec
{
    public class Unity
    {
        [Serializable]
        public class GameObjectDatas
        {
            public GameObject gameObject;
            /// <summary>
            /// Depth passed to the recursive enable walk: -1 never reaches zero when decremented,
            /// so the whole subtree is visited; 0 touches only the object itself, and 1 also
            /// reaches its direct children.
            /// </summary>
            public int rangeChildren = -1;
        }

        [Serializable]
        public class TransformDatas
        {
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 scale;
            public TransformDatas()
            {
            }
            public TransformDatas(Vector3 position, Quaternion rotation, Vector3 scale)
            {
                this.position = position;
                this.rotation = rotation;
                this.scale = scale;
            }

            public override string ToString()
            {
                return string.Format("[Position : {0} | Rotation : {1} | Scale : {2}]", position, rotation, scale);
            }

            public static TransformDatas CreateFromLocalTransform(Transform transform)
            {
                return new TransformDatas
                {
                    position = transform.localPosition,
                    rotation = transform.localRotation,
                    scale = transform.localScale
                };
            }

            /// <summary>
            /// Scale is taken as localScale here too, so a world snapshot holds world position and
            /// rotation but scale relative to the parent.
            /// </summary>
            public static TransformDatas CreateFromWorldTransform(Transform transform)
            {
                return new TransformDatas
                {
                    position = transform.position,
                    rotation = transform.rotation,
                    scale = transform.localScale
                };
            }

            /// <summary>
            /// Unity's Lerp functions clamp amount to 0..1, so 0.5 gives the midpoint pose and any
            /// value outside the range gives one of the end poses.
            /// </summary>
            public static TransformDatas Lerp(TransformDatas tdStart, TransformDatas tdEnd, float amount)
            {
                return new TransformDatas
                {
                    position = Vector3.Lerp(tdStart.position, tdEnd.position, amount),
                    rotation = Quaternion.Lerp(tdStart.rotation, tdEnd.rotation, amount),
                    scale = Vector3.Lerp(tdStart.scale, tdEnd.scale, amount)
                };
            }
        }

        public delegate void OnEachChildHandler(Transform child);

        public Unity()
        {
        }

        public static void OnEachChild(Transform go, OnEachChildHandler oech)
        {
            OnEachChild(go, oech, false);
        }

        /// <summary>
        /// Post-order walk: each child subtree is visited before the node itself. ignoreCurrent
        /// only suppresses the callback for the root, because the recursive calls always pass
        /// false.
        /// </summary>
        public static void OnEachChild(Transform go, OnEachChildHandler oech, bool ignoreCurrent)
        {
            for(int i = 0, count = go.childCount ; i < count ; ++i)
            {
                OnEachChild(go.GetChild(i), oech, false);
            }

            if(ignoreCurrent == false)
            {
                oech(go);
            }
        }

        public static Texture2D CreateColoredTexture(Color c)
        {
            Texture2D tex = new Texture2D(1, 1);
            tex.SetPixel(0, 0, c);
            tex.Apply();
            return tex;
        }

        public static void EnableRecursivelyGameObject(GameObject go, bool enable)
        {
            EnableRecursivelyGameObject(go, -1, enable);
        }

        /// <summary>
        /// Each level passes childrenRange - 1, and recursion stops once it reaches 0. With range
        /// 1, go and its direct children (called with 0) are set but grandchildren are not. With -1
        /// the value goes -2, -3 and so on, so the whole hierarchy is toggled.
        /// </summary>
        public static void EnableRecursivelyGameObject(GameObject go, int childrenRange, bool enable)
        {
            // Sets the active flag of this object only; the loop below reaches the descendants.
            go.active = enable;

            if(childrenRange != 0)
            {
                for(int i = 0 ; i < go.transform.childCount ; ++i)
                {
                    EnableRecursivelyGameObject(go.transform.GetChild(i).gameObject, childrenRange - 1, enable);
                }
            }
        }

        public static void EnableScripts(MonoBehaviour[] scriptsTab, bool enable)
        {
            foreach(MonoBehaviour script in scriptsTab)
            {
                script.enabled = enable;
            }
        }

        public static void EnableGameObjectsDatas(GameObjectDatas[] gameObjectDatas, bool enable)
        {
            foreach(GameObjectDatas gameObjectData in gameObjectDatas)
            {
                // Entries whose object is null are skipped rather than passed to the walk.
                if(gameObjectData.gameObject == null)
                    continue;
                EnableRecursivelyGameObject(gameObjectData.gameObject, gameObjectData.rangeChildren, enable);
            }
        }

        /// <summary>
        /// Invokes evt only when it has subscribers, so callers need no null check of their own.
        /// </summary>
        public static void RaiseEvent(object sender, EventHandler evt, EventArgs args)
        {
            if(evt != null)
                evt(sender, args);
        }
    }
}
