/*
 * Base row with an integer key; isValidString rejects null, empty and "0".
 */
using UnityEngine;

[System.Serializable]
public class WRowData {
    public int key;

    public static bool isValidString(string str) {
        return str != null && !string.IsNullOrEmpty(str) && str != "0";
    }
}
