/*
 * Windowed document and certificate-security contracts, all extending IRegionService and its
 * parent window handle. The document chain grows by inheritance: IProcessDocument binds and
 * resizes inside a parent window, ISignDocument adds open, print, save, seal count and close, and
 * ISignatrueService adds QuitService. Security is split into ISecurityBase, ISecurityCert and
 * ISecurityFile. ISecurity, ISecurityAutoXml and ISecurityMult stand apart as flat contracts.
 */
using System;
using System.Collections.Generic;

namespace DALMELIO.Framework
{
    public interface IRegionService
    {
        IntPtr ParentHandle { get; set; }
    }

    public interface IProcessDocument : IRegionService
    {
        /// <summary>
        /// BindWindow receives the parent handle and the initial size; ChangSize later passes only
        /// a new width and height.
        /// </summary>
        long BindWindow(long hWndParent, int width, int height);
        void ChangSize(int width, int height);
    }

    public interface ISignDocument : IProcessDocument, IRegionService
    {
        bool InitService();
        void Open(string path, bool sign, bool bookmark);
        void Print();
        void Save();
        int GetSealCount(string path);
        void Close();
    }

    public interface ISignatrueService : ISignDocument, IProcessDocument, IRegionService
    {
        void QuitService();
    }

    /// <summary>
    /// ISecurity redeclares the members of ISecurityBase, ISecurityCert and ISecurityFile instead
    /// of inheriting them. An ISecurity implementation therefore cannot be passed where one of
    /// those is expected unless its class also declares that interface.
    /// </summary>
    public interface ISecurity : IRegionService
    {
        string SignFile(string file);
        bool VerifySignFile(string file, string sign, string pkey);
        string EncryptFile(string source, string dest);
        void DecryptFile(string source, string dest, string envelope);
        string SignMD5(string md5);
        bool VerifySignMD5(string md5, string sign, string pkey);
        string EncryptByCert(string text);
        string EncryptByCertKey(string text, string pkey);
        /// <summary>
        /// Optional defaults come from the static type at the call site, so calls made through
        /// ISecurity pass null for certid even if the implementing class declares another default.
        /// </summary>
        string DecryptByCert(string text, string certid = null);
        string GetIssuer();
        string GetCASerial();
        string GetCAName();
        string GetPublicSignKey();
        string GetPublicEncryptKey();
        string GetEncryptCertSN();
        string GetSignCertSN();
    }

    public interface ISecurityAutoXml : IRegionService
    {
        string GetCAName();
        void Sign(string file);
        void VerifySign(string file);
        void SignAndEncrypt(string source, string dest);
        void DecryptAndVerifySign(string source, string dest);
        bool Init(OpSort sort);
        void Close(bool result);
    }

    public interface ISecurityBase : IRegionService
    {
        string GetIssuer();
        string GetCASerial();
        string GetCAName();
        string GetPublicSignKey();
        string GetPublicEncryptKey();
        string GetEncryptCertSN();
        string GetSignCertSN();
    }

    public interface ISecurityCert : ISecurityBase, IRegionService
    {
        string SignMD5(string md5);
        bool VerifySignMD5(string md5, string sign, string pkey);
        string EncryptByCert(string text);
        string EncryptByCertKey(string text, string pkey);
        string DecryptByCert(string text, string certid = null);
    }

    public interface ISecurityFile : ISecurityBase, IRegionService
    {
        string SignFile(string file);
        bool VerifySignFile(string file, string sign, string pkey);
        string EncryptFile(string source, string dest);
        void DecryptFile(string source, string dest, string envelope);
    }

    /// <summary>
    /// Certificates travel as List&lt;CAItem&gt;: SignFile returns one, VerifySignFile and
    /// DecryptFile take one, and SignAndEncryptFile takes an optional list defaulting to null and
    /// returns a list.
    /// </summary>
    public interface ISecurityMult : IRegionService
    {
        bool InitService(OpSort sort);
        List<CAItem> SignFile(string file);
        bool VerifySignFile(string file, List<CAItem> items);
        List<CAItem> SignAndEncryptFile(string source, string dest, List<CAItem> items = null);
        void DecryptFile(string source, string dest, List<CAItem> items);
        void Close(bool sussess);
        string GetIssuer();
        string GetCASerial();
        string GetCAName();
    }
}
