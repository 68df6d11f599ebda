/*
 * A mutable holder pairing a TreeNode reference with an integer tail, both public fields assigned
 * by the constructor.
 */
namespace Canopy.Internal.ArithmeticPathInternal
{
    public class CacheRecord
    {
        public TreeNode node;
        public int tail;
        public CacheRecord(TreeNode node, int tail)
        {
            this.node = node;
            this.tail = tail;
        }
    }
}
