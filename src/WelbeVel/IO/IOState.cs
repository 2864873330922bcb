/*
 * Three states, None, Loading and Saving, with None as the default value.
 */
namespace WelbeVel.IO
{
    public enum IOState { None, Loading, Saving }
}
