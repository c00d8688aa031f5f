/*
 * Declares what a PDF signing component exposes: opening, closing and saving files, bookmarks,
 * read mode, signature count and resizing.
 */
namespace Garronix.Ca.SignUserControl
{
    public interface ISignComService
    {
        string GetFilePath();
        int OpenPdf();
        int OpenPdfByPath(string path);
        int CloseFile();
        void SaveFile();
        void ShowBookMark(int show);
        int GetSignatureCount();
        void setReadMode(bool readOnly);
        void OnSize(int width, int height);
    }
}
