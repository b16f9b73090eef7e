/*
 * Thin machine and abstract state base types that tie entity state handling to LineEntity.
 */
namespace FenvaNix
{
    public class LineEntityMachine : WEntityMachine
    {
        public LineEntityMachine(LineEntity entity) : base(entity)
        {
        }
    }

    public abstract class LineEntityState : WEntityState
    {
        public LineEntityState(LineEntityMachine machine) : base(machine)
        {
        }
    }
}
