/*
 * Scene loader for pipe scenes that adds nothing to WSceneLoader.
 */
using UnityEngine;
using DG.Tweening;
namespace FenvaNix
{
    public class PipeSceneLoader : WSceneLoader
    {
        public PipeSceneLoader() : base()
        {
        }
    }
}
