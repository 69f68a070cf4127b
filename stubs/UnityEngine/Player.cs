// Stand-in for Unity's player loop: the scene's objects, the messages Unity sends to scripts each
// frame (Start, Update, OnGUI, OnDestroy) and the end-of-frame destroys. The host (run/) drives it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("run")]
[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    internal static class Player
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static long nextOrder;

        internal static bool quitRequested;

        /// <summary>
        /// Starts an empty scene with the engine's state as a new player has it.
        /// </summary>
        internal static void Reset()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            foreach (var gameObject in objects)
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(component => component.destroyed = true);
            }
            objects.Clear();
            pendingDestroy.Clear();
            quitRequested = false;
            Time.time = 0;
            Input.Reset();
            GUI.Reset();
            PlayerPrefs.Reload();
            AudioListener.volume = 1;
            AudioListener.pause = false;
            Social.localUser = new LocalUser();
        }

        internal static long NextOrder()
        {
            return ++nextOrder;
        }

        internal static void Register(GameObject gameObject)
        {
            objects.Add(gameObject);
        }

        internal static IEnumerable<GameObject> Objects()
        {
            return objects.Where(gameObject => gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Components of active scene objects, newest first; disabled ones and ones destroyed in this
        /// frame included, as Unity has them until the frame ends.
        /// </summary>
        internal static IEnumerable<Component> Find(Type type)
        {
            return Components()
                .Where(component => type.IsInstanceOfType(component))
                .OrderByDescending(component => component.order)
                .ToList();
        }

        internal static void Destroy(Object obj)
        {
            pendingDestroy.Add(obj);
        }

        static IEnumerable<Component> Components()
        {
            return Objects().SelectMany(gameObject => gameObject.components);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return Components().OfType<MonoBehaviour>()
                .OrderBy(behaviour => behaviour.order).ToList();
        }

        /// <summary>
        /// One frame: Start of the behaviours added since the last frame, Update, one OnGUI pass, then
        /// the destroys asked for during the frame.
        /// </summary>
        internal static void Frame()
        {
            foreach (var behaviour in Behaviours().Where(behaviour => !behaviour.started && behaviour.enabled))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            EventSystems.EventSystem.Process();
            foreach (var behaviour in Behaviours().Where(behaviour => behaviour.started))
            {
                if (!behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy)
                {
                    Send(behaviour, "Update");
                }
            }
            GUI.BeginPass();
            foreach (var behaviour in Behaviours().Where(behaviour => behaviour.started && behaviour.enabled))
            {
                Send(behaviour, "OnGUI");
            }
            GUI.EndPass();
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToList();
                pendingDestroy.Clear();
                batch.ForEach(DestroyNow);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            var gameObject = obj as GameObject;
            if (gameObject != null)
            {
                foreach (var child in gameObject.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (var component in gameObject.components.ToList())
                {
                    DestroyNow(component);
                }
                gameObject.destroyed = true;
                gameObject.transform.SetParent(null, false);
                objects.Remove(gameObject);
                return;
            }
            var destroyedComponent = (Component)obj;
            // OnDestroy goes to the behaviours that have had their Start; one destroyed in the frame
            // that made it never ran and has nothing to clean up.
            var behaviour = destroyedComponent as MonoBehaviour;
            if (behaviour != null && behaviour.started)
            {
                Send(behaviour, "OnDestroy");
            }
            destroyedComponent.destroyed = true;
            destroyedComponent.gameObject.components.Remove(destroyedComponent);
        }

        /// <summary>
        /// Calls the parameterless message of that name declared nearest the behaviour's own type,
        /// private ones included, as Unity does. An exception is logged and the frame goes on.
        /// </summary>
        static void Send(MonoBehaviour behaviour, string message)
        {
            var key = (behaviour.GetType(), message);
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (var type = behaviour.GetType(); type != typeof(MonoBehaviour) && method == null; type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log("Exception: " + e.InnerException);
            }
        }
    }
}
