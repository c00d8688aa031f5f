/*
 * Constructs a DataModel with a null path; the cast selects the string constructor.
 */
namespace DALMELIO.Core.ViewModels
{
    public class ListenModel : DataModel
    {
        public ListenModel() : base((string)null)
        {
        }
    }
}
