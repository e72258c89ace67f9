/*
 * Sends Scoreoid API requests as form POSTs from a single persistent MonoBehaviour that runs each
 * request as a coroutine. SendRequest gets that object through Instance, which on first use builds
 * a GameObject kept across scene loads, then starts SendRequestAsync on it. The coroutine merges
 * the API key, game id and a JSON response flag into the caller's parameters. It then waits for
 * the WWW request and hands its error and text to the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Plugins.Scoreoid {
    public class ScoreoidConnector : MonoBehaviour {
        
        public const string OBJECT_NAME = "ScoreoidConnector";
        public const string URL_PATH = "https://api.scoreoid.com/v1/";
        public const string KEY_ERROR = "error";
        public const string KEY_SUCCESS = "success";
                
        private const string API_KEY = "YOUR_SCOREOID_API_KEY";
        private const string GAME_ID = "YOUR_SCOREOID_GAME_ID";

        public delegate void RequestResultCallback(string error, string result);        

        private static ScoreoidConnector instance;

        private void AddDefaultParameter(ref Dictionary<string, string> param) {
            param["api_key"] = API_KEY;
            param["game_id"] = GAME_ID;
            param["response"] = "json";
        }

        private IEnumerator SendRequestAsync(string path, Dictionary<string, string> param, RequestResultCallback callback) {
            // The defaults overwrite caller entries with the same keys. Because the same
            // dictionary object is passed in, the caller's dictionary gains these entries too.
            AddDefaultParameter(ref param);
            WWWForm form = new WWWForm();

            foreach (KeyValuePair<string, string> pair in param) {
                form.AddField(pair.Key, pair.Value);
            }

            WWW www = new WWW(path, form);
            yield return www;

            // Callers treat a null error as success and parse the text as the JSON reply.
            if (callback != null)
                callback(www.error, www.text);
        }

        public static ScoreoidConnector Instance() {
            // The object is created lazily and kept by DontDestroyOnLoad, so coroutines started on
            // it survive scene changes.
            if (instance == null) {
                GameObject obj = new GameObject(OBJECT_NAME);
                DontDestroyOnLoad(obj);

                instance = obj.AddComponent<ScoreoidConnector>();
            }

            return instance;
        }

        public static GameObject GetGameObject() {
            if (Instance() == null)
                return null;
            return Instance().gameObject;
        }

        public static void SendRequest(string path, Dictionary<string, string> param, RequestResultCallback callback) {
            // A null callback is replaced with one that logs the error and result, so every
            // request's outcome is still reported.
            if (callback == null) {
                callback = (error, result) => {
                    Debug.Log("ScoreoidConnector: \nError: " + error + "\nResult: " + result);
                };
            }

            Instance().StartCoroutine(Instance().SendRequestAsync(path, param, callback));
        }
    }    
}
