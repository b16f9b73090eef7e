/*
 * Defines the game-level state machine, whose Initialize registers GamingState after the base
 * states, plus a GameState base bound to GameMachine.
 */
namespace FenvaNix
{
    public class GameState : WGameState
    {
        public GameState(GameMachine machine) : base(machine)
        {
        }
    }

    public class GameMachine : WGameMachine
    {
        public override void Initialize()
        {
            base.Initialize();
            RegistState(new GamingState(this));
        }
    }

    public class GamingState : GameState
    {
        public GamingState(GameMachine machine) : base(machine)
        {
        }
    }
}
