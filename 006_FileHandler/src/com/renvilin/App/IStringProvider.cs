/*
 * Contract that maps an integer id to a name and a title.
 */
namespace App
{
    public interface IStringProvider
    {
        string GetName(int id);
        string GetTitle(int id);
    }
}
