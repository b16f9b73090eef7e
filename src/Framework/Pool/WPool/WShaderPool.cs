/*
 * Loads shader bundles, with both load flags set to true, and indexes each loaded shader by bundle
 * file name and by shader name. Callers can then look a shader up or check whether its bundle has
 * loaded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Shader池
/// </summary>
public class WShaderPool : WNoneInstancePool
{
    Dictionary<string, Shader> _fileName2ShaderDict = new Dictionary<string, Shader>();
    Dictionary<string, Shader> _name2ShaderDict = new Dictionary<string, Shader>();

    public WShaderPool() : base("Shader")
    {
    }

    protected override bool mainAssetIsDependAsset { get { return true; } }

    protected override bool saveMainAssetBundle { get { return true; } }

    protected override void OnAssetLoadBack(string shortPath, Object asset)
    {
        base.OnAssetLoadBack(shortPath, asset);

        Shader shader = asset as Shader;
        if (shader != null)
        {
            // Example: "shaders/unlit.shader.bundle" becomes "unlit.shader". The first shader
            // stored under a name keeps it.
            string fileName = Path.GetFileName(shortPath.Replace(".bundle", string.Empty));
            if (!_fileName2ShaderDict.ContainsKey(fileName))
            {
                _fileName2ShaderDict.Add(fileName, shader);
            }
            if (!_name2ShaderDict.ContainsKey(shader.name))
            {
                _name2ShaderDict.Add(shader.name, shader);
            }
        }
    }

    public Shader GetShaderByName(string shaderName)
    {
        if (_name2ShaderDict.ContainsKey(shaderName))
        {
            return _name2ShaderDict[shaderName];
        }

        // Falls back to Shader.Find and caches a found shader, so later calls skip the search.
        Shader temp = Shader.Find(shaderName);
        if (temp != null)
        {
            _name2ShaderDict.Add(shaderName, temp);
        }

        return temp;
    }

    public bool isShaderLoaded(string shortPath)
    {
        // Paths without ".shader" are reported as not loaded.
        if (shortPath.Contains(".shader"))
        {
            string fileName = Path.GetFileName(shortPath.Replace(".bundle", string.Empty));
            return _fileName2ShaderDict.ContainsKey(fileName);

        }

        return false;
    }

}
