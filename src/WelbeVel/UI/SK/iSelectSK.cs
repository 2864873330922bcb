/*
 * Non-generic contract with three parameterless methods for selection and input checks.
 */
namespace WelbeVel.UI.SK
{
    public interface iSelectSK
    {
        void CheckForClickInputs();
        void SolveSelectInteraction();
        void SolveKeySelectInteraction();
    }
}
