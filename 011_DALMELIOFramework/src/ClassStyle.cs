/*
 * Stores one style entry for IStyle as three independent strings: a name, the property it sets,
 * and that property's value.
 */
namespace DALMELIO.Framework
{
    public class ClassStyle : IStyle
    {
        private string _Name;
        private string _Property;
        private string _Value;

        public string Name
        {
            get => _Name;
            // This setter and the other two store the value as given with no checks, so null or
            // empty strings are kept and returned unchanged.
            set
            {
                _Name = value;
            }
        }

        public string Property
        {
            get => _Property;
            set
            {
                _Property = value;
            }
        }

        public string Value
        {
            get => _Value;
            set
            {
                _Value = value;
            }
        }
    }
}
