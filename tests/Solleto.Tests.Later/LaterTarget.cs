/*
 * Returns k*k+1; the tests load this assembly later and break on the marked line.
 */
namespace Solleto.Tests.Later
{
    public static class LaterTarget
    {
        public static int Run(int k)
        {
            int squared = k * k;
            return squared + 1; // bp:later
        }
    }
}
