// Stands for the native plugins' shared singleton (SA.Common.Pattern.Singleton<T>): the one live
// instance of a manager, made on first use on its own object, which is kept across scene loads. The
// phone's plugin answers that object on a later frame, through the engine's message loop.
using System;
using System.Collections;
using UnityEngine;

namespace SA.Common.Pattern
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        protected void Answer(Action answer)
        {
            StartCoroutine(Later(answer));
        }

        private static IEnumerator Later(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
