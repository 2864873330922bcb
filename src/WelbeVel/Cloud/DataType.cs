/*
 * Six kinds of stored value, from ByteArray at 0 to Boolean at 5.
 */
namespace WelbeVel.Cloud
{
    public enum DataType
    {
        ByteArray,
        Object,
        Float,
        Int,
        String,
        Boolean
    }
}
