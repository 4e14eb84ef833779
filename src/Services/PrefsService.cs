/*
 * Thin wrapper over Unity PlayerPrefs, exposed through IPrefsService, that adds bool support on
 * top of the int store.
 */
using UnityEngine;

namespace Rendania.Services {

    public class PrefsService : Service, IPrefsService {

        public void SetInt(string key, int value) {
            PlayerPrefs.SetInt(key, value);
        }

        public void SetBool(string key, bool value) {
            // Bools are stored as ints, 1 for true and 0 for false, so they share keys and storage
            // with SetInt.
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public void SetFloat(string key, float value) {
            PlayerPrefs.SetFloat(key, value);
        }

        public void SetString(string key, string value) {
            PlayerPrefs.SetString(key, value);
        }

        public int GetInt(string key, int def = 0) {
            return PlayerPrefs.GetInt(key, def);
        }

        public bool GetBool(string key, bool def = false) {
            // Any nonzero int reads as true, so a key written with SetInt(key, 2) gives true here.
            // The default is encoded as 1 or 0 the same way before the lookup.
            return PlayerPrefs.GetInt(key, def ? 1 : 0) != 0;
        }

        public float GetFloat(string key, float def = 0) {
            return PlayerPrefs.GetFloat(key, def);
        }

        public string GetString(string key, string def = "") {
            return PlayerPrefs.GetString(key, def);
        }

        public bool HasKey(string key) {
            return PlayerPrefs.HasKey(key);
        }

        public void DeleteKey(string key) {
            PlayerPrefs.DeleteKey(key);
        }

    }

}
