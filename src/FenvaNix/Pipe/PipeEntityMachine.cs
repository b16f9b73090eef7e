/*
 * Abstract pipe entity whose CreateMachine returns a PipeEntityMachine, so subclasses get that
 * machine unless they override it; the machine accepts any WEntity.
 */
namespace FenvaNix
{
    public abstract class PipeEntity : WEntity
    {
        public PipeEntity(WMultInstancePool pool, bool useAnimator = false, UnityEngine.Transform parent = null) : base(
            pool, useAnimator, parent)
        {
        }

        protected override WEntityMachine CreateMachine()
        {
            return new PipeEntityMachine(this);
        }
    }
}

public class PipeEntityMachine : WEntityMachine
{
    public PipeEntityMachine(WEntity entity) : base(entity)
    {
    }
}
