/*
 * Builds the line cell state machine with station, link and waiting-close states. The
 * waiting-close branch state lasts only while a touch stays down and otherwise completes at once.
 */
namespace FenvaNix
{
    public class LineCellMachine : LineEntityMachine
    {
        public LineCellMachine(LineEntity entity) : base(entity)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            RegistState(new LineCellStationState(this));
            RegistState(new LineCellLinkState(this));
            RegistState(new LineCellWaitingCloseState(this));
        }
    }

    public abstract class LineCellState : LineEntityState
    {
        public LineCellState(LineCellMachine machine) : base(machine)
        {
        }
    }

    public class LineCellLinkState : LineCellState
    {
        public LineCellLinkState(LineCellMachine machine) : base(machine)
        {
        }
    }

    public class LineCellStationStateArgs : StateArgs
    {
        private CellType stationType;

        /// <summary>
        /// The base receives null; the cell type is kept only in this args object.
        /// </summary>
        public LineCellStationStateArgs(CellType type) : base(null)
        {
            stationType = type;
        }
    }

    public class LineCellStationState : LineCellState
    {
        public LineCellStationState(LineCellMachine machine) : base(machine)
        {
        }
    }

    public class LineCellWaitingCloseState : LineCellState
    {
        public LineCellWaitingCloseState(LineCellMachine machine) : base(machine)
        {
        }

        public override EStateLevel stateLevel => EStateLevel.Branch;

        public override bool Enter(WState preState, StateArgs stateArgs)
        {
            //手指按下时才进入等待 否则直接完成
            bool isTouchDown = MyTools.TouchIsDown();
            // With no touch down the state is never entered: stateArgs goes to
            // DelayCompleteCallBack with false and 0f, and Enter returns false.
            if (isTouchDown)
            {
                return base.Enter(preState, stateArgs);
            }

            DelayCompleteCallBack(stateArgs, false, 0f);
            return false;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();
            //手指抬起后结束
            if (!MyTools.TouchIsDown())
            {
                // A lifted touch on any update marks the phase Complete, which ends the branch
                // state.
                _statePhase = EStatePhase.Complete;
            }
        }
    }
}
