/*
 * A generic ScriptableObject table holds serialized rows of a WRowData type, plus a lookup by key
 * that is built from those rows on first use. The Get* helpers turn an object value into typed
 * data. Scalars go through System.Convert and fall back to a default on failure. Vectors, colours
 * and lists are produced by splitting text on separator1, and nested lists split again on
 * separator2. Every character of a separator string counts as its own delimiter.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class WSheetData<T> : ScriptableObject where T : WRowData, new() {
    /// <summary>
    /// Lazy cache of _rows by key; an empty dictionary means it has not been built yet.
    /// </summary>
    private Dictionary<int, T> _key2RowDataDict = new Dictionary<int, T>();

    [SerializeField]
    private List<T> _rows = new List<T>();

    public Dictionary<int, T> key2RowDataDict {
        get {
            // The cache is rebuilt whenever it is empty, so with no rows it is retried on every
            // access. Once built, it does not notice later edits to _rows until CopyDataFromOther
            // clears it.
            if (_key2RowDataDict.Count == 0) {
                for (int i = 0, max = _rows.Count; i < max; i++) {
                    // For a duplicate key, the first row in list order is kept and later ones are
                    // only logged.
                    if (_key2RowDataDict.ContainsKey(_rows[i].key)) {
                        Debug.LogError(this.GetType() + ",数据表包含重复ID项目,ID " + _rows[i].key);
                    } else {
                        _key2RowDataDict.Add(_rows[i].key, _rows[i]);
                    }

                }
            }
            return _key2RowDataDict;
        }
    }

    /// <summary>
    /// Clearing the cache forces a rebuild from the new rows. _rows then refers to the same list
    /// object as the holder's, so changes through either table show in both.
    /// </summary>
    public void CopyDataFromOther(WSheetData<T> holder) {
        _key2RowDataDict.Clear();
        _rows = holder.rows;
    }

    public List<T> rows {
        get {
            return _rows;
        }
    }

    /// <summary>
    /// The key is cast to int; in the default unchecked context, values above int.MaxValue wrap,
    /// for example 4294967295 becomes -1.
    /// </summary>
    public T GetRowData(uint key) {
        T t = null;

        key2RowDataDict.TryGetValue((int)key, out t);

        // A missing key 0 gives null without a warning; any other missing key is logged.
        if (t == null && key != 0) {
            Debug.LogWarning("can't fing id:" + key + " in staticdata:" + this.GetType());
        }

        return t;
    }

    public T GetRowData(int key) {
        T t = null;

        key2RowDataDict.TryGetValue(key, out t);

        if (t == null && key != 0) {
            Debug.LogWarning("can't fing id:" + key + " in staticdata:" + this.GetType());
        }

        return t;
    }

    /// <summary>
    /// The separators are ignored by the scalar converters; any conversion failure yields 0, for
    /// example "300" overflows a byte and returns 0.
    /// </summary>
    public virtual byte GetByte(object s, string separator1 = null, string separator2 = null) {
        try {
            return System.Convert.ToByte(s);
        } catch {

        }
        return 0;
    }

    /// <summary>
    /// Convert.ToSingle parses strings using the current culture, so the decimal mark depends on
    /// the device locale.
    /// </summary>
    public virtual float GetFloat(object s, string separator1 = null, string separator2 = null) {
        try {
            return System.Convert.ToSingle(s);
        } catch {

        }
        return 0f;
    }

    public virtual int GetInt32(object s, string separator1 = null, string separator2 = null) {
        try {
            return System.Convert.ToInt32(s);
        } catch {

        }
        return 0;
    }

    /// <summary>
    /// Convert.ToString(null) returns an empty string, so null input gives "".
    /// </summary>
    public virtual string GetString(object s, string separator1 = null, string separator2 = null) {
        try {
            return System.Convert.ToString(s);
        } catch {

        }
        return string.Empty;
    }

    public virtual bool GetBoolean(object s, string separator1 = null, string separator2 = null) {
        try {
            string str = System.Convert.ToString(s);
            // Any non-empty text other than "0" is true, so "false" and "no" both return true.
            return (!string.IsNullOrEmpty(str)) && str != "0";
        } catch {

        }
        return false;
    }

    /// <summary>
    /// Empty or "0" input returns zero without using separator1; otherwise separator1 must be
    /// non-null. For example, "1.5,2" with "," gives (1.5, 2), while "1,2,3" gives zero because it
    /// needs exactly two parts.
    /// </summary>
    public virtual Vector2 GetVector2(object arg, string separator1 = null, string separator2 = null) {
        string s = System.Convert.ToString(arg);
        if (string.IsNullOrEmpty(s) || s.Equals("0")) {
            // Vector3.zero converts implicitly to Vector2.zero here.
            return Vector3.zero;
        }

        string[] strs = s.Split(separator1.ToCharArray());
        if (strs.Length != 2) {
            return Vector3.zero;
        }

        float v1 = GetFloat(strs[0]);
        float v2 = GetFloat(strs[1]);

        return new Vector2(v1, v2);
    }

    /// <summary>
    /// Needs exactly three parts; for example, "1,2" returns zero.
    /// </summary>
    public virtual Vector3 GetVector3(object arg, string separator1 = null, string separator2 = null) {
        string s = System.Convert.ToString(arg);
        if (string.IsNullOrEmpty(s) || s.Equals("0")) {
            return Vector3.zero;
        }

        string[] strs = s.Split(separator1.ToCharArray());

        if (strs.Length != 3) {
            return Vector3.zero;
        }

        float v1 = GetFloat(strs[0]);
        float v2 = GetFloat(strs[1]);
        float v3 = GetFloat(strs[2]);

        return new Vector3(v1, v2, v3);
    }

    /// <summary>
    /// Channels are written as 0 to 255 and scaled down; alpha stays 1 from Color.white. For
    /// example, "255,128,0" gives (1, about 0.502, 0). Any count other than three parts returns
    /// white.
    /// </summary>
    public virtual Color GetColor(object arg, string separator1 = null, string separator2 = null) {
        Color color = Color.white;

        string s = System.Convert.ToString(arg);
        if (string.IsNullOrEmpty(s) || s.Equals("0")) {
            return Color.white;
        }

        string[] strs = s.Split(separator1.ToCharArray());

        if (strs.Length != 3) {
            return color;
        }

        color.r = GetFloat(strs[0]) / 255f;
        color.g = GetFloat(strs[1]) / 255f;
        color.b = GetFloat(strs[2]) / 255f;

        return color;
    }

    /// <summary>
    /// Empty segments are skipped, so "1,,2" gives [1, 2] and empty input gives an empty list; a
    /// segment that fails to parse becomes 0.
    /// </summary>
    public virtual List<byte> GetByteList(object arg, string separator1 = null, string separator2 = null) {
        List<byte> list = new List<byte>();
        string s = System.Convert.ToString(arg);

        string[] strs = s.Split(separator1.ToCharArray());

        for (int i = 0, max = strs.Length; i < max; i++) {
            if (string.IsNullOrEmpty(strs[i])) {
                continue;
            }
            list.Add(GetByte(strs[i]));
        }
        return list;
    }

    public virtual List<int> GetIntList(object arg, string separator1 = null, string separator2 = null) {
        List<int> list = new List<int>();
        string s = System.Convert.ToString(arg);

        string[] strs = s.Split(separator1.ToCharArray());

        for (int i = 0, max = strs.Length; i < max; i++) {
            if (string.IsNullOrEmpty(strs[i])) {
                continue;
            }
            list.Add(GetInt32(strs[i]));
        }
        return list;
    }

    public virtual List<float> GetFloatList(object arg, string separator1 = null, string separator2 = null) {
        List<float> list = new List<float>();
        string s = System.Convert.ToString(arg);

        string[] strs = s.Split(separator1.ToCharArray());

        for (int i = 0, max = strs.Length; i < max; i++) {
            if (string.IsNullOrEmpty(strs[i])) {
                continue;
            }
            list.Add(GetFloat(strs[i]));
        }
        return list;
    }

    /// <summary>
    /// Unlike the other list parsers, this one keeps empty segments: "a,,b" gives ["a", "", "b"],
    /// and empty input gives [""].
    /// </summary>
    public virtual List<string> GetStringList(object arg, string separator1 = null, string separator2 = null) {
        List<string> list = new List<string>();
        string s = System.Convert.ToString(arg);

        string[] strs = s.Split(separator1.ToCharArray());

        for (int i = 0, max = strs.Length; i < max; i++) {
            list.Add(strs[i]);
        }
        return list;
    }

    /// <summary>
    /// Outer segments split on separator1 and inner ones on separator2. An empty outer segment
    /// still adds an empty inner list; for example, "1|2;" with ";" and "|" gives [[1,2],[]].
    /// </summary>
    public List<BaseByteList> GetByteListList(object arg, string separator1 = null, string separator2 = null) {
        List<BaseByteList> list2 = new List<BaseByteList>();
        string s = System.Convert.ToString(arg);
        string[] strS1 = s.Split(separator1.ToCharArray());
        for (int i = 0; i < strS1.Length; i++) {
            string[] strS = strS1[i].Split(separator2.ToCharArray());
            BaseByteList list = new BaseByteList();
            list.list = new List<byte>();
            for (int j = 0; j < strS.Length; j++) {
                if (string.IsNullOrEmpty(strS[j])) {
                    continue;
                }
                list.list.Add(GetByte(strS[j]));
            }
            list2.Add(list);
        }
        return list2;
    }

    public virtual List<BaseIntList> GetIntListList(object arg, string separator1 = null, string separator2 = null) {
        List<BaseIntList> list2 = new List<BaseIntList>();
        string s = System.Convert.ToString(arg);
        string[] strS1 = s.Split(separator1.ToCharArray());
        for (int i = 0; i < strS1.Length; i++) {
            string[] strS = strS1[i].Split(separator2.ToCharArray());
            BaseIntList list = new BaseIntList();
            list.list = new List<int>();
            for (int j = 0; j < strS.Length; j++) {
                if (string.IsNullOrEmpty(strS[j])) {
                    continue;
                }
                list.list.Add(GetInt32(strS[j]));
            }
            list2.Add(list);
        }
        return list2;
    }

    public virtual List<BaseStringList> GetStringListList(object arg, string separator1 = null, string separator2 = null) {
        List<BaseStringList> list2 = new List<BaseStringList>();
        string s = System.Convert.ToString(arg);
        string[] strS1 = s.Split(separator1.ToCharArray());
        for (int i = 0; i < strS1.Length; i++) {
            string[] strS = strS1[i].Split(separator2.ToCharArray());
            BaseStringList list = new BaseStringList();
            list.list = new List<string>();
            for (int j = 0; j < strS.Length; j++) {
                if (string.IsNullOrEmpty(strS[j])) {
                    continue;
                }
                list.list.Add(GetString(strS[j]));
            }
            list2.Add(list);
        }
        return list2;
    }

    public virtual List<BaseFloatList> GetFloatListList(object arg, string separator1 = null, string separator2 = null) {
        List<BaseFloatList> list2 = new List<BaseFloatList>();
        string s = System.Convert.ToString(arg);
        string[] strS1 = s.Split(separator1.ToCharArray());
        for (int i = 0; i < strS1.Length; i++) {
            string[] strS = strS1[i].Split(separator2.ToCharArray());
            BaseFloatList list = new BaseFloatList();
            list.list = new List<float>();
            for (int j = 0; j < strS.Length; j++) {
                if (string.IsNullOrEmpty(strS[j])) {
                    continue;
                }
                list.list.Add(GetFloat(strS[j]));
            }
            list2.Add(list);
        }
        return list2;
    }
}
