/*
 * Turns parser matches into a tree of nodes that can be evaluated against a namespace.
 * PathInterpreter builds literals, lists, operator nodes and dotted paths. On each evaluation
 * PathNode.Read walks that tree: NamespaceNode applies its chain of LinkNodes to the namespace,
 * and OperationNode hands plain values to PathOperators. Only a NamespaceNode ending in an
 * attribute can be written to.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Canopy.Internal.ArithmeticPathInternal;
using ZalviTro.Processor.Namespaces;
using static ZalviTro.Exceptions;

namespace ZalviTro.Processor.Paths
{
    /// <summary>
    /// A parsed expression; it reads its value from the rule's namespace on each hit.
    /// </summary>
    abstract class PathNode : TreeNode
    {
        protected PathNode(string text, int offset, List<TreeNode> elements) : base(text, offset, elements)
        {
        }

        public abstract Namespace Read(Namespace ns);

        /// <summary>
        /// Only NamespaceNode overrides this, so writing to a literal, a list or an operator
        /// expression throws RookOperationReadOnly.
        /// </summary>
        public virtual void Write(Namespace ns, Namespace value)
        {
            throw new RookOperationReadOnly(GetType());
        }
    }

    class LiteralNode : PathNode
    {
        public readonly object value;

        public LiteralNode(object value, string text, int offset, List<TreeNode> elements) : base(text, offset, elements)
        {
            this.value = value;
        }

        public override Namespace Read(Namespace ns)
        {
            // A fresh wrapper with default dump limits is made on every read.
            return new DotNetObjectNamespace(value);
        }
    }

    class ListNode : PathNode
    {
        private readonly List<PathNode> items;

        public ListNode(List<PathNode> items, string text, int offset, List<TreeNode> elements) : base(text, offset, elements)
        {
            this.items = items;
        }

        public override Namespace Read(Namespace ns)
        {
            // Items are read in order against the same namespace. The result is a ListNamespace
            // rather than a DotNetObjectNamespace, and PathOperators.In treats it as a list of
            // namespaces.
            return new ListNamespace(items.ConvertAll(item => item.Read(ns)));
        }
    }

    /// <summary>
    /// One link of a dotted path, applied to the namespace the links before it reached.
    /// </summary>
    abstract class LinkNode : TreeNode
    {
        protected LinkNode(string text, int offset, List<TreeNode> elements) : base(text, offset, elements)
        {
        }

        /// <summary>
        /// target is what the previous links reached. root is the namespace the whole path started
        /// from, which MethodNode uses to evaluate its argument.
        /// </summary>
        public abstract Namespace Apply(Namespace target, Namespace root);
    }

    class AttributeNode : LinkNode
    {
        public readonly string name;

        public AttributeNode(string name, string text, int offset, List<TreeNode> elements) : base(text, offset, elements)
        {
            this.name = name;
        }

        public override Namespace Apply(Namespace target, Namespace root)
        {
            return target.ReadAttribute(name);
        }
    }

    class LookupNode : LinkNode
    {
        private readonly object key;

        public LookupNode(object key, string text, int offset, List<TreeNode> elements) : base(text, offset, elements)
        {
            this.key = key;
        }

        public override Namespace Apply(Namespace target, Namespace root)
        {
            // key is the lookup literal's own value, so [0] passes an int to ReadKey and ['a']
            // passes a string.
            return target.ReadKey(key);
        }
    }

    /// <summary>
    /// A method call; its one optional argument is evaluated over the rule's namespace and passed
    /// on as text.
    /// </summary>
    class MethodNode : LinkNode
    {
        private readonly string name;
        private readonly PathNode argument;

        public MethodNode(string name, PathNode argument, string text, int offset, List<TreeNode> elements) : base(text, offset, elements)
        {
            this.name = name;
            this.argument = argument;
        }

        public override Namespace Apply(Namespace target, Namespace root)
        {
            string args = "";
            if (argument != null)
            {
                // The argument is read from root, not target, so x.depth(n) takes n from the
                // rule's namespace. For depth(3) args becomes "3", and for 1.5 it becomes "1.5" in
                // invariant culture. A null value becomes an empty string.
                DotNetObjectNamespace value = argument.Read(root) as DotNetObjectNamespace;
                if (value == null)
                {
                    throw new RookInvalidMethodArguments(name, argument.text.Trim());
                }
                args = Convert.ToString(value.obj, CultureInfo.InvariantCulture) ?? "";
            }
            return target.CallMethod(name, args);
        }
    }

    class NamespaceNode : PathNode
    {
        private readonly List<LinkNode> links;

        public NamespaceNode(List<LinkNode> links, string text, int offset, List<TreeNode> elements) : base(text, offset, elements)
        {
            this.links = links;
        }

        public override Namespace Read(Namespace ns)
        {
            Namespace target = ns;
            foreach (LinkNode link in links)
            {
                // Every link gets the original ns as root, whatever the current target is.
                target = link.Apply(target, ns);
            }
            return target;
        }

        public override void Write(Namespace ns, Namespace value)
        {
            Namespace target = ns;
            // Walks every link but the last. links is never empty, because
            // make_and_execute_namespace_operation always adds the first link.
            for (int i = 0; i < links.Count - 1; i++)
            {
                AttributeNode attribute = links[i] as AttributeNode;
                ContainerNamespace container = target as ContainerNamespace;
                // A missing attribute on a ContainerNamespace is created as an empty container, so
                // writing a.b into an empty container makes a first. Lookups, and other kinds of
                // namespace, still throw when the step is missing.
                if (attribute != null && container != null && !container.namespaces.ContainsKey(attribute.name))
                {
                    container.WriteAttribute(attribute.name, new ContainerNamespace());
                }
                target = links[i].Apply(target, ns);
            }
            AttributeNode last = links[links.Count - 1] as AttributeNode;
            if (last == null)
            {
                // The last link must be an attribute; a path ending in a lookup or a method call
                // cannot be written.
                throw new RookOperationReadOnly(links[links.Count - 1].GetType());
            }
            target.WriteAttribute(last.name, value);
        }
    }

    class OperationNode : PathNode
    {
        private readonly PathNode left;
        private readonly string opt;
        private readonly PathNode right;

        /// <summary>
        /// The node starts at the left operand's offset. Its text is the source span covering both
        /// operands, which make_comp_exp relies on when it nests this node.
        /// </summary>
        public OperationNode(PathNode left, string opt, PathNode right, string text) : base(text, left.offset, new List<TreeNode> { left, right })
        {
            this.left = left;
            this.right = right;
            this.opt = opt;
        }

        public override Namespace Read(Namespace ns)
        {
            try
            {
                object a = PathOperators.Value(left.Read(ns), left);
                if (opt == "&&" || opt == "||")
                {
                    // The right side is read only when the left one does not decide the result.
                    if (PathOperators.Bool(a, opt, right.text) == (opt == "||"))
                    {
                        return new DotNetObjectNamespace(a);
                    }
                    // A true left side with ||, or a false one with &&, was returned above.
                    // Otherwise the result is the right side's bool, and a non-bool on either side
                    // throws.
                    return new DotNetObjectNamespace(PathOperators.Bool(PathOperators.Value(right.Read(ns), right), opt, left.text));
                }
                if (opt == "in")
                {
                    return new DotNetObjectNamespace(PathOperators.In(a, right.Read(ns), right));
                }
                return new DotNetObjectNamespace(PathOperators.Evaluate(opt, a, PathOperators.Value(right.Read(ns), right)));
            }
            catch (ToolException)
            {
                // A ToolException passes through as raised. Any other failure, such as an overflow
                // in checked arithmetic or a failed conversion, becomes
                // RookExceptionEvaluationFailed naming this expression.
                throw;
            }
            catch (Exception)
            {
                throw new RookExceptionEvaluationFailed(text.Trim());
            }
        }
    }

    /// <summary>
    /// Builds the nodes above from the grammar's matches. Operators arrive as a flat list and are
    /// grouped here by ArithmeticPathUtils.allLevels, tightest first, left to right in a level.
    /// </summary>
    class PathInterpreter : Actions
    {
        public TreeNode make_comp_exp(string input, int start, int end, List<TreeNode> elements)
        {
            // elements[1] holds one child per operator-and-operand pair. These are split into
            // parallel lists, so operands always has one more entry than opts.
            List<PathNode> operands = new List<PathNode> { (PathNode)elements[0] };
            List<string> opts = new List<string>();
            foreach (TreeNode pair in elements[1])
            {
                opts.Add(pair.get(Label.peg_opt_).text);
                operands.Add((PathNode)pair.get(Label.peg_atom));
            }
            foreach (string[] level in ArithmeticPathUtils.allLevels)
            {
                // After a merge i stays where it is, so the new node is checked against the next
                // operator of the same level; a - b - c becomes (a - b) - c. For a + b * c with *
                // in an earlier level than +, the first pass gives b * c and the next gives a + (b
                // * c).
                for (int i = 0; i < opts.Count;)
                {
                    if (Array.IndexOf(level, opts[i]) < 0)
                    {
                        i++;
                        continue;
                    }
                    int from = operands[i].offset;
                    // The span runs from the left operand's start to the right operand's end, so a
                    // merged node's text covers everything nested inside it.
                    int to = operands[i + 1].offset + operands[i + 1].text.Length;
                    operands[i] = new OperationNode(operands[i], Canonical(opts[i]), operands[i + 1], input.Substring(from, to - from));
                    operands.RemoveAt(i + 1);
                    opts.RemoveAt(i);
                }
            }
            return operands[0];
        }

        private static string Canonical(string opt)
        {
            string canonical;
            // The operator is looked up in ArithmeticPathUtils.ops as given, then upper-cased. A
            // spelling found in neither lookup is lower-cased, so differently cased spellings of a
            // word operator reach one form.
            if (ArithmeticPathUtils.ops.TryGetValue(opt, out canonical) || ArithmeticPathUtils.ops.TryGetValue(opt.ToUpperInvariant(), out canonical))
            {
                return canonical;
            }
            return opt.ToLowerInvariant();
        }

        public TreeNode make_attribute(string input, int start, int end, List<TreeNode> elements)
        {
            return new AttributeNode(input.Substring(start, end - start), input.Substring(start, end - start), start, elements);
        }

        public TreeNode make_attribute_operation(string input, int start, int end, List<TreeNode> elements)
        {
            return new AttributeNode(elements[1].text, input.Substring(start, end - start), start, elements);
        }

        public TreeNode make_lookup_operation(string input, int start, int end, List<TreeNode> elements)
        {
            // The key must be a literal; its parsed value, such as an int, a long or a string, is
            // kept as it is.
            return new LookupNode(((LiteralNode)elements[1]).value, input.Substring(start, end - start), start, elements);
        }

        public TreeNode make_function_operation(string input, int start, int end, List<TreeNode> elements)
        {
            // The method name joins the first two matches. elements[3] is the argument; as leaves
            // null when it is not a PathNode, and MethodNode treats null as no argument.
            return new MethodNode(elements[0].text + elements[1].text, elements[3] as PathNode, input.Substring(start, end - start), start, elements);
        }

        public TreeNode make_function_operation_access(string input, int start, int end, List<TreeNode> elements)
        {
            // Same as make_function_operation, with every index shifted by one for the leading
            // element.
            return new MethodNode(elements[1].text + elements[2].text, elements[4] as PathNode, input.Substring(start, end - start), start, elements);
        }

        public TreeNode make_and_execute_namespace_operation(string input, int start, int end, List<TreeNode> elements)
        {
            // The first link arrives alone in elements[1], and elements[2] holds any further links
            // in order.
            List<LinkNode> links = new List<LinkNode> { (LinkNode)elements[1] };
            foreach (TreeNode link in elements[2])
            {
                links.Add((LinkNode)link);
            }
            return new NamespaceNode(links, input.Substring(start, end - start), start, elements);
        }

        public TreeNode make_comp_exp_ex(string input, int start, int end, List<TreeNode> elements)
        {
            // Returns the inner expression itself, so a parenthesised group leaves no node of its
            // own; its text and offset are those of the contents.
            return elements[2];
        }

        public TreeNode make_string(string input, int start, int end, List<TreeNode> elements)
        {
            // The text between the quotes is taken as matched, with no unescaping here.
            return Literal(elements[2].text, input, start, end, elements);
        }

        public TreeNode make_apostrophe_string(string input, int start, int end, List<TreeNode> elements)
        {
            return Literal(elements[2].text, input, start, end, elements);
        }

        public TreeNode make_char(string input, int start, int end, List<TreeNode> elements)
        {
            return Literal(elements[2].text[0], input, start, end, elements);
        }

        public TreeNode make_number(string input, int start, int end, List<TreeNode> elements)
        {
            long number = long.Parse(elements[1].text + elements[2].text, CultureInfo.InvariantCulture);
            // Sign and digits parse as a long, then shrink to an int when they fit: "5" gives int
            // 5 and "3000000000" gives a long. A value outside the long range throws while
            // parsing.
            return Literal(number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number, input, start, end, elements);
        }

        public TreeNode make_float(string input, int start, int end, List<TreeNode> elements)
        {
            // Sign, integer part and fraction are rejoined with a dot and parsed in invariant
            // culture, so -1.5 reads the same under any locale.
            string number = elements[1].text + elements[2].text + "." + elements[4].text;
            return Literal(double.Parse(number, CultureInfo.InvariantCulture), input, start, end, elements);
        }

        public TreeNode make_bool(string input, int start, int end, List<TreeNode> elements)
        {
            return Literal(elements[1].text.ToLowerInvariant() == "true", input, start, end, elements);
        }

        public TreeNode make_null(string input, int start, int end, List<TreeNode> elements)
        {
            return Literal(null, input, start, end, elements);
        }

        public TreeNode make_infinity(string input, int start, int end, List<TreeNode> elements)
        {
            switch (elements[1].text)
            {
                case "Infinity":
                case "+Infinity":
                    return Literal(double.PositiveInfinity, input, start, end, elements);
                case "-Infinity":
                    return Literal(double.NegativeInfinity, input, start, end, elements);
                default:
                    throw new RookNotInfinity(elements[1].text);
            }
        }

        public TreeNode make_nan(string input, int start, int end, List<TreeNode> elements)
        {
            return Literal(double.NaN, input, start, end, elements);
        }

        /// <summary>
        /// undefined reads as null, as a missing value.
        /// </summary>
        public TreeNode make_undefined(string input, int start, int end, List<TreeNode> elements)
        {
            return Literal(null, input, start, end, elements);
        }

        public TreeNode make_opt(string input, int start, int end, List<TreeNode> elements)
        {
            // Keeps only the second element's text, which is the operator spelling that
            // make_comp_exp reads through Label.peg_opt_.
            return new TreeNode(elements[1].text, start, elements);
        }

        public TreeNode make_list(string input, int start, int end, List<TreeNode> elements)
        {
            List<PathNode> items = new List<PathNode>();
            // A null here gives an empty ListNode. Otherwise the first item is followed by those
            // in elements[3].elements[2].
            TreeNode first = elements[3].get(Label.peg_atom);
            if (first != null)
            {
                items.Add((PathNode)first);
                foreach (TreeNode further in elements[3].elements[2])
                {
                    items.Add((PathNode)further.get(Label.peg_atom));
                }
            }
            return new ListNode(items, input.Substring(start, end - start), start, elements);
        }

        private static TreeNode Literal(object value, string input, int start, int end, List<TreeNode> elements)
        {
            return new LiteralNode(value, input.Substring(start, end - start), start, elements);
        }
    }
}
