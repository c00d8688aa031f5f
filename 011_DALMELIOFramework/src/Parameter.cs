/*
 * A plain name and value pair implementing IParameter, with both properties freely settable.
 */
namespace DALMELIO.Framework
{
    public class Parameter : IParameter
    {
        public string Name
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }
    }
}
