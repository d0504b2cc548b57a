/*
 * Callback type that takes a key and returns a flag.
 */
namespace TalteLin.Halfling.Input {
    internal delegate bool KeyRetBoolDelegate(Key key);
}
