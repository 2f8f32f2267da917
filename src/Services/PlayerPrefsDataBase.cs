/*
 * Stores and loads values in Unity PlayerPrefs under keys prefixed with "db_". Float, int and
 * string use the matching native PlayerPrefs calls. Any other type is stored as a JSON string
 * through Json.NET and parsed back on load. Load resolves or rejects its promise before returning.
 */
using System;
using Newtonsoft.Json;
using RSG;
using UnityEngine;

namespace CardCreator.Services
{
    public class PlayerPrefsDataBase : DataBase
    {
        /// <summary>
        /// An id of "volume" becomes the key "db_volume", and Save and Load must use the same
        /// format to find each other's entries.
        /// </summary>
        private static readonly string IdFormat = "db_{0}";


        public override void Save<T>(string id, T value)
        {
            Type type = typeof(T);

            string idFormatString = string.Format(IdFormat, id);

            // The type checks are exact, so a double or a nullable float falls through to the JSON
            // path.
            if (type == typeof(float)){
                PlayerPrefs.SetFloat(idFormatString, (float)(object)value);
                return;
            } 
            if (type == typeof(int)){
                PlayerPrefs.SetInt(idFormatString, (int)(object)value);
                return;
            } 
            if (type == typeof(string)){
                PlayerPrefs.SetString(idFormatString,(string)(object)value);
                return;
            }
            
            //If its not one of the primitive types above it will return early an not include this part of code.
            try {
                string objString = JsonConvert.SerializeObject(value);
                PlayerPrefs.SetString(idFormatString,objString);
                return;
            } catch (Exception e) {
                Debug.Log(e);
            }
        }

        public override IPromise<T> Load<T>(string id, T defaultValue = default)
        {
            Promise<T> promise = new Promise<T>();
            
            string idFormatString = string.Format(IdFormat, id);

            if (PlayerPrefs.HasKey(idFormatString)) {
                Type type = typeof(T);
                if (type.Equals(typeof(float))) {
                    float value = PlayerPrefs.GetFloat(idFormatString);
                    promise.Resolve((T)(object) value);
                } else if (type.Equals(typeof(int))) {
                    int value = PlayerPrefs.GetInt(idFormatString);
                    promise.Resolve((T)(object) value);
                } else if (type.Equals(typeof(string))) {
                    string value = PlayerPrefs.GetString(idFormatString);
                    promise.Resolve((T)(object) value);
                }else{
                    // The stored string is parsed as JSON, and a malformed value rejects the
                    // promise with the parse exception.
                    string value = PlayerPrefs.GetString(idFormatString);
                    try {
                        T loadedObject = JsonConvert.DeserializeObject<T>(value);
                        promise.Resolve(loadedObject);
                    } catch (Exception e) {
                        promise.Reject(e);
                    }
                }
            }else{
                // For value types the default is never null, so Load<int> on a missing key
                // resolves 0, while a reference type with no default rejects with
                // ArgumentException.
                if (defaultValue != null)
                {
                    promise.Resolve(defaultValue);
                }
                else
                {
                    promise.Reject(new ArgumentException($"Entry with id '{id}' not found in database."));
                }
            }

            return promise;
        }
    }
}
