/*
 * Abstract WScene base for line scenes; it adds no behaviour of its own.
 */
using DG.Tweening;
using UnityEngine;

namespace FenvaNix
{
    public abstract class LineScene : WScene
    {
        protected LineScene()
        {
        }
    }
}
