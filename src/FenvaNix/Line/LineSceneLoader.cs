/*
 * Scene loader for line scenes that adds no behavior beyond WSceneLoader.
 */
using DG.Tweening;
using UnityEngine;
namespace FenvaNix
{
    public class LineSceneLoader:WSceneLoader
    {
        public LineSceneLoader():base()
        {
        }
    }
}
