/*
 * Declares a loader that takes an attribute key and value; its method body is empty.
 */
namespace DALMELIO.Framework
{
    class AttributeLoader
    {
        public void LoadAttribute(string Key, string Value)
        { }
    }
}
