/*
 * Enumerates the six kinds of value a JSON element can hold.
 */
namespace Boomlagoon.TextFx.JSON
{
    public enum tfxJSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }
}
