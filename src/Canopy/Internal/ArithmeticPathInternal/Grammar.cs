/*
 * Recognizes a small expression language by recursive descent with ordered choice and
 * backtracking. Each _read_ method matches one rule starting at the shared offset and returns a
 * node, or the shared FAILURE sentinel with offset put back where it started. Rules call one
 * another directly: atom picks among literals, lists, bracketed expressions and name paths, and
 * comp_expression chains atoms with operators. Every rule keeps its result per start offset in
 * cache, and matching rules pass their child nodes to actions to build the value that is returned.
 * failure and expected record the furthest offset where a literal or character test failed and
 * what was accepted there.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Canopy.Internal.ArithmeticPathInternal {

/// <summary>
/// Base class holding the parse state and one method per rule. input, inputSize and actions have to
/// be assigned before any rule runs, and a rule may change offset, failure, expected and cache.
/// </summary>
public abstract
class Grammar
{
	/// <summary>
	/// Upper bound for every lookahead test. A chunk is cut only when offset plus its length is at
	/// most inputSize, so this must equal input.Length; a larger value would let Substring read
	/// past the end of input.
	/// </summary>
	public int inputSize;
	/// <summary>
	/// Current read position shared by all rules. A rule moves it forward past what it matched, or
	/// leaves it at the rule's start offset when the rule fails.
	/// </summary>
	public int offset;
	/// <summary>
	/// Furthest offset at which any literal or character test has failed so far. It only grows, and
	/// expected describes the failures at exactly this offset.
	/// </summary>
	public int failure;
	public String input;
	/// <summary>
	/// Each entry pairs a rule tag with the text or character class that rule would have accepted
	/// at offset failure. The list is replaced with a new one whenever a failure happens further
	/// along.
	/// </summary>
	public List<String[]> expected;
	/// <summary>
	/// Results of earlier attempts, first by rule Label and then by start offset. Each record holds
	/// the node, or FAILURE, and the offset where that attempt ended. Entries are only correct for
	/// the input they were computed on.
	/// </summary>
	public Dictionary<Label, Dictionary<int, CacheRecord>> cache;
	/// <summary>
	/// Receives the parts of each matched non-terminal and returns the node stored as that rule's
	/// result. It starts null, and the first rule to match that calls into it would throw until it
	/// is set.
	/// </summary>
	public Actions actions;
	/// <summary>
	/// Starts with empty input and no progress. On empty input every rule that needs a character
	/// fails at offset 0, while __ still matches the empty span.
	/// </summary>
	public Grammar() {
		input = "";
		inputSize = 0;
		actions = null;
		offset = 0;
		cache = new Dictionary<Label, Dictionary<int, CacheRecord>>();
		failure = 0;
		expected = new List<String[]>();
	}

	/// <summary>
	/// Matches one atom followed by any number of (operator, atom) pairs. For "1 + 2", atom reads
	/// "1 " up to offset 2, then opt_ reads "+ " and atom reads "2", the repetition ends at the end
	/// of input, and the rule covers all five characters.
	/// </summary>
	public TreeNode _read_comp_expression() {
		TreeNode result = FAILURE;
		// The start offset is saved as the cache key because offset moves while the rule is
		// matched.
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		// TryGetValue leaves inner null when this rule has no table yet, so the table is created
		// on first use.
		cache.TryGetValue(Label.peg_comp_expression, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_comp_expression] = inner;
		}
		// A cache hit restores the stored node and end offset with no new work. For a stored
		// failure the end offset equals the start, so offset stays put.
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			// Restore point for the whole sequence. Any missing part puts offset back here.
			int leftoffset = offset;
			// Parts are inserted at an index equal to the current count, so they end up in match
			// order. Inserting at a higher index would throw.
			List<TreeNode> elements = new List<TreeNode>(2);
		// The leading atom is required. Without it the rule fails and no repetition is tried.
		TreeNode leftresult = FAILURE;leftresult = _read_atom();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
				// Start of the repetition, used for the span and text of the node that wraps all
				// the pairs.
				int repeat0offset = offset;
				List<TreeNode> repeat0results = new List<TreeNode>();
				TreeNode element0 = null;
				while (true) {
					{
				// Each pair starts here. If the operator matches but the operand does not, offset
				// returns here, so the dangling operator is left unread. For "1 +", opt_ reads "+"
				// but atom fails at the end, offset goes back to 2, and the rule ends after "1 ".
				int elementoffset = offset;
				List<TreeNode> elements1 = new List<TreeNode>(2);
		TreeNode leftresult2 = FAILURE;leftresult2 = _read_opt_();
		if (leftresult2!=FAILURE) {
			elements1.Insert(0, leftresult2);
			TreeNode rightresult1 = FAILURE;rightresult1 = _read_atom();
			if (rightresult1 != FAILURE) {
				elements1.Insert(1, rightresult1);
			} else {
				elements1 = null;
				offset = elementoffset;
			}
		} else {
			elements1 = null;
			offset = elementoffset;
		}
		if (elements1==null) {
			element0 = FAILURE;
		} else {
			// One TreeNode2 per pair, holding [operator, operand] and the text it spans.
			element0 = new TreeNode2(input.Substring(elementoffset, offset - elementoffset), elementoffset, elements1);
		}
					}
					// The loop always ends, because a successful opt_ reads at least one
					// character, so every pass moves offset forward.
					if (element0 == FAILURE) break;
					repeat0results.Add(element0);
				}
				// A count is never negative, so this zero-or-more repetition always builds a node.
				// With no pairs the node is empty, with a zero-length span.
				if (repeat0results.Count >= 0) {
					rightresult = new TreeNode(input.Substring(repeat0offset, offset - repeat0offset), repeat0offset, repeat0results);
				} else {
					rightresult = FAILURE;
				}
			}
			if (rightresult != FAILURE) {
				elements.Insert(1, rightresult);
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_comp_exp gets the input, the span bounds and the two parts [first atom,
				// repetition node]. Its return value becomes the rule's result and is cached.
				result = actions.make_comp_exp(input, leftoffset, offset, elements);
			}
			// Failures are cached as well, with the end offset equal to the start, so a later
			// attempt at the same offset fails at once.
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Ordered choice: each alternative is tried from the same start, and the first one that
	/// matches wins with no later comparison. The order decides how overlapping inputs are read.
	/// </summary>
	public TreeNode _read_atom() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_atom, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_atom] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			// Every alternative restarts from this offset after the one before it fails.
			int choice0offset = offset;
		// float_ is tried before number because number would stop at the dot. For "1.5", number
		// would read only "1" and leave ".5", while float_ reads it whole.
		result = _read_float_();
		if (result == FAILURE) {
			offset = choice0offset;
		result = _read_number();
		if (result == FAILURE) {
			offset = choice0offset;
		// Quoted forms start with a quote character, so they cannot clash with numbers or names.
		// Text starting with an apostrophe goes to apostrophe_string before chr sees it.
		result = _read_string();
		if (result == FAILURE) {
			offset = choice0offset;
		result = _read_apostrophe_string();
		if (result == FAILURE) {
			offset = choice0offset;
		// A list starts with "[" after optional whitespace, which no earlier alternative accepts.
		result = _read_list();
		if (result == FAILURE) {
			offset = choice0offset;
		result = _read_chr();
		if (result == FAILURE) {
			offset = choice0offset;
		// The keyword literals come before namespace, so "true", "null" or "NaN" become literals
		// and are not read as names, even though names accept the same letters.
		result = _read_boolean_();
		if (result == FAILURE) {
			offset = choice0offset;
		result = _read_null_();
		if (result == FAILURE) {
			offset = choice0offset;
		// For "-Infinity", float_ and number read "-" but find no digit, and both fail, so
		// infinity_ is what takes it.
		result = _read_infinity_();
		if (result == FAILURE) {
			offset = choice0offset;
		result = _read_nan_();
		if (result == FAILURE) {
			offset = choice0offset;
		result = _read_undefined_();
		if (result == FAILURE) {
			offset = choice0offset;
		// A bracketed expression starts with "(", which namespace cannot start with, so the two do
		// not compete.
		result = _read_comp_expression_ex();
		if (result == FAILURE) {
			offset = choice0offset;
		// namespace is the last alternative and takes the identifiers that no keyword literal
		// matched.
		result = _read_namespace();
		if (result == FAILURE) {
			// All alternatives failed. offset is back at the start and result stays FAILURE.
			offset = choice0offset;
		}}}}}}}}}}}}}
			// The chosen alternative, or the failure, is cached under the start offset.
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches one character allowed at the start of a name: an ASCII letter, underscore, dollar or
	/// at sign. It builds a leaf node and does not call actions.
	/// </summary>
	public TreeNode _read_unicode_set() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_unicode_set, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_unicode_set] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
		String chunk0 = null;
		int oldoffset = offset;
		// The bound check means that at the end of input chunk stays null and the test fails,
		// instead of Substring throwing.
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		// The pattern is anchored with \A and tested against a one-character chunk, so it checks
		// exactly the character at offset.
		if (chunk0 != null && REGEX_1.IsMatch(chunk0)) {
			result = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			result = FAILURE;
			// A failure further along than any before replaces the expected list. For example,
			// failures at offset 3 are dropped once a test fails at offset 5.
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			// An entry is added only at the furthest offset. Failures behind it add nothing, so
			// expected lists only what could have continued the longest partial match.
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::unicode_set","[a-zA-Z_$@]"});
		}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Like unicode_set, but also accepts digits. It is used for every name character after the
	/// first, so "a1" is a valid name and "1a" is not.
	/// </summary>
	public TreeNode _read_unicode_set_with_numbers() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_unicode_set_with_numbers, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_unicode_set_with_numbers] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && REGEX_2.IsMatch(chunk0)) {
			result = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			result = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::unicode_set_with_numbers","[a-zA-Z0-9_$@]"});
		}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches a name: one start character followed by any number of name characters.
	/// make_attribute gets [first character node, node for the rest]. For "x2_y" the rest node
	/// holds "2", "_" and "y".
	/// </summary>
	public TreeNode _read_variable() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_variable, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_variable] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(2);
		TreeNode leftresult = FAILURE;leftresult = _read_unicode_set();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
				int repeat0offset = offset;
				List<TreeNode> repeat0results = new List<TreeNode>();
				TreeNode element0 = null;
				while (true) {
		// The loop takes characters greedily and stops at the first one outside the class. It
		// never gives characters back, and the rule has no whitespace handling.
		element0 = _read_unicode_set_with_numbers();
		if (element0 == FAILURE) break;
					repeat0results.Add(element0);
				}
				if (repeat0results.Count >= 0) {
					rightresult = new TreeNode(input.Substring(repeat0offset, offset - repeat0offset), repeat0offset, repeat0results);
				} else {
					rightresult = FAILURE;
				}
			}
			if (rightresult != FAILURE) {
				elements.Insert(1, rightresult);
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				result = actions.make_attribute(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches "." directly followed by a name, and passes [dot node, name result] to
	/// make_attribute_operation. Neither part skips whitespace, so ". b" fails.
	/// </summary>
	public TreeNode _read_variable_access() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_variable_access, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_variable_access] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(2);
		TreeNode leftresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		// A single-character literal is compared with Equals on the one-character chunk.
		if (chunk0 != null && chunk0.Equals(".")) {
			leftresult = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			leftresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			// Literal entries keep their quotes in the expected text, which tells them apart from
			// character class entries such as "[0-9]".
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::variable_access","\".\""});
		}
		}
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			// A name is required after the dot. For "a." this rule fails, offset goes back to the
			// dot, and the repetition in namespace ends there.
			TreeNode rightresult = FAILURE;rightresult = _read_variable();
			if (rightresult != FAILURE) {
				elements.Insert(1, rightresult);
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				result = actions.make_attribute_operation(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches "[" key "]" and passes the three parts to make_lookup_operation. Key rules skip
	/// whitespace on both sides, so "[ 0 ]" works: chr, string and apostrophe_string each fail
	/// after their leading whitespace, and number reads " 0 ".
	/// </summary>
	public TreeNode _read_map_access() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_map_access, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_map_access] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(3);
		TreeNode leftresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && chunk0.Equals("[")) {
			leftresult = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			leftresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::map_access","\"[\""});
		}
		}
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
				// The key alternatives start from the same offset. chr is tried first, so "'a'"
				// becomes a character key, while "'ab'" fails chr at the "b" and is taken by
				// apostrophe_string.
				int choice0offset = offset;
		rightresult = _read_chr();
		if (rightresult == FAILURE) {
			offset = choice0offset;
		rightresult = _read_string();
		if (rightresult == FAILURE) {
			offset = choice0offset;
		rightresult = _read_apostrophe_string();
		if (rightresult == FAILURE) {
			offset = choice0offset;
		// number is the only numeric key. For "[1.5]", number reads "1" and then "]" is missing at
		// the dot, so the lookup fails. A bare name is not accepted as a key either.
		rightresult = _read_number();
		if (rightresult == FAILURE) {
			offset = choice0offset;
		}}}}
			}
			if (rightresult != FAILURE) {
				elements.Insert(1, rightresult);
		// The closing bracket has to follow the key's trailing whitespace straight away.
		TreeNode rightresult1 = FAILURE;
		{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && chunk0.Equals("]")) {
			rightresult1 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult1 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::map_access","\"]\""});
		}
		}
		// A missing "]" drops every part and sends offset back to before "[".
		if (rightresult1 != FAILURE) {
			elements.Insert(2, rightresult1);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_lookup_operation gets ["[", key, "]"] and the span they cover.
				result = actions.make_lookup_operation(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches a name, "(", at most one atom, and ")". There is no separator handling, so "f(1, 2)"
	/// fails at the comma where ")" is expected.
	/// </summary>
	public TreeNode _read_func_call() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_func_call, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_func_call] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(5);
		// The name is read inline, not through variable, so its first character and the rest are
		// parts 0 and 1.
		TreeNode leftresult = FAILURE;leftresult = _read_unicode_set();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
				int repeat0offset = offset;
				List<TreeNode> repeat0results = new List<TreeNode>();
				TreeNode element0 = null;
				while (true) {
		element0 = _read_unicode_set_with_numbers();
		if (element0 == FAILURE) break;
					repeat0results.Add(element0);
				}
				if (repeat0results.Count >= 0) {
					rightresult = new TreeNode(input.Substring(repeat0offset, offset - repeat0offset), repeat0offset, repeat0results);
				} else {
					rightresult = FAILURE;
				}
			}
			if (rightresult != FAILURE) {
				elements.Insert(1, rightresult);
		TreeNode rightresult1 = FAILURE;
		{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		// "(" has to come straight after the name, because the name reads no whitespace. "f (1)"
		// therefore fails here.
		if (chunk0 != null && chunk0.Equals("(")) {
			rightresult1 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult1 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::func_call","\"(\""});
		}
		}
		if (rightresult1 != FAILURE) {
			elements.Insert(2, rightresult1);
		TreeNode rightresult2 = FAILURE;
		// The argument is optional. This saves where it would start.
		int odd0offset = offset;
		rightresult2 = _read_atom();
		if (rightresult2 == FAILURE) {
			// If no atom matches, a zero-length node at odd0offset fills part 3 and offset is
			// restored. The optional part therefore always succeeds, and "f()" gets an empty
			// argument node.
			rightresult2 = new TreeNode(input.Substring(odd0offset, odd0offset - odd0offset), odd0offset, new List<TreeNode>());
			this.offset = odd0offset;
		}
		if (rightresult2 != FAILURE) {
			elements.Insert(3, rightresult2);
		{
		String chunk1 = null;
		int oldoffset3 = offset;
		int lastoffset3 = oldoffset3 + 1;
		if (lastoffset3 <= inputSize) {
			chunk1 = input.Substring(oldoffset3, lastoffset3 - oldoffset3);
		}
		// The closing parenthesis reuses rightresult2, after part 3 has already been inserted, so
		// the argument node is not lost.
		if (chunk1 != null && chunk1.Equals(")")) {
			rightresult2 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult2 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::func_call","\")\""});
		}
		}
		if (rightresult2 != FAILURE) {
			elements.Insert(4, rightresult2);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_function_operation gets five parts: [first name character, rest of name,
				// "(", argument or empty node, ")"].
				result = actions.make_function_operation(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches a method call after a dot: ".", a name, "(", at most one atom, ")". The six parts go
	/// to make_function_operation_access.
	/// </summary>
	public TreeNode _read_func_call_access() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_func_call_access, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_func_call_access] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(6);
		TreeNode leftresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && chunk0.Equals(".")) {
			leftresult = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			leftresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::func_call_access","\".\""});
		}
		}
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			// The name has to start right after the dot. A failure here resets offset to before
			// the dot, so namespace can try map_access and variable_access.
			TreeNode rightresult = FAILURE;rightresult = _read_unicode_set();
			if (rightresult!=FAILURE) {
				elements.Insert(1, rightresult);
				TreeNode rightresult1 = FAILURE;{
				int repeat0offset = offset;
				List<TreeNode> repeat0results = new List<TreeNode>();
				TreeNode element0 = null;
				while (true) {
		element0 = _read_unicode_set_with_numbers();
		if (element0 == FAILURE) break;
					repeat0results.Add(element0);
				}
				if (repeat0results.Count >= 0) {
					rightresult1 = new TreeNode(input.Substring(repeat0offset, offset - repeat0offset), repeat0offset, repeat0results);
				} else {
					rightresult1 = FAILURE;
				}
			}
			if (rightresult1 != FAILURE) {
				elements.Insert(2, rightresult1);
				TreeNode rightresult2 = FAILURE;
		{
		String chunk0 = null;
		int oldoffset4 = offset;
		int lastoffset4 = oldoffset4 + 1;
		if (lastoffset4 <= inputSize) {
			chunk0 = input.Substring(oldoffset4, lastoffset4 - oldoffset4);
		}
		if (chunk0 != null && chunk0.Equals("(")) {
			rightresult2 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult2 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::func_call_access","\"(\""});
		}
		}
		if (rightresult2 != FAILURE) {
			elements.Insert(3, rightresult2);
			TreeNode rightresult3 = FAILURE;
		int odd0offset3 = offset;
		// Same optional argument as in func_call. A missing atom gives a zero-length node and
		// leaves offset where it was.
		rightresult3 = _read_atom();
		if (rightresult3 == FAILURE) {
			rightresult3 = new TreeNode(input.Substring(odd0offset3, odd0offset3 - odd0offset3), odd0offset3, new List<TreeNode>());
			this.offset = odd0offset3;
		}
		if (rightresult3 != FAILURE) {
			elements.Insert(4, rightresult3);
			TreeNode rightresult4 = FAILURE;{
		String chunk1 = null;
		int oldoffset7 = offset;
		int lastoffset7 = oldoffset7 + 1;
		if (lastoffset7 <= inputSize) {
			chunk1 = input.Substring(oldoffset7, lastoffset7 - oldoffset7);
		}
		if (chunk1 != null && chunk1.Equals(")")) {
			rightresult4 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult4 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::func_call_access","\")\""});
		}
		}
		if (rightresult4 != FAILURE) {
			elements.Insert(5, rightresult4);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// The six parts are [".", first name character, rest of name, "(", argument or
				// empty node, ")"].
				result = actions.make_function_operation_access(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches a path: whitespace, a call or a name, any number of method calls, lookups or member
	/// accesses, then whitespace. For "a.b[0]" the head is the name "a", then variable_access reads
	/// ".b", map_access reads "[0]", and the loop ends at the end of input.
	/// </summary>
	public TreeNode _read_namespace() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_namespace, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_namespace] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(4);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
				int choice0offset = offset;
		// func_call is tried before variable because variable would stop at the name. For "f(1)",
		// variable would read "f" and leave "(1)" unread.
		rightresult = _read_func_call();
		if (rightresult == FAILURE) {
			offset = choice0offset;
		// A plain name is the fallback once func_call has failed and offset is back at
		// choice0offset.
		rightresult = _read_variable();
		if (rightresult == FAILURE) {
			offset = choice0offset;
		}}
			}
			if (rightresult != FAILURE) {
				elements.Insert(1, rightresult);
				TreeNode rightresult1 = FAILURE;{
				int repeat0offset = offset;
				List<TreeNode> repeat0results = new List<TreeNode>();
				TreeNode element0 = null;
				while (true) {
		{
				int choice1offset = offset;
		// func_call_access goes before variable_access for the same reason. For ".g(1)",
		// variable_access would take ".g" and the loop would then stop at "(".
		element0 = _read_func_call_access();
		if (element0 == FAILURE) {
			offset = choice1offset;
		// A lookup is tried next. It starts with "[" and cannot clash with the two dot forms.
		element0 = _read_map_access();
		if (element0 == FAILURE) {
			offset = choice1offset;
		element0 = _read_variable_access();
		if (element0 == FAILURE) {
			offset = choice1offset;
		}}}
		}
		// The loop ends at the first position where no access form matches. Every alternative
		// starts by reading "." or "[", so each pass moves forward.
		if (element0 == FAILURE) break;
					repeat0results.Add(element0);
				}
				if (repeat0results.Count >= 0) {
					rightresult1 = new TreeNode(input.Substring(repeat0offset, offset - repeat0offset), repeat0offset, repeat0results);
				} else {
					rightresult1 = FAILURE;
				}
			}
			if (rightresult1 != FAILURE) {
				elements.Insert(2, rightresult1);
		// Trailing whitespace is read here, so a following operator can start straight away.
		TreeNode rightresult2 = FAILURE;rightresult2 = _read___();
		if (rightresult2 != FAILURE) {
			elements.Insert(3, rightresult2);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// The action runs as soon as the path matches, before the rule that called
				// namespace knows whether it succeeds. Because the result is cached, it runs at
				// most once per start offset while this cache is in use.
				result = actions.make_and_execute_namespace_operation(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches a bracketed expression: whitespace, "(", a comp_expression, ")", whitespace. It is
	/// reached from atom, and "(" is read before comp_expression is called again. Offset therefore
	/// grows at every level, so "((1))" nests and the recursion ends.
	/// </summary>
	public TreeNode _read_comp_expression_ex() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_comp_expression_ex, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_comp_expression_ex] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(5);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && chunk0.Equals("(")) {
			rightresult = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::comp_expression_ex","\"(\""});
		}
		}
		if (rightresult!=FAILURE) {
			elements.Insert(1, rightresult);
			// The inner expression can contain any atoms and operators, including more bracketed
			// expressions.
			TreeNode rightresult1 = FAILURE;rightresult1 = _read_comp_expression();
			if (rightresult1!=FAILURE) {
				elements.Insert(2, rightresult1);
				TreeNode rightresult2 = FAILURE;
		{
		String chunk0 = null;
		int oldoffset3 = offset;
		int lastoffset3 = oldoffset3 + 1;
		if (lastoffset3 <= inputSize) {
			chunk0 = input.Substring(oldoffset3, lastoffset3 - oldoffset3);
		}
		// A missing ")" is recorded at the offset where the inner expression ended. For "(1" that
		// is offset 2, where expected also gathers every operator and whitespace test that failed
		// there.
		if (chunk0 != null && chunk0.Equals(")")) {
			rightresult2 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult2 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::comp_expression_ex","\")\""});
		}
		}
		if (rightresult2 != FAILURE) {
			elements.Insert(3, rightresult2);
		TreeNode rightresult3 = FAILURE;rightresult3 = _read___();
		if (rightresult3 != FAILURE) {
			elements.Insert(4, rightresult3);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_comp_exp_ex gets five parts: [whitespace, "(", inner expression, ")",
				// whitespace].
				result = actions.make_comp_exp_ex(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches a double-quoted string with whitespace on both sides. The body accepts space, "!"
	/// and "#" through "~", a printable ASCII range without the double quote. A backslash is an
	/// ordinary body character, and a tab or non-ASCII character makes the string fail.
	/// </summary>
	public TreeNode _read_string() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_string, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_string] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(5);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		// The opening quote is tested with a one-character class, not a literal compare. For a
		// single character the result is the same.
		if (chunk0 != null && REGEX_3.IsMatch(chunk0)) {
		rightresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		rightresult = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::string","[\\\"]"});
	}
		}
		if (rightresult!=FAILURE) {
			elements.Insert(1, rightresult);
			TreeNode rightresult1 = FAILURE;{
				int repeat0offset = offset;
				List<TreeNode> repeat0results = new List<TreeNode>();
				TreeNode element1 = null;
				while (true) {
		{
		String chunk1 = null;
		int oldoffset9 = offset;
		int lastoffset9 = oldoffset9 + 1;
		if (lastoffset9 <= inputSize) {
			chunk1 = input.Substring(oldoffset9, lastoffset9 - oldoffset9);
		}
		// The body loop stops at the first double quote, so the string ends at the first quote
		// after the opening one. An empty "" gives an empty body node.
		if (chunk1 != null && REGEX_4.IsMatch(chunk1)) {
		element1 = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		element1 = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::string","[ !#-~]"});
	}
		}
		if (element1 == FAILURE) break;
					repeat0results.Add(element1);
				}
				if (repeat0results.Count >= 0) {
					rightresult1 = new TreeNode(input.Substring(repeat0offset, offset - repeat0offset), repeat0offset, repeat0results);
				} else {
					rightresult1 = FAILURE;
				}
			}
			if (rightresult1 != FAILURE) {
				elements.Insert(2, rightresult1);
		TreeNode rightresult2 = FAILURE;{
		String chunk2 = null;
		int oldoffset10 = offset;
		int lastoffset10 = oldoffset10 + 1;
		if (lastoffset10 <= inputSize) {
			chunk2 = input.Substring(oldoffset10, lastoffset10 - oldoffset10);
		}
		// The closing quote is required. An unterminated "abc reaches the end of input, fails
		// here, and offset goes back to leftoffset.
		if (chunk2 != null && REGEX_5.IsMatch(chunk2)) {
		rightresult2 = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		rightresult2 = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::string","[\\\"]"});
	}
		}
		if (rightresult2 != FAILURE) {
			elements.Insert(3, rightresult2);
		TreeNode rightresult3 = FAILURE;rightresult3 = _read___();
		if (rightresult3 != FAILURE) {
			elements.Insert(4, rightresult3);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_string gets five parts: [whitespace, opening quote, body, closing quote,
				// whitespace].
				result = actions.make_string(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches a string in apostrophes with whitespace on both sides. Unlike string, the body takes
	/// any character except an apostrophe, including whitespace, control characters and non-ASCII
	/// text.
	/// </summary>
	public TreeNode _read_apostrophe_string() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_apostrophe_string, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_apostrophe_string] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(5);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && chunk0.Equals("'")) {
			rightresult = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::apostrophe_string","\"'\""});
		}
		}
		if (rightresult!=FAILURE) {
			elements.Insert(1, rightresult);
			TreeNode rightresult1 = FAILURE;{
				int repeat0offset = offset;
				List<TreeNode> repeat0results = new List<TreeNode>();
				TreeNode element1 = null;
				while (true) {
		{
		String chunk1 = null;
		int oldoffset9 = offset;
		int lastoffset9 = oldoffset9 + 1;
		if (lastoffset9 <= inputSize) {
			chunk1 = input.Substring(oldoffset9, lastoffset9 - oldoffset9);
		}
		// [^'] stops only at an apostrophe, so the first apostrophe after the opening one always
		// closes the string.
		if (chunk1 != null && REGEX_6.IsMatch(chunk1)) {
		element1 = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		element1 = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::apostrophe_string","[^']"});
	}
		}
		if (element1 == FAILURE) break;
					repeat0results.Add(element1);
				}
				if (repeat0results.Count >= 0) {
					rightresult1 = new TreeNode(input.Substring(repeat0offset, offset - repeat0offset), repeat0offset, repeat0results);
				} else {
					rightresult1 = FAILURE;
				}
			}
			if (rightresult1 != FAILURE) {
				elements.Insert(2, rightresult1);
		TreeNode rightresult2 = FAILURE;{
		String chunk2 = null;
		int oldoffset10 = offset;
		int lastoffset10 = oldoffset10 + 1;
		if (lastoffset10 <= inputSize) {
			chunk2 = input.Substring(oldoffset10, lastoffset10 - oldoffset10);
		}
		// The closing apostrophe is needed. Reaching the end of input without one makes the rule
		// fail.
		if (chunk2 != null && chunk2.Equals("'")) {
			rightresult2 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult2 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::apostrophe_string","\"'\""});
		}
		}
		if (rightresult2 != FAILURE) {
			elements.Insert(3, rightresult2);
		TreeNode rightresult3 = FAILURE;rightresult3 = _read___();
		if (rightresult3 != FAILURE) {
			elements.Insert(4, rightresult3);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_apostrophe_string gets [whitespace, opening apostrophe, body, closing
				// apostrophe, whitespace].
				result = actions.make_apostrophe_string(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches "[" with optional items separated by commas, then "]", with whitespace allowed
	/// around every token. For "[1, 2]" the first item is "1", one ", 2" element follows, and "]"
	/// closes the list.
	/// </summary>
	public TreeNode _read_list() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_list, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_list] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(7);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && chunk0.Equals("[")) {
			rightresult = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::list","\"[\""});
		}
		}
		if (rightresult!=FAILURE) {
			elements.Insert(1, rightresult);
			TreeNode rightresult1 = FAILURE;rightresult1 = _read___();
			if (rightresult1!=FAILURE) {
				elements.Insert(2, rightresult1);
				TreeNode rightresult2 = FAILURE;
				// The whole item sequence is optional. This saves where it starts, so an empty
				// list can fall back to it.
				int odd0offset = offset;
		{
				int leftoffset1 = offset;
				List<TreeNode> elements1 = new List<TreeNode>(3);
		// The first item has no comma before it. If it is missing, the optional branch below
		// handles "[]".
		TreeNode leftresult1 = FAILURE;leftresult1 = _read_atom();
		if (leftresult1!=FAILURE) {
			elements1.Insert(0, leftresult1);
			TreeNode rightresult3 = FAILURE;rightresult3 = _read___();
			if (rightresult3!=FAILURE) {
				elements1.Insert(1, rightresult3);
				TreeNode rightresult4 = FAILURE;{
				int repeat0offset = offset;
				List<TreeNode> repeat0results = new List<TreeNode>();
				TreeNode element0 = null;
				while (true) {
					{
				int elementoffset = offset;
				// Each further item is [",", whitespace, atom, whitespace]. A comma with no atom
				// after it rolls back to elementoffset.
				List<TreeNode> elements2 = new List<TreeNode>(4);
		TreeNode leftresult2 = FAILURE;{
		String chunk1 = null;
		int oldoffset6 = offset;
		int lastoffset6 = oldoffset6 + 1;
		if (lastoffset6 <= inputSize) {
			chunk1 = input.Substring(oldoffset6, lastoffset6 - oldoffset6);
		}
		if (chunk1 != null && chunk1.Equals(",")) {
			leftresult2 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			leftresult2 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::list","\",\""});
		}
		}
		if (leftresult2!=FAILURE) {
			elements2.Insert(0, leftresult2);
			TreeNode rightresult5 = FAILURE;rightresult5 = _read___();
			if (rightresult5!=FAILURE) {
				elements2.Insert(1, rightresult5);
				TreeNode rightresult6 = FAILURE;rightresult6 = _read_atom();
				if (rightresult6!=FAILURE) {
					elements2.Insert(2, rightresult6);
					TreeNode rightresult7 = FAILURE;rightresult7 = _read___();
					if (rightresult7 != FAILURE) {
						elements2.Insert(3, rightresult7);
					} else {
						elements2 = null;
						offset = elementoffset;
					}
				} else {
					elements2 = null;
					offset = elementoffset;
				}
			} else {
				elements2 = null;
				offset = elementoffset;
			}
		} else {
			elements2 = null;
			offset = elementoffset;
		}
		if (elements2==null) {
			element0 = FAILURE;
		} else {
			element0 = new TreeNode13(input.Substring(elementoffset, offset - elementoffset), elementoffset, elements2);
		}
					}
					// The loop ends at the first element that is missing or incomplete. For "[1,]"
					// the element ",]" fails, offset goes back to the comma, and "]" is then
					// missing there, so the list fails.
					if (element0 == FAILURE) break;
					repeat0results.Add(element0);
				}
				if (repeat0results.Count >= 0) {
					rightresult4 = new TreeNode(input.Substring(repeat0offset, offset - repeat0offset), repeat0offset, repeat0results);
				} else {
					rightresult4 = FAILURE;
				}
			}
			if (rightresult4 != FAILURE) {
				elements1.Insert(2, rightresult4);
			} else {
				elements1 = null;
				offset = leftoffset1;
			}
			} else {
				elements1 = null;
				offset = leftoffset1;
			}
		} else {
			elements1 = null;
			offset = leftoffset1;
		}
		if (elements1==null) {
			rightresult2 = FAILURE;
		} else {
			// The item sequence is wrapped as a TreeNode12 holding [first atom, whitespace,
			// repetition of TreeNode13 elements].
			rightresult2 = new TreeNode12(input.Substring(leftoffset1, offset - leftoffset1), leftoffset1, elements1);
		}
		}
		if (rightresult2 == FAILURE) {
			// With no first item, a zero-length node stands for the sequence and offset is
			// restored, so "[]" and "[ ]" parse.
			rightresult2 = new TreeNode(input.Substring(odd0offset, odd0offset - odd0offset), odd0offset, new List<TreeNode>());
			this.offset = odd0offset;
		}
		if (rightresult2 != FAILURE) {
			elements.Insert(3, rightresult2);
			TreeNode rightresult8 = FAILURE;rightresult8 = _read___();
			if (rightresult8 != FAILURE) {
				elements.Insert(4, rightresult8);
				TreeNode rightresult9 = FAILURE;
		{
		String chunk3 = null;
		int oldoffset17 = offset;
		int lastoffset17 = oldoffset17 + 1;
		if (lastoffset17 <= inputSize) {
			chunk3 = input.Substring(oldoffset17, lastoffset17 - oldoffset17);
		}
		// The closing bracket has to follow the whitespace read after the items.
		if (chunk3 != null && chunk3.Equals("]")) {
			rightresult9 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult9 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::list","\"]\""});
		}
		}
		if (rightresult9 != FAILURE) {
			elements.Insert(5, rightresult9);
		TreeNode rightresult10 = FAILURE;rightresult10 = _read___();
		if (rightresult10 != FAILURE) {
			elements.Insert(6, rightresult10);
		} else {
			elements = null;
			offset = leftoffset;
		}
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_list gets seven parts: [whitespace, "[", whitespace, items or empty node,
				// whitespace, "]", whitespace].
				result = actions.make_list(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches exactly one character in apostrophes, with whitespace around it. The middle
	/// character may be any printable ASCII character except the double quote, the apostrophe
	/// included. "'ab'" fails because the third character is not an apostrophe.
	/// </summary>
	public TreeNode _read_chr() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_chr, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_chr] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(5);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && REGEX_7.IsMatch(chunk0)) {
		rightresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		rightresult = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::chr","[']"});
	}
		}
		if (rightresult!=FAILURE) {
			elements.Insert(1, rightresult);
			TreeNode rightresult1 = FAILURE;{
		String chunk1 = null;
		int oldoffset3 = offset;
		int lastoffset3 = oldoffset3 + 1;
		if (lastoffset3 <= inputSize) {
			chunk1 = input.Substring(oldoffset3, lastoffset3 - oldoffset3);
		}
		// The middle character class leaves out the double quote and everything outside printable
		// ASCII, so a tab or a non-ASCII letter fails here.
		if (chunk1 != null && REGEX_8.IsMatch(chunk1)) {
		rightresult1 = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		rightresult1 = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::chr","[ !#-~]"});
	}
		}
		if (rightresult1!=FAILURE) {
			elements.Insert(2, rightresult1);
			TreeNode rightresult2 = FAILURE;{
		String chunk2 = null;
		int oldoffset15 = offset;
		int lastoffset15 = oldoffset15 + 1;
		if (lastoffset15 <= inputSize) {
			chunk2 = input.Substring(oldoffset15, lastoffset15 - oldoffset15);
		}
		if (chunk2 != null && REGEX_9.IsMatch(chunk2)) {
		rightresult2 = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		rightresult2 = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::chr","[']"});
	}
		}
		if (rightresult2 != FAILURE) {
			elements.Insert(3, rightresult2);
		TreeNode rightresult3 = FAILURE;rightresult3 = _read___();
		if (rightresult3 != FAILURE) {
			elements.Insert(4, rightresult3);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_char gets [whitespace, apostrophe, character, apostrophe, whitespace].
				result = actions.make_char(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches an integer: whitespace, an optional "-", one or more digits, whitespace. For "-42 "
	/// the parts are "", "-", "42" and " ".
	/// </summary>
	public TreeNode _read_number() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_number, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_number] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(4);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
			int odd0offset = offset;
		{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		// The sign has to touch the digits, since nothing skips whitespace between them. "- 4" is
		// not a number here, though comp_expression can still read "-" as an operator.
		if (chunk0 != null && chunk0.Equals("-")) {
			rightresult = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::number","\"-\""});
		}
		}
		if (rightresult == FAILURE) {
		// With no sign, a zero-length node keeps part 1 in place and offset stays before the
		// digits.
		rightresult = new TreeNode(input.Substring(odd0offset, odd0offset - odd0offset), odd0offset, new List<TreeNode>());
		this.offset = odd0offset;
	}
			}
			if (rightresult!=FAILURE) {
				elements.Insert(1, rightresult);
				TreeNode rightresult1 = FAILURE;{
				int repeat1offset = offset;
				List<TreeNode> repeat1results = new List<TreeNode>();
				TreeNode element1 = null;
				while (true) {
		{
		String chunk1 = null;
		int oldoffset5 = offset;
		int lastoffset5 = oldoffset5 + 1;
		if (lastoffset5 <= inputSize) {
			chunk1 = input.Substring(oldoffset5, lastoffset5 - oldoffset5);
		}
		if (chunk1 != null && REGEX_10.IsMatch(chunk1)) {
		element1 = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		element1 = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::number","[0-9]"});
	}
		}
		if (element1 == FAILURE) break;
					repeat1results.Add(element1);
				}
				// At least one digit is required. A lone "-" fails the rule and offset goes back
				// to leftoffset.
				if (repeat1results.Count >= 1) {
					rightresult1 = new TreeNode(input.Substring(repeat1offset, offset - repeat1offset), repeat1offset, repeat1results);
				} else {
					rightresult1 = FAILURE;
				}
			}
			if (rightresult1 != FAILURE) {
				elements.Insert(2, rightresult1);
		TreeNode rightresult2 = FAILURE;rightresult2 = _read___();
		if (rightresult2 != FAILURE) {
			elements.Insert(3, rightresult2);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_number gets [whitespace, sign or empty node, digits, whitespace].
				result = actions.make_number(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches a decimal with digits on both sides of a dot, an optional leading "-", and
	/// whitespace around it. "3.14" matches, while "3." and ".5" do not; atom then gives "3." to
	/// number, which reads "3".
	/// </summary>
	public TreeNode _read_float_() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_float_, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_float_] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(6);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
			int odd0offset = offset;
		{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && chunk0.Equals("-")) {
			rightresult = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::float_","\"-\""});
		}
		}
		if (rightresult == FAILURE) {
		rightresult = new TreeNode(input.Substring(odd0offset, odd0offset - odd0offset), odd0offset, new List<TreeNode>());
		this.offset = odd0offset;
	}
			}
			if (rightresult!=FAILURE) {
				elements.Insert(1, rightresult);
				TreeNode rightresult1 = FAILURE;{
				int repeat1offset = offset;
				List<TreeNode> repeat1results = new List<TreeNode>();
				TreeNode element1 = null;
				while (true) {
		{
		String chunk1 = null;
		int oldoffset5 = offset;
		int lastoffset5 = oldoffset5 + 1;
		if (lastoffset5 <= inputSize) {
			chunk1 = input.Substring(oldoffset5, lastoffset5 - oldoffset5);
		}
		if (chunk1 != null && REGEX_11.IsMatch(chunk1)) {
		element1 = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		element1 = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::float_","[0-9]"});
	}
		}
		if (element1 == FAILURE) break;
					repeat1results.Add(element1);
				}
				if (repeat1results.Count >= 1) {
					rightresult1 = new TreeNode(input.Substring(repeat1offset, offset - repeat1offset), repeat1offset, repeat1results);
				} else {
					rightresult1 = FAILURE;
				}
			}
			if (rightresult1!=FAILURE) {
				elements.Insert(2, rightresult1);
				TreeNode rightresult2 = FAILURE;{
		String chunk2 = null;
		int oldoffset9 = offset;
		int lastoffset9 = oldoffset9 + 1;
		if (lastoffset9 <= inputSize) {
			chunk2 = input.Substring(oldoffset9, lastoffset9 - oldoffset9);
		}
		// The dot is required, so a plain integer fails here and atom moves on to number.
		if (chunk2 != null && chunk2.Equals(".")) {
			rightresult2 = new TreeNode(input.Substring(this.offset, this.offset + 1 - this.offset), this.offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult2 = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::float_","\".\""});
		}
		}
		if (rightresult2!=FAILURE) {
			elements.Insert(3, rightresult2);
			TreeNode rightresult3 = FAILURE;{
				int repeat1offset2 = offset;
				List<TreeNode> repeat1results2 = new List<TreeNode>();
				TreeNode element2 = null;
				while (true) {
		{
		String chunk3 = null;
		int oldoffset11 = offset;
		int lastoffset11 = oldoffset11 + 1;
		if (lastoffset11 <= inputSize) {
			chunk3 = input.Substring(oldoffset11, lastoffset11 - oldoffset11);
		}
		if (chunk3 != null && REGEX_12.IsMatch(chunk3)) {
		element2 = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		element2 = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::float_","[0-9]"});
	}
		}
		if (element2 == FAILURE) break;
					repeat1results2.Add(element2);
				}
				// At least one fraction digit is required.
				if (repeat1results2.Count >= 1) {
					rightresult3 = new TreeNode(input.Substring(repeat1offset2, offset - repeat1offset2), repeat1offset2, repeat1results2);
				} else {
					rightresult3 = FAILURE;
				}
			}
			if (rightresult3 != FAILURE) {
				elements.Insert(4, rightresult3);
		TreeNode rightresult4 = FAILURE;rightresult4 = _read___();
		if (rightresult4 != FAILURE) {
			elements.Insert(5, rightresult4);
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_float gets six parts: [whitespace, sign or empty node, integer digits, ".",
				// fraction digits, whitespace].
				result = actions.make_float(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches one of four fixed spellings of a boolean, with whitespace around it. Other casings
	/// such as "TRUE" fail, and atom eventually reads them as a name.
	/// </summary>
	public TreeNode _read_boolean_() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_boolean_, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_boolean_] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(3);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
				int choice0offset = offset;
				String chunk0 = null;
				int oldoffset = offset;
				// Four characters must remain before Substring is called. "tru" at the end of
				// input fails the test without an out-of-range cut.
				int lastoffset = oldoffset + 4;
				if (lastoffset <= inputSize) {
					chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
				}
				if (chunk0 != null && chunk0.Equals("True")) {
					rightresult = new TreeNode(input.Substring(offset, offset + 4 - offset), offset, new List<TreeNode>());
					this.offset += 4;
				} else {
					rightresult = FAILURE;
					if (this.offset > this.failure) {
						this.failure = this.offset;
						this.expected = new List<String[]>();
					}
					if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::boolean_","\"True\""});
				}
		// Every spelling is tested from the same start, and each failure is recorded at that
		// start.
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk1 = null;
		int oldoffset5 = offset;
		int lastoffset5 = oldoffset5 + 4;
		if (lastoffset5 <= inputSize) {
			chunk1 = input.Substring(oldoffset5, lastoffset5 - oldoffset5);
		}
		if (chunk1 != null && chunk1.Equals("true")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 4 - offset), offset, new List<TreeNode>());
			this.offset += 4;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::boolean_","\"true\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk2 = null;
		int oldoffset9 = offset;
		int lastoffset9 = oldoffset9 + 5;
		if (lastoffset9 <= inputSize) {
			chunk2 = input.Substring(oldoffset9, lastoffset9 - oldoffset9);
		}
		if (chunk2 != null && chunk2.Equals("False")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 5 - offset), offset, new List<TreeNode>());
			this.offset += 5;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::boolean_","\"False\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk3 = null;
		int oldoffset13 = offset;
		int lastoffset13 = oldoffset13 + 5;
		if (lastoffset13 <= inputSize) {
			chunk3 = input.Substring(oldoffset13, lastoffset13 - oldoffset13);
		}
		if (chunk3 != null && chunk3.Equals("false")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 5 - offset), offset, new List<TreeNode>());
			this.offset += 5;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::boolean_","\"false\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
		}}}}
			}
			if (rightresult!=FAILURE) {
				elements.Insert(1, rightresult);
				TreeNode rightresult1 = FAILURE;rightresult1 = _read___();
				if (rightresult1 != FAILURE) {
					elements.Insert(2, rightresult1);
				} else {
					elements = null;
					offset = leftoffset;
				}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_bool gets [whitespace, matched word, whitespace].
				result = actions.make_bool(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches "None", "nil" or "null", with whitespace around it. The alternatives have different
	/// lengths, and each checks its own length against inputSize.
	/// </summary>
	public TreeNode _read_null_() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_null_, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_null_] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(3);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
				int choice0offset = offset;
				String chunk0 = null;
				int oldoffset = offset;
				int lastoffset = oldoffset + 4;
				if (lastoffset <= inputSize) {
					chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
				}
				if (chunk0 != null && chunk0.Equals("None")) {
					rightresult = new TreeNode(input.Substring(offset, offset + 4 - offset), offset, new List<TreeNode>());
					this.offset += 4;
				} else {
					rightresult = FAILURE;
					if (this.offset > this.failure) {
						this.failure = this.offset;
						this.expected = new List<String[]>();
					}
					if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::null_","\"None\""});
				}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk1 = null;
		int oldoffset5 = offset;
		int lastoffset5 = oldoffset5 + 3;
		if (lastoffset5 <= inputSize) {
			chunk1 = input.Substring(oldoffset5, lastoffset5 - oldoffset5);
		}
		if (chunk1 != null && chunk1.Equals("nil")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 3 - offset), offset, new List<TreeNode>());
			this.offset += 3;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::null_","\"nil\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk2 = null;
		int oldoffset9 = offset;
		int lastoffset9 = oldoffset9 + 4;
		if (lastoffset9 <= inputSize) {
			chunk2 = input.Substring(oldoffset9, lastoffset9 - oldoffset9);
		}
		if (chunk2 != null && chunk2.Equals("null")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 4 - offset), offset, new List<TreeNode>());
			this.offset += 4;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::null_","\"null\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
		}}}
			}
			if (rightresult!=FAILURE) {
				elements.Insert(1, rightresult);
				TreeNode rightresult1 = FAILURE;rightresult1 = _read___();
				if (rightresult1 != FAILURE) {
					elements.Insert(2, rightresult1);
				} else {
					elements = null;
					offset = leftoffset;
				}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_null gets [whitespace, matched word, whitespace].
				result = actions.make_null(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches an infinity word with no sign, a "+" or a "-". The signed forms are nine characters
	/// long, so each needs nine characters left in input.
	/// </summary>
	public TreeNode _read_infinity_() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_infinity_, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_infinity_] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(3);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
				int choice0offset = offset;
				String chunk0 = null;
				int oldoffset = offset;
				int lastoffset = oldoffset + 8;
				if (lastoffset <= inputSize) {
					chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
				}
				if (chunk0 != null && chunk0.Equals("Infinity")) {
					rightresult = new TreeNode(input.Substring(offset, offset + 8 - offset), offset, new List<TreeNode>());
					this.offset += 8;
				} else {
					rightresult = FAILURE;
					if (this.offset > this.failure) {
						this.failure = this.offset;
						this.expected = new List<String[]>();
					}
					if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::infinity_","\"Infinity\""});
				}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk1 = null;
		int oldoffset5 = offset;
		int lastoffset5 = oldoffset5 + 9;
		if (lastoffset5 <= inputSize) {
			chunk1 = input.Substring(oldoffset5, lastoffset5 - oldoffset5);
		}
		if (chunk1 != null && chunk1.Equals("+Infinity")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 9 - offset), offset, new List<TreeNode>());
			this.offset += 9;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::infinity_","\"+Infinity\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk2 = null;
		int oldoffset9 = offset;
		int lastoffset9 = oldoffset9 + 9;
		if (lastoffset9 <= inputSize) {
			chunk2 = input.Substring(oldoffset9, lastoffset9 - oldoffset9);
		}
		if (chunk2 != null && chunk2.Equals("-Infinity")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 9 - offset), offset, new List<TreeNode>());
			this.offset += 9;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::infinity_","\"-Infinity\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
		}}}
			}
			if (rightresult!=FAILURE) {
				elements.Insert(1, rightresult);
				TreeNode rightresult1 = FAILURE;rightresult1 = _read___();
				if (rightresult1 != FAILURE) {
					elements.Insert(2, rightresult1);
				} else {
					elements = null;
					offset = leftoffset;
				}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_infinity gets [whitespace, matched word, whitespace]. The sign stays part
				// of the matched word text.
				result = actions.make_infinity(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches the three-character word "NaN" with whitespace around it. Other casings fail.
	/// </summary>
	public TreeNode _read_nan_() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_nan_, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_nan_] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(3);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 3;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && chunk0.Equals("NaN")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 3 - offset), offset, new List<TreeNode>());
			this.offset += 3;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::nan_","\"NaN\""});
		}
		}
		if (rightresult!=FAILURE) {
			elements.Insert(1, rightresult);
			TreeNode rightresult1 = FAILURE;rightresult1 = _read___();
			if (rightresult1 != FAILURE) {
				elements.Insert(2, rightresult1);
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				result = actions.make_nan(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches the nine-character word "undefined" with whitespace around it.
	/// </summary>
	public TreeNode _read_undefined_() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_undefined_, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_undefined_] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(3);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 9;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		if (chunk0 != null && chunk0.Equals("undefined")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 9 - offset), offset, new List<TreeNode>());
			this.offset += 9;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::undefined_","\"undefined\""});
		}
		}
		if (rightresult!=FAILURE) {
			elements.Insert(1, rightresult);
			TreeNode rightresult1 = FAILURE;rightresult1 = _read___();
			if (rightresult1 != FAILURE) {
				elements.Insert(2, rightresult1);
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				result = actions.make_undefined(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches one operator token with whitespace around it. The first listed token that matches
	/// wins, so a longer token has to come before any shorter token it starts with.
	/// </summary>
	public TreeNode _read_opt_() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg_opt_, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg_opt_] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>(3);
		TreeNode leftresult = FAILURE;leftresult = _read___();
		if (leftresult!=FAILURE) {
			elements.Insert(0, leftresult);
			TreeNode rightresult = FAILURE;{
				int choice0offset = offset;
				String chunk0 = null;
				int oldoffset = offset;
				int lastoffset = oldoffset + 1;
				if (lastoffset <= inputSize) {
					chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
				}
				// The four arithmetic symbols are one character each, and none begins a longer
				// token in the list.
				if (chunk0 != null && chunk0.Equals("+")) {
					rightresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
					this.offset++;
				} else {
					rightresult = FAILURE;
					if (this.offset > this.failure) {
						this.failure = this.offset;
						this.expected = new List<String[]>();
					}
					if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"+\""});
				}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk1 = null;
		int oldoffset6 = offset;
		int lastoffset6 = oldoffset6 + 1;
		if (lastoffset6 <= inputSize) {
			chunk1 = input.Substring(oldoffset6, lastoffset6 - oldoffset6);
		}
		if (chunk1 != null && chunk1.Equals("-")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"-\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk2 = null;
		int oldoffset12 = offset;
		int lastoffset12 = oldoffset12 + 1;
		if (lastoffset12 <= inputSize) {
			chunk2 = input.Substring(oldoffset12, lastoffset12 - oldoffset12);
		}
		if (chunk2 != null && chunk2.Equals("*")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"*\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk3 = null;
		int oldoffset18 = offset;
		int lastoffset18 = oldoffset18 + 1;
		if (lastoffset18 <= inputSize) {
			chunk3 = input.Substring(oldoffset18, lastoffset18 - oldoffset18);
		}
		if (chunk3 != null && chunk3.Equals("/")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"/\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk4 = null;
		int oldoffset24 = offset;
		int lastoffset24 = oldoffset24 + 2;
		if (lastoffset24 <= inputSize) {
			chunk4 = input.Substring(oldoffset24, lastoffset24 - oldoffset24);
		}
		// "<=" and ">=" are tested before "<" and ">". Otherwise "<=" would match as "<" and leave
		// "=" in front of the next atom, which would then fail.
		if (chunk4 != null && chunk4.Equals("<=")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"<=\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk5 = null;
		int oldoffset30 = offset;
		int lastoffset30 = oldoffset30 + 2;
		if (lastoffset30 <= inputSize) {
			chunk5 = input.Substring(oldoffset30, lastoffset30 - oldoffset30);
		}
		if (chunk5 != null && chunk5.Equals(">=")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\">=\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk6 = null;
		int oldoffset36 = offset;
		int lastoffset36 = oldoffset36 + 2;
		if (lastoffset36 <= inputSize) {
			chunk6 = input.Substring(oldoffset36, lastoffset36 - oldoffset36);
		}
		// "!=" is two characters. A lone "!" is not an operator.
		if (chunk6 != null && chunk6.Equals("!=")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"!=\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk7 = null;
		int oldoffset42 = offset;
		int lastoffset42 = oldoffset42 + 2;
		if (lastoffset42 <= inputSize) {
			chunk7 = input.Substring(oldoffset42, lastoffset42 - oldoffset42);
		}
		// "==" comes before "=" for the same reason, so "a == b" does not stop after one "=".
		if (chunk7 != null && chunk7.Equals("==")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"==\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk8 = null;
		int oldoffset48 = offset;
		int lastoffset48 = oldoffset48 + 1;
		if (lastoffset48 <= inputSize) {
			chunk8 = input.Substring(oldoffset48, lastoffset48 - oldoffset48);
		}
		// A single "=" is accepted as an operator of its own.
		if (chunk8 != null && chunk8.Equals("=")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"=\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk9 = null;
		int oldoffset54 = offset;
		int lastoffset54 = oldoffset54 + 1;
		if (lastoffset54 <= inputSize) {
			chunk9 = input.Substring(oldoffset54, lastoffset54 - oldoffset54);
		}
		if (chunk9 != null && chunk9.Equals(">")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\">\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk10 = null;
		int oldoffset60 = offset;
		int lastoffset60 = oldoffset60 + 1;
		if (lastoffset60 <= inputSize) {
			chunk10 = input.Substring(oldoffset60, lastoffset60 - oldoffset60);
		}
		if (chunk10 != null && chunk10.Equals("<")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
			this.offset++;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"<\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk11 = null;
		int oldoffset66 = offset;
		int lastoffset66 = oldoffset66 + 2;
		if (lastoffset66 <= inputSize) {
			chunk11 = input.Substring(oldoffset66, lastoffset66 - oldoffset66);
		}
		// The word comparisons are listed in both all-upper and all-lower case. Mixed case such as
		// "Lt" matches none of them.
		if (chunk11 != null && chunk11.Equals("LT")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"LT\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk12 = null;
		int oldoffset72 = offset;
		int lastoffset72 = oldoffset72 + 2;
		if (lastoffset72 <= inputSize) {
			chunk12 = input.Substring(oldoffset72, lastoffset72 - oldoffset72);
		}
		if (chunk12 != null && chunk12.Equals("GT")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"GT\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk13 = null;
		int oldoffset78 = offset;
		int lastoffset78 = oldoffset78 + 2;
		if (lastoffset78 <= inputSize) {
			chunk13 = input.Substring(oldoffset78, lastoffset78 - oldoffset78);
		}
		if (chunk13 != null && chunk13.Equals("LE")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"LE\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk14 = null;
		int oldoffset84 = offset;
		int lastoffset84 = oldoffset84 + 2;
		if (lastoffset84 <= inputSize) {
			chunk14 = input.Substring(oldoffset84, lastoffset84 - oldoffset84);
		}
		if (chunk14 != null && chunk14.Equals("GE")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"GE\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk15 = null;
		int oldoffset90 = offset;
		int lastoffset90 = oldoffset90 + 2;
		if (lastoffset90 <= inputSize) {
			chunk15 = input.Substring(oldoffset90, lastoffset90 - oldoffset90);
		}
		if (chunk15 != null && chunk15.Equals("EQ")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"EQ\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk16 = null;
		int oldoffset96 = offset;
		int lastoffset96 = oldoffset96 + 2;
		if (lastoffset96 <= inputSize) {
			chunk16 = input.Substring(oldoffset96, lastoffset96 - oldoffset96);
		}
		if (chunk16 != null && chunk16.Equals("NE")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"NE\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk17 = null;
		int oldoffset102 = offset;
		int lastoffset102 = oldoffset102 + 2;
		if (lastoffset102 <= inputSize) {
			chunk17 = input.Substring(oldoffset102, lastoffset102 - oldoffset102);
		}
		if (chunk17 != null && chunk17.Equals("lt")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"lt\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk18 = null;
		int oldoffset108 = offset;
		int lastoffset108 = oldoffset108 + 2;
		if (lastoffset108 <= inputSize) {
			chunk18 = input.Substring(oldoffset108, lastoffset108 - oldoffset108);
		}
		if (chunk18 != null && chunk18.Equals("gt")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"gt\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk19 = null;
		int oldoffset114 = offset;
		int lastoffset114 = oldoffset114 + 2;
		if (lastoffset114 <= inputSize) {
			chunk19 = input.Substring(oldoffset114, lastoffset114 - oldoffset114);
		}
		if (chunk19 != null && chunk19.Equals("le")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"le\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk20 = null;
		int oldoffset120 = offset;
		int lastoffset120 = oldoffset120 + 2;
		if (lastoffset120 <= inputSize) {
			chunk20 = input.Substring(oldoffset120, lastoffset120 - oldoffset120);
		}
		if (chunk20 != null && chunk20.Equals("ge")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"ge\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk21 = null;
		int oldoffset126 = offset;
		int lastoffset126 = oldoffset126 + 2;
		if (lastoffset126 <= inputSize) {
			chunk21 = input.Substring(oldoffset126, lastoffset126 - oldoffset126);
		}
		if (chunk21 != null && chunk21.Equals("eq")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"eq\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk22 = null;
		int oldoffset132 = offset;
		int lastoffset132 = oldoffset132 + 2;
		if (lastoffset132 <= inputSize) {
			chunk22 = input.Substring(oldoffset132, lastoffset132 - oldoffset132);
		}
		if (chunk22 != null && chunk22.Equals("ne")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"ne\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk23 = null;
		int oldoffset138 = offset;
		int lastoffset138 = oldoffset138 + 2;
		if (lastoffset138 <= inputSize) {
			chunk23 = input.Substring(oldoffset138, lastoffset138 - oldoffset138);
		}
		// "in" and "IN" are matched as plain text, like the other word operators.
		if (chunk23 != null && chunk23.Equals("in")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"in\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk24 = null;
		int oldoffset144 = offset;
		int lastoffset144 = oldoffset144 + 2;
		if (lastoffset144 <= inputSize) {
			chunk24 = input.Substring(oldoffset144, lastoffset144 - oldoffset144);
		}
		if (chunk24 != null && chunk24.Equals("IN")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"IN\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk25 = null;
		int oldoffset150 = offset;
		int lastoffset150 = oldoffset150 + 2;
		if (lastoffset150 <= inputSize) {
			chunk25 = input.Substring(oldoffset150, lastoffset150 - oldoffset150);
		}
		// The "or" and "and" forms are accepted as words in two casings and as "||" and "&&".
		if (chunk25 != null && chunk25.Equals("or")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"or\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk26 = null;
		int oldoffset156 = offset;
		int lastoffset156 = oldoffset156 + 2;
		if (lastoffset156 <= inputSize) {
			chunk26 = input.Substring(oldoffset156, lastoffset156 - oldoffset156);
		}
		if (chunk26 != null && chunk26.Equals("OR")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"OR\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk27 = null;
		int oldoffset162 = offset;
		int lastoffset162 = oldoffset162 + 2;
		if (lastoffset162 <= inputSize) {
			chunk27 = input.Substring(oldoffset162, lastoffset162 - oldoffset162);
		}
		if (chunk27 != null && chunk27.Equals("||")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"||\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk28 = null;
		int oldoffset168 = offset;
		int lastoffset168 = oldoffset168 + 3;
		if (lastoffset168 <= inputSize) {
			chunk28 = input.Substring(oldoffset168, lastoffset168 - oldoffset168);
		}
		if (chunk28 != null && chunk28.Equals("and")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 3 - offset), offset, new List<TreeNode>());
			this.offset += 3;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"and\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk29 = null;
		int oldoffset174 = offset;
		int lastoffset174 = oldoffset174 + 3;
		if (lastoffset174 <= inputSize) {
			chunk29 = input.Substring(oldoffset174, lastoffset174 - oldoffset174);
		}
		if (chunk29 != null && chunk29.Equals("AND")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 3 - offset), offset, new List<TreeNode>());
			this.offset += 3;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"AND\""});
		}
		if (rightresult == FAILURE) {
			offset = choice0offset;
			String chunk30 = null;
		int oldoffset180 = offset;
		int lastoffset180 = oldoffset180 + 2;
		if (lastoffset180 <= inputSize) {
			chunk30 = input.Substring(oldoffset180, lastoffset180 - oldoffset180);
		}
		if (chunk30 != null && chunk30.Equals("&&")) {
			rightresult = new TreeNode(input.Substring(offset, offset + 2 - offset), offset, new List<TreeNode>());
			this.offset += 2;
		} else {
			rightresult = FAILURE;
			if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
			if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::opt_","\"&&\""});
		}
		// No operator matched. offset is back at choice0offset, and the pair in comp_expression
		// rolls back too.
		if (rightresult == FAILURE) {
			offset = choice0offset;
		}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}}
			}
			if (rightresult!=FAILURE) {
				elements.Insert(1, rightresult);
				TreeNode rightresult1 = FAILURE;rightresult1 = _read___();
				if (rightresult1 != FAILURE) {
					elements.Insert(2, rightresult1);
				} else {
					elements = null;
					offset = leftoffset;
				}
			} else {
				elements = null;
				offset = leftoffset;
			}
		} else {
			elements = null;
			offset = leftoffset;
		}
			if (elements == null) { result = FAILURE; }
			else {
				// make_opt gets [whitespace, operator token, whitespace].
				result = actions.make_opt(input, leftoffset, offset, elements);
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}

	/// <summary>
	/// Matches zero or more whitespace characters and never fails. Where no whitespace is present
	/// it returns an empty node. Rules that call it therefore never take their failure branch on
	/// it.
	/// </summary>
	public TreeNode _read___() {
		TreeNode result = FAILURE;
		int myoffset = offset;
		Dictionary<int, CacheRecord> inner;
		cache.TryGetValue(Label.peg___, out inner);
		if (inner == null) {
			inner = new Dictionary<int, CacheRecord>();
			cache[Label.peg___] = inner;
		}
		if (inner.ContainsKey(offset)) {
			result = inner[offset].node;
			offset = inner[offset].tail;
		} else {
			int leftoffset = offset;
			List<TreeNode> elements = new List<TreeNode>();
			TreeNode leftresult = null;
			while (true) {
		{
		String chunk0 = null;
		int oldoffset = offset;
		int lastoffset = oldoffset + 1;
		if (lastoffset <= inputSize) {
			chunk0 = input.Substring(oldoffset, lastoffset - oldoffset);
		}
		// \s follows .NET's whitespace class, so spaces, tabs, line breaks and other Unicode
		// spaces are all skipped.
		if (chunk0 != null && REGEX_13.IsMatch(chunk0)) {
		leftresult = new TreeNode(input.Substring(offset, offset + 1 - offset), offset, new List<TreeNode>());
		this.offset++;
	} else {
		leftresult = FAILURE;
		if (this.offset > this.failure) {
				this.failure = this.offset;
				this.expected = new List<String[]>();
			}
		// The rule cannot fail, but the test that stops the loop is still recorded. When it stops
		// at the furthest failure offset, whitespace appears in expected.
		if (this.offset == this.failure) this.expected.Add(new String[]{"Maps::__","[\\s]"});
	}
		}
		if (leftresult == FAILURE) {break;}
				elements.Add(leftresult);
			}
			if (elements.Count >= 0) {
				// The result holds one leaf per whitespace character and covers the run from
				// leftoffset to offset.
				result = new TreeNode(input.Substring(leftoffset, offset - leftoffset), leftoffset, elements);
			} else {
				result = FAILURE;
			}
			inner[myoffset] = new CacheRecord(result, offset);
		}
		return result;
	}
        /// <summary>
        /// FAILURE is the one shared instance that every rule compares against to signal no match,
        /// so a rule's real result must never be this object. The patterns are static and built
        /// once for the type, and each is applied to a single-character chunk.
        /// </summary>
        public static TreeNode FAILURE = new TreeNode();static Regex REGEX_1 =
new Regex("\\A[a-zA-Z_$@]");
static Regex REGEX_2 =
new Regex("\\A[a-zA-Z0-9_$@]");
/// <summary>
/// REGEX_3 and REGEX_5 hold the same pattern and open and close a double-quoted string.
/// </summary>
static Regex REGEX_3 =
new Regex("\\A[\\\"]");
/// <summary>
/// REGEX_4 and REGEX_8 hold the same pattern: space, "!" and the range "#" through "~". The double
/// quote is the only printable ASCII character left out.
/// </summary>
static Regex REGEX_4 =
new Regex("\\A[ !#-~]");
static Regex REGEX_5 =
new Regex("\\A[\\\"]");
/// <summary>
/// Any single character other than an apostrophe, used for the body of an apostrophe string.
/// </summary>
static Regex REGEX_6 =
new Regex("\\A[^']");
/// <summary>
/// REGEX_7 and REGEX_9 hold the same pattern and match the apostrophes around a chr.
/// </summary>
static Regex REGEX_7 =
new Regex("\\A[']");
static Regex REGEX_8 =
new Regex("\\A[ !#-~]");
static Regex REGEX_9 =
new Regex("\\A[']");
/// <summary>
/// REGEX_10, REGEX_11 and REGEX_12 hold the same pattern and match single ASCII digits for integer
/// and decimal parts.
/// </summary>
static Regex REGEX_10 =
new Regex("\\A[0-9]");
static Regex REGEX_11 =
new Regex("\\A[0-9]");
static Regex REGEX_12 =
new Regex("\\A[0-9]");
/// <summary>
/// A single whitespace character, which __ matches repeatedly.
/// </summary>
static Regex REGEX_13 =
new Regex("\\A[\\s]");
}
}
