/*
 * Empty class with only a parameterless constructor and no members.
 */
namespace App
{
  public class Marker
    {
    public Marker()
        {
        }
    }
}
