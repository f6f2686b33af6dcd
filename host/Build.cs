using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Small helpers for the scene builders: what Unity's scene files would hold, made by hand.
    /// </summary>
    public static class Build
    {
        /// <summary>
        /// Assets by name (tiers, sceneries, achievements), for `call ASSET.Method`.
        /// </summary>
        public static readonly Dictionary<string, UnityEngine.Object> Assets = new Dictionary<string, UnityEngine.Object>();

        public static GameObject Obj(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static GameObject Ui(string name, Transform parent = null, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            return Ui(name, parent).AddComponent<T>();
        }

        public static Sprite Sprite(string name) => UnityEngine.Sprite.Create(name);

        public static Text Label(string name, Transform parent, string text = "")
        {
            Text label = Add<Text>(name, parent);
            label.text = text;
            return label;
        }

        public static Image Image(string name, Transform parent, string sprite = null)
        {
            Image image = Add<Image>(name, parent);
            image.sprite = sprite == null ? null : Sprite(sprite);
            return image;
        }

        public static Button Button(string name, Transform parent, UnityAction onClick)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddPersistentListener(onClick);
            }
            return button;
        }

        /// <summary>
        /// An Animator whose controller declares, per state or trigger, the clip events its
        /// clips fire: (state, method, argument, delay).
        /// </summary>
        public static Animator Animator(GameObject go, params (string state, string method, string argument, float delay)[] events)
        {
            var controller = new RuntimeAnimatorController { name = go.name + "Controller" };
            foreach (var e in events)
            {
                controller.On(e.state, e.method, e.argument, e.delay);
            }
            Animator animator = go.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            return animator;
        }

        public static Animator UnscaledAnimator(GameObject go, params (string state, string method, string argument, float delay)[] events)
        {
            Animator animator = Animator(go, events);
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
            return animator;
        }

        public static T Asset<T>(string name) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            Assets[name] = asset;
            return asset;
        }

        public static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        }
    }
}
