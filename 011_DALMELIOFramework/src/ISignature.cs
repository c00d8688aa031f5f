namespace DALMELIO.Framework
{
    /// <summary>
    /// Signing component driven through an open, save or print, and close sequence; Init takes a
    /// handle.
    /// </summary>
    public interface ISignature
    {
        void Init(long handle);
        void Open(string path, bool isreadonly);
        void Print();
        void Save();
        int GetSealCount();
        void Close();
    }
}
