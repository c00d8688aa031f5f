using NetOffice.WordApi.Enums;

namespace DALMELIO.Framework {
    public partial class WordOcx {
        /// <summary>
        /// Moves the selection of the shown document to the bookmark (nothing when it is absent).
        /// </summary>
        public void Goto(string bookmark) {
            WordHelper.Goto(bookmark, _wordApp, _doc);
        }

        /// <summary>
        /// Moves the selection of the shown document to the page (from 1).
        /// </summary>
        public void Goto(int page) {
            if (_wordApp == null || _doc == null) return;
            _wordApp.Selection.GoTo(WdGoToItem.wdGoToPage, WdGoToDirection.wdGoToAbsolute, page);
        }
    }
}
