/*
 * An empty class: its constructor and loadDictionary do nothing.
 */
namespace GalroMex.Classes.SystemInfo
{
    public class clsResDictionary
    {
        public clsResDictionary()
        {
        }

        public void loadDictionary()
        {
        }
    }
}
