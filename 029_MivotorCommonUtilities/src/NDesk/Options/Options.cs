/*
 * Callback shape for a parsed option, and whether it takes a value.
 */
namespace NDesk.Options {
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);

    public enum OptionValueType {
        None = 0,
        Optional = 1,
        Required = 2
    }
}
