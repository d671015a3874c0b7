// A stand-in for the Unity engine, written for this project: the frame loop that calls the
// scripts' Awake, Start, Update and LateUpdate, and the unloading of a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<Component> components = new List<Component>();

        internal static void Register(Component component) => components.Add(component);

        /// <summary>Runs one frame of dt real seconds over every component, in the order they were added.</summary>
        public static void RunFrame(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            // Colliders stand where they are now for the whole frame, as at Unity's physics step.
            Physics.PlaceBoxes(components.OfType<BoxCollider>());
            List<MonoBehaviour> behaviours = components.OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken && b.gameObject.activeInHierarchy))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b.awoken && !b.started && b.gameObject.activeInHierarchy))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (string message in new[] { "Update", "LateUpdate" })
            {
                foreach (MonoBehaviour b in behaviours.Where(b => b.started && b.gameObject.activeInHierarchy))
                {
                    Call(b, message);
                }
            }
        }

        /// <summary>Forgets every object, as loading another scene does; static fields keep their values.</summary>
        public static void UnloadScene()
        {
            components.Clear();
            Physics.PlaceBoxes(components.OfType<BoxCollider>());
        }

        static void Call(MonoBehaviour b, string message)
        {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
