/*
 * Abstract base for pipe scenes; Enter passes straight to WScene, so subclasses get its result
 * unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FenvaNix
{
    public abstract class PipeScene : WScene
    {
        protected PipeScene()
        {
        }

        public override bool Enter(WSceneLoader loader)
        {
            return base.Enter(loader);
        }
    }
}
