/*
 * Serializable wrappers for lists and lists of lists. Unity's serializer does not handle a list
 * placed directly inside a list, so each inner list sits in a class field instead.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class BaseStringList {
    public List<string> list;
}
[Serializable]
public class BaseIntList {
    public List<int> list;
}
[Serializable]
public class BaseFloatList {
    public List<float> list;
}
[Serializable]
public class BaseByteList {
    public List<byte> list;
}
[Serializable]
public class BaseStringListList {
    public List<BaseStringList> list;
}
[Serializable]
public class BaseIntListList {
    public List<BaseIntList> list;
}
[Serializable]
public class BaseFloatListList {
    public List<BaseFloatList> list;
}
