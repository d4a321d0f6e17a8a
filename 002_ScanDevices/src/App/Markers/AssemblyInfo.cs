using System;

namespace App.Markers
{
  public class AssemblyInfoAttribute: Attribute
  {
    public AssemblyInfoAttribute(string str)
    {
    }
  }
}
