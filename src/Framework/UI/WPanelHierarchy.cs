/*
 * Indexes a panel's whole transform tree by node name so lookups need no repeated searching.
 * RecrodPanel must run before FindNode, and again after the hierarchy changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class WPanelHierarchy : MonoBehaviour
{
    private string _rootName;
    private Dictionary<string, Transform> _name2Node = new Dictionary<string, Transform>();

    //记录整个界面的节点，同名节点取先遍历到的
    public void RecrodPanel()
    {
        _name2Node.Clear();
        // Removes the "(Clone)" suffix that Unity adds to instantiated copies, so the root name
        // matches the prefab name.
        _rootName = transform.name.Replace("(Clone)", "");
        Recrod(transform);
    }

    private void Recrod(Transform tf)
    {
        if (!_name2Node.ContainsKey(tf.name))
        {
            _name2Node.Add(tf.name, tf);
        }
        for (int i = 0; i < tf.childCount; i++)
        {
            Recrod(tf.GetChild(i));
        }
    }

    //按名字查找，或按 a/b 路径从名为 a 的节点往下查找
    public Transform FindNode(string nodeName)
    {
        if (nodeName == _rootName)
        {
            return transform;
        }
        int index = nodeName.IndexOf('/');
        if (index > 0)
        {
            // Example: "a/b/c" finds node "a" by name, then runs Transform.Find("b/c") below it.
            Transform head = FindNode(nodeName.Substring(0, index));
            return head != null ? head.Find(nodeName.Substring(index + 1)) : null;
        }
        Transform node;
        _name2Node.TryGetValue(nodeName, out node);
        return node;
    }
}
