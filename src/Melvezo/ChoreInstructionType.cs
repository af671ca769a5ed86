/*
 * Chore instruction kinds: waits on update, fixed update, display or seconds, plus Exit and
 * Exitable.
 */
namespace Melvezo
{
    public enum ChoreInstructionType
    {
        WaitForUpdate,
        WaitForFixedUpdate,
        WaitForOnDisplaying,
        WaitForSeconds,
        Exit,
        Exitable,
    }
}
