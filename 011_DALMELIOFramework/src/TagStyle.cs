/*
 * Stores one style entry for IStyle as three independent strings: a name, the property it sets,
 * and that property's value.
 */
namespace DALMELIO.Framework
{
    public class TagStyle :IStyle
    {
        private string _Name;
        private string _Property;
        private string _Value;

        public string Name
        {
            get => _Name;
            // This setter and the other two store whatever is assigned with no validation, so null
            // or empty strings come back unchanged.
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
