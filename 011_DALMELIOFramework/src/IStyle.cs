/*
 * Named style entry pairing a property name with a string value.
 */
namespace DALMELIO.Framework
{
    public interface IStyle
    {
        string Name { get; set; }
        string Property { get; set; }
        string Value { get; set; }
    }
}
