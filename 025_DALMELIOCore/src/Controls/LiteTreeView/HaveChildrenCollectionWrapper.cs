using System.Collections;
namespace DALMELIO.Core.Controls.LiteTreeView
{
    /// <summary>
    /// Class which wraps an IEnumerable into an IHaveChildren object.
    /// </summary>
    class HaveChildrenCollectionWrapper : IHaveChildren
    {
        /// <summary>
        /// Constructor for clas HaveChildrenCollectionWrapper. 
        /// </summary>
        /// <param name="collection">Collection to wrapp into an IHaveChildren object.</param>
        public HaveChildrenCollectionWrapper(IEnumerable collection)
        {
            // The reference is kept as given, so later changes to the collection show through
            // Children.
            Children = collection;
        }

        /// <summary>
        /// Returns the wrapped collection.
        /// </summary>
        public IEnumerable Children { get; private set; }
    }
}
