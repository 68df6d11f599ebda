/*
 * Declares the callbacks the grammar calls to turn each matched rule into a node. PathInterpreter
 * implements them and returns PathNode and LinkNode subclasses, so the tree a parse yields can
 * already be evaluated against a namespace.
 */
using System.Collections.Generic;

namespace Canopy.Internal.ArithmeticPathInternal
{
    /// <summary>
    /// Called by the grammar for each non-terminal that matched, with the text between start and
    /// end and the rule's child nodes; whatever it returns becomes the rule's node.
    /// </summary>
    public interface Actions
    {
        /// <summary>
        /// PathInterpreter receives here the first operand followed by a flat sequence of operator
        /// and operand pairs, and works out operator precedence itself.
        /// </summary>
        TreeNode make_comp_exp(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_attribute(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_attribute_operation(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_lookup_operation(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_function_operation(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_function_operation_access(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_and_execute_namespace_operation(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_comp_exp_ex(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_string(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_apostrophe_string(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_char(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_number(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_float(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_bool(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_null(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_infinity(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_nan(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_undefined(string input, int start, int end, List<TreeNode> elements);
        /// <summary>
        /// PathInterpreter returns a bare TreeNode here, not a PathNode; make_comp_exp reads its
        /// text as the operator spelling.
        /// </summary>
        TreeNode make_opt(string input, int start, int end, List<TreeNode> elements);
        TreeNode make_list(string input, int start, int end, List<TreeNode> elements);
    }
}
