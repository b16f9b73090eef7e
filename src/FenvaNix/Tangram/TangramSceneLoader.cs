/*
 * Scene loader for tangram scenes that adds nothing to WSceneLoader.
 */
using UnityEngine;
using DG.Tweening;
namespace FenvaNix
{
    public class TangramSceneLoader : WSceneLoader
    {
        public TangramSceneLoader() : base()
        {
        }
    }
}
