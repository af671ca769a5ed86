/*
 * Class attribute with two flags, UseInjection and UseDispatcher, both false unless set as named
 * arguments.
 */
namespace Melvezo
{
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class EntitySheetAttribute : System.Attribute
    {
        public bool UseInjection = false;
        public bool UseDispatcher = false;
    }
}
