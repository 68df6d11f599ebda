namespace Canopy.Internal.ArithmeticPathInternal
{
    /// <summary>
    /// One label per grammar rule: the memo table is keyed by it, and the TreeNodeN classes label
    /// their children with it.
    /// </summary>
    public enum Label
    {
        peg___,
        peg_apostrophe_string,
        peg_atom,
        peg_boolean_,
        peg_chr,
        peg_comp_expression,
        peg_comp_expression_ex,
        peg_data,
        peg_float_,
        peg_func_call,
        peg_func_call_access,
        peg_infinity_,
        peg_list,
        peg_map_access,
        peg_namespace,
        peg_nan_,
        peg_null_,
        peg_number,
        peg_opt_,
        peg_string,
        peg_undefined_,
        peg_unicode_set,
        peg_unicode_set_with_numbers,
        peg_variable,
        peg_variable_access
    }
}
