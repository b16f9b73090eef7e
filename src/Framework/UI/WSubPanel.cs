/*
 * Panel with no prefab of its own; a WPanel registers it and passes it its asset, open and close
 * calls, and frame calls.
 */
using UnityEngine;

public class WSubPanel : WBasePanel
{
    public WSubPanel()
        : base()
    {
        
    }
}
