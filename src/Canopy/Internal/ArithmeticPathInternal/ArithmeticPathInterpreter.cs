/*
 * Defines the nodes of a parse tree. TreeNode holds the matched text, its start offset, its child
 * nodes and a map from Label to child. The numbered subclasses differ only in their constructors,
 * which file fixed child positions under labels so callers can fetch a part by name through get
 * instead of by index. Nodes enumerate their children in order. ParseError is an exception that
 * carries a message only.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Canopy.Internal.ArithmeticPathInternal
{
    /// <summary>
    /// Adds nothing beyond the message, so any position or expected-input detail must be written
    /// into the message text.
    /// </summary>
    public class ParseError : Exception
    {
        public ParseError(string message)
            : base(message)
        {
        }
    }

    internal class TreeNode1 : TreeNode
    {
        public TreeNode1(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            // Each numbered subclass reads fixed indexes from elements, so the list must be longer
            // than the highest index used; here it needs at least one entry, or the indexer throws
            // ArgumentOutOfRangeException.
            labelled[Label.peg_atom] = elements[0];
        }
    }

    internal class TreeNode2 : TreeNode
    {
        public TreeNode2(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            // Needs at least two elements: element 0 goes under peg_opt_ and element 1 under
            // peg_atom.
            labelled[Label.peg_opt_] = elements[0];
            labelled[Label.peg_atom] = elements[1];
        }
    }

    internal class TreeNode3 : TreeNode
    {
        public TreeNode3(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg_unicode_set] = elements[0];
        }
    }

    internal class TreeNode4 : TreeNode
    {
        public TreeNode4(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            // Only element 1 is labelled, so element 0 can be reached only through elements or by
            // enumerating the node.
            labelled[Label.peg_variable] = elements[1];
        }
    }

    internal class TreeNode5 : TreeNode
    {
        public TreeNode5(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg_unicode_set] = elements[0];
        }
    }

    internal class TreeNode6 : TreeNode
    {
        public TreeNode6(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg_unicode_set] = elements[1];
        }
    }

    internal class TreeNode7 : TreeNode
    {
        public TreeNode7(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            // Index 3 means the list must hold at least four children; children 0 to 2 stay
            // unlabelled.
            labelled[Label.peg___] = elements[3];
        }
    }

    internal class TreeNode8 : TreeNode
    {
        public TreeNode8(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            // Labels are filed by position, not in order, so peg___ at index 4 and
            // peg_comp_expression at index 2 need at least five elements.
            labelled[Label.peg___] = elements[4];
            labelled[Label.peg_comp_expression] = elements[2];
        }
    }

    internal class TreeNode9 : TreeNode
    {
        public TreeNode9(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[4];
        }
    }

    internal class TreeNode10 : TreeNode
    {
        public TreeNode10(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[4];
        }
    }

    internal class TreeNode11 : TreeNode
    {
        public TreeNode11(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            // The highest index used by any subclass, so this node needs at least seven children.
            labelled[Label.peg___] = elements[6];
        }
    }

    internal class TreeNode12 : TreeNode
    {
        public TreeNode12(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg_atom] = elements[0];
            labelled[Label.peg___] = elements[1];
        }
    }

    internal class TreeNode13 : TreeNode
    {
        public TreeNode13(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            // Labels are different keys, so the order of these two assignments does not change the
            // result.
            labelled[Label.peg___] = elements[3];
            labelled[Label.peg_atom] = elements[2];
        }
    }

    internal class TreeNode14 : TreeNode
    {
        public TreeNode14(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[4];
        }
    }

    internal class TreeNode15 : TreeNode
    {
        public TreeNode15(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[3];
        }
    }

    internal class TreeNode16 : TreeNode
    {
        public TreeNode16(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[5];
        }
    }

    internal class TreeNode17 : TreeNode
    {
        public TreeNode17(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            // TreeNode17 through TreeNode22 share this layout, with data at index 1 and peg___ at
            // index 2, so each needs at least three children.
            labelled[Label.peg___] = elements[2];
            labelled[Label.peg_data] = elements[1];
        }
    }

    internal class TreeNode18 : TreeNode
    {
        public TreeNode18(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[2];
            labelled[Label.peg_data] = elements[1];
        }
    }

    internal class TreeNode19 : TreeNode
    {
        public TreeNode19(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[2];
            labelled[Label.peg_data] = elements[1];
        }
    }

    internal class TreeNode20 : TreeNode
    {
        public TreeNode20(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[2];
            labelled[Label.peg_data] = elements[1];
        }
    }

    internal class TreeNode21 : TreeNode
    {
        public TreeNode21(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[2];
            labelled[Label.peg_data] = elements[1];
        }
    }

    internal class TreeNode22 : TreeNode
    {
        public TreeNode22(string text, int offset, List<TreeNode> elements)
            : base(text, offset, elements)
        {
            labelled[Label.peg___] = elements[2];
            labelled[Label.peg_data] = elements[1];
        }
    }

    /// <summary>
    /// The class of all nodes in the tree
    /// 
    /// Consists of a goodly selection of sugary properties, as well as IEnumerable so the node acts like a
    /// list of its own elements
    /// </summary>
    public class TreeNode : IEnumerable<TreeNode>
    {
        /// <summary>
        /// The substring this node matched; the parameterless constructor sets it to an empty
        /// string.
        /// </summary>
        public string text;
        /// <summary>
        /// Start position of text in the input; the parameterless constructor uses -1.
        /// </summary>
        public int offset;
        /// <summary>
        /// Child nodes in match order; enumeration and both iterators walk this list directly.
        /// </summary>
        public List<TreeNode> elements;
        /// <summary>
        /// Label-to-child map; assigning a label again replaces the earlier node, because the
        /// dictionary indexer overwrites.
        /// </summary>
        public Dictionary<Label, TreeNode> labelled;

        /// <summary>
        /// Constructor with defaults
        /// </summary>
        public TreeNode()
            : this("", -1, new List<TreeNode>(0))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TreeNode(string text, int offset, List<TreeNode> elements)
        {
            this.text = text;
            this.offset = offset;
            this.elements = elements;
            // Always starts empty. The base constructor runs before a subclass constructor body,
            // so subclasses can write labels into it straight away.
            this.labelled = new Dictionary<Label, TreeNode>();
        }

        // Support getting by label
        public TreeNode get(Label key)
        {
            TreeNode found;
            // TryGetValue leaves found null when the label is absent, so get returns null rather
            // than throwing; callers must check for it.
            labelled.TryGetValue(key, out found);
            return found;
        }

        // method below is used by optimized flattening methods
        public IEnumerator<TreeNode> iterator()
        {
            // Yields the same sequence as GetEnumerator. Changing elements while iterating makes
            // List throw InvalidOperationException on the next step.
            foreach (TreeNode element in elements)
                yield return element;
        }

        // IEnumerable (default iterator)
        public IEnumerator<TreeNode> GetEnumerator()
        {
            foreach (TreeNode element in elements)
                yield return element;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            // Forwards to the generic enumerator, so both the generic and the non-generic view
            // yield the same children.
            return GetEnumerator();
        }
    }
}
