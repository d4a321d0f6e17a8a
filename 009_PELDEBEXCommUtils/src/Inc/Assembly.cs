/*
 * Tags the assembly with a name string through an attribute whose constructor ignores its
 * argument.
 */
using System;
using App;

[assembly: AssemblyInfoAttribute("PELDEBEX.CommUtils")]
namespace App
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
