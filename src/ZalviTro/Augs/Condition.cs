/*
 * Evaluates a rule condition as an arithmetic path over the aug namespace; the result must wrap a
 * bool, or the casts throw.
 */
using ZalviTro.Processor.Paths;
using ZalviTro.Processor.Namespaces;

namespace ZalviTro.Augs
{
    class Condition
    {
        private ArithmeticPath path;

        public Condition(string condition)
        {
            path = new ArithmeticPath(condition);
        }

        public bool evaluate(Namespace @namespace)
        {
            return (bool)((DotNetObjectNamespace)path.ReadFrom(@namespace)).obj;
        }
    }
}
