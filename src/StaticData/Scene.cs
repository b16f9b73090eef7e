/*
 * Scene rows naming a scene path and its background music id.
 */
using UnityEngine;
[System.Serializable]
public class SceneRowData : WRowData {
    public string scenePath;
    public int music;//场景的背景音乐
}

public class SceneSheetData : WSheetData<SceneRowData> {

}
