/*
 * Declares a parameterless marker attribute that carries no data.
 */
namespace System.Security
{
    internal class SuppressUnmanagedCodeSecurityAttribute : Attribute
    {
        public SuppressUnmanagedCodeSecurityAttribute()
        {
        }
    }
}
