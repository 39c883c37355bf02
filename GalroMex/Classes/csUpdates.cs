/*
 * Declares an empty class whose parameterless constructor does nothing.
 */
namespace GalroMex.Classes
{
    class csUpdates
    {
        public csUpdates()
        {
        }
    }
}
