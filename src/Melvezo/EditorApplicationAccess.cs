/*
 * Gives fixed answers in place of editor state: IsPlaying is always true, IsEditing is always
 * false, and Pause does nothing.
 */
namespace Melvezo
{
    public static class EditorApplicationAccess
    {
        static public bool IsPlaying 
        { 
            get 
            {
                return true;
            } 
        }

        static public bool IsEditing
        {
            get
            {
                return false;
            }
        }

        static public void Pause()
        {
        }
    }
}
