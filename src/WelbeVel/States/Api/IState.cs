/*
 * State contract with three parameterless hooks, Enter, Execute and Exit.
 */
namespace WelbeVel.States.Api
{
    public interface IState
    {
        void Enter();
        void Execute();
        void Exit();
    }
}
